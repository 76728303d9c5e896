public enum Fade
{
	In,
	Out
}
