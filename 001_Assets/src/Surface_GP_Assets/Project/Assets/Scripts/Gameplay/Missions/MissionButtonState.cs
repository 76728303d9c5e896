// How a mission button in the mission menu looks.
public enum MissionButtonState
{
    Locked,
    Unlocked,
    Done,
    Complete
}
