/*
 * Backs IPlayerPrefs with Unity's PlayerPrefs, one direct call per method, and is what
 * MultiplatformPlayerPrefs.InitializeCoroutine installs. Because it needs no asynchronous load,
 * the wrapper is usable as soon as the coroutine's first step runs.
 */
using UnityEngine;
using SaveSystem;
using System.Text;

class WindowsPlayerPrefs : IPlayerPrefs
{
    public WindowsPlayerPrefs()
    {
    }

	public void DeleteAll() {
		PlayerPrefs.DeleteAll();
	}

	public void DeleteKey(string key) {
		PlayerPrefs.DeleteKey(key);
	}

	/// <summary>
	/// A missing key yields defaultValue, so the caller's default, not 0, decides what an unset
	/// preference reads as.
	/// </summary>
	public float GetFloat(string key, float defaultValue = 0) {
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public int GetInt(string key, int defaultValue = 0) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public string GetString(string key, string defaultValue = "") {
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public void Save() {
		PlayerPrefs.Save();
	}

	public void SetFloat(string key, float value) {
		PlayerPrefs.SetFloat(key, value);
	}
	
	public void SetInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}
	
	public void SetString(string key, string value) {
		PlayerPrefs.SetString(key, value);
	}
}
