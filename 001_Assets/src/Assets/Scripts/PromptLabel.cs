// The prompt of a UseAction; the text key is "ACTION_" + the name in capitals.
public enum PromptLabel
{
	Open,
	Close,
	Check,
	Unscrew,
	Wear
}
