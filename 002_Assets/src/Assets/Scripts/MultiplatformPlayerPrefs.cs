using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using SaveSystem;
using System;

/// <summary>
/// Static front for preferences. Every call goes to the single IPlayerPrefs backend set during
/// initialization. Until one is set, getters return the given default, HasKey returns false, and
/// writes and deletes are dropped.
/// </summary>
public static class MultiplatformPlayerPrefs
{
    public static bool IsInitialized => true;

    private static IPlayerPrefs _playerPrefs;
    private static bool _isInitialized = false;

    /// <summary>
    /// The coroutine is returned so callers can yield on it before they read any preference.
    /// </summary>
    public static Coroutine Initialize()
    {
        return CoroutineContainer.RunCoroutine(InitializeCoroutine());
    }

    /// <summary>
    /// The Windows backend is created synchronously, so this finishes in the coroutine's first
    /// step.
    /// </summary>
    private static IEnumerator InitializeCoroutine()
    {
        LoadWindowsPlayerPrefs();

        yield break;
    }

    private static IEnumerator LoadXboxPlayerPrefsAsyncCoroutine()
    {
        LoadXboxPlayerPrefs();

        // Polls once per frame until OnXboxPlayerPrefsLoaded sets the flag. That same callback
        // installs the backend.
        while (!_isInitialized)
        {
            yield return null;
        }

        Logger.Log("Xbox player prefs initialized");
    }

    private static void LoadWindowsPlayerPrefs()
    {
        _isInitialized = true;
        _playerPrefs = new WindowsPlayerPrefs();
    }

    private static void LoadPS4PlayerPrefs()
    {
        _isInitialized = true;
        _playerPrefs = new PS4PlayerPrefs();
    }

    private static void LoadXboxPlayerPrefs()
    {
        // Cleared before the load request so a waiting coroutine keeps polling until the callback
        // runs.
        _isInitialized = false;
        SaveSlotManager.LoadFromSlot<XmlDataWithDictionary>(
            XboxPlayerPrefs.Filename,
            OnXboxPlayerPrefsLoaded
        );
    }

    /// <summary>
    /// A failed or empty load still installs an Xbox backend, started with no keys. Reads then fall
    /// back to defaults instead of the backend staying null.
    /// </summary>
    private static void OnXboxPlayerPrefsLoaded(object data, SaveManager.ERRORS result)
    {
        Logger.LogFormat("OnXboxPlayerPrefsLoaded result: {0}", result);
        _isInitialized = true;

        XboxPlayerPrefs xboxPlayerPrefs = new XboxPlayerPrefs();
        if (result == SaveManager.ERRORS.OK && data != null)
        {
            xboxPlayerPrefs.Initialize((XmlDataWithDictionary)data);
        }
        else
        {
            xboxPlayerPrefs.Initialize(null);
        }

        _playerPrefs = xboxPlayerPrefs;
    }

    public static void DeleteAll()
    {
        if (_playerPrefs != null)
        {
            _playerPrefs.DeleteAll();
        }
    }

    public static void DeleteKey(string key)
    {
        if (_playerPrefs != null)
        {
            _playerPrefs.DeleteKey(key);
        }
    }

    // Returns the value corresponding to key in the preference file if it exists.
    // If it doesn't exist, it will return default value which is 0 by default.
    [PublicAPI]
    public static float GetFloat(string key, float defaultValue = 0.0f)
    {
        float result = defaultValue;

        if (_playerPrefs != null)
        {
            result = _playerPrefs.GetFloat(key, defaultValue);
        }

        return result;
    }

    // Returns the value corresponding to key in the preference file if it exists.
    // If it doesn't exist, it will return default value which is 0 by default.
    [PublicAPI]
    public static int GetInt(string key, int defaultValue = 0)
    {
        int result = defaultValue;

        if (_playerPrefs != null)
        {
            result = _playerPrefs.GetInt(key, defaultValue);
        }

        return result;
    }

    // Returns the value corresponding to key in the preference file if it exists.
    // Returns the default value if no value of type String is associated with the key.
    [PublicAPI]
    public static string GetString(string key, string defaultValue = "")
    {
        string result = defaultValue;

        if (_playerPrefs != null)
        {
            result = _playerPrefs.GetString(key, defaultValue);
        }

        return result;
    }

    // Returns true if key exists in the preferences.
    public static bool HasKey(string key)
    {
        return (_playerPrefs != null) && _playerPrefs.HasKey(key);
    }

    // Writes all modified preferences to disk. 
    [PublicAPI]
    public static void Save()
    {
        if (_playerPrefs != null)
        {
            _playerPrefs.Save();
        }
    }

    // Sets the value of the preference identified by key.
    [PublicAPI]
    public static void SetFloat(string key, float value)
    {
        if (_playerPrefs != null)
        {
            _playerPrefs.SetFloat(key, value);
        }
    }

    // Sets the value of the preference identified by key.
    [PublicAPI]
    public static void SetInt(string key, int value)
    {
        if (_playerPrefs != null)
        {
            _playerPrefs.SetInt(key, value);
        }
    }

    // Sets the value of the preference identified by key.
    [PublicAPI]
    public static void SetString(string key, string value)
    {
        if (_playerPrefs != null)
        {
            _playerPrefs.SetString(key, value);
        }
    }
}
