// State of a machine part watched by FaultController. None (0) is "not set up yet", so that
// FaultController.Start's SetPartState(Fixed) is a change and sets the renderers and triggers.
public enum PartState
{
	None,
	Fixed,
	Broken,
	Empty
}
