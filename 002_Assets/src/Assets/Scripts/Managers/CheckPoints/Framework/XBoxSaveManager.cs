namespace SaveSystem
{
	// The Xbox storage back end (not used on PC): SaveManager only asks whether it is busy.
	public class XBoxSaveManager
	{
		public bool IsBusy;
		public bool IsBusy2;
		public bool IsBusy3;
	}
}
