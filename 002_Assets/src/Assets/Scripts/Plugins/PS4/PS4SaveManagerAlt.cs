namespace SaveSystem
{
	// The PS4 storage back end SaveManager keeps (not used on PC).
	public class PS4SaveManagerAlt : PS4SaveManager
	{
	}
}
