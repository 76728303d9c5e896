// The two sides of a moving platform (index of MovingPlatform's per-side arrays).
public enum PlatformSide
{
	Left,
	Right
}
