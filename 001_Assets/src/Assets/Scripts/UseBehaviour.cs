// How a UseAction is used: a press (Click) or holding the button (Hold, with a release function).
public enum UseBehaviour
{
	Click,
	Hold
}
