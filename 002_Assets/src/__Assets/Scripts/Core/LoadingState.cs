namespace SaveSystem
{
	// CheckPointManagerBase and the game's CheckpointManager name the same states differently: the resting state is
	// Idle (streaming), Loaded (autosave, quick load) and ReadyToPlay (end of a load); the state in which the save
	// data is applied is ApplyChanges for the game and SceneAsyncLoaded for the base.
	public enum LoadingState
	{
		Idle = 0,
		Loaded = 0,
		ReadyToPlay = 0,
		WaitForLoad = 1,
		ReloadScene = 2,
		ApplyChanges = 3,
		SceneAsyncLoaded = 3,
		LoadingSaveData = 4
	}
}
