using System;
using SaveSystem;

// Saves and loads one file of the current save slot.
public static class SaveSlotManager
{
	public static void LoadFromSlot<T>(string file, Action<object, SaveManager.ERRORS> onLoad)
	{
		SaveManager.LoadSaveData<T>(file, onLoad);
	}

	public static void SaveToSlot<T>(string file, T data, Action<SaveManager.ERRORS> onSave)
	{
		SaveManager.SaveSaveData<T>(file, data, onSave);
	}
}
