/// <summary>
/// Holds the summary values that CheckpointManager fills and writes beside each save slot's
/// screenshot.
/// </summary>
public class SmallDescription
{
	public int Cash;

	public int DayCount;

	public int Owned;

	public float Oz;

	public int Rented;
}
