using UnityEngine;
using SaveSystem;

/// <summary>
/// Holds preferences in memory in an XmlDataWithDictionary. They reach the save slot file only when
/// Save is called; Set and Delete calls alone persist nothing.
/// </summary>
class XboxPlayerPrefs : IPlayerPrefs
{
    const string FILENAME = "playerPrefs.sav";

    public static string Filename { get { return FILENAME; } }
    public bool Initialized { get { return _initialized; } }

    private bool _initialized = false;

    private XmlDataWithDictionary _prefsData = new XmlDataWithDictionary();

    public XboxPlayerPrefs()
    {
    }

    /// <summary>
    /// Gets and sets take effect only after this runs; before that, reads return defaults and
    /// writes are dropped. Null data keeps the empty dictionary made at construction, so a failed
    /// load starts with no keys.
    /// </summary>
    public void Initialize(XmlDataWithDictionary data)
    {
        _initialized = true;
        if (data != null)
        {
            _prefsData = data;
        }
    }

    /// <summary>
    /// The write goes through the save slot manager, and its result is only logged in OnPrefsSaved.
    /// Callers are not told whether the save failed.
    /// </summary>
    public void Save()
    {
        if (_initialized == true && _prefsData != null)
        {
            Logger.LogFormat("Saving prefs...");
            SaveSlotManager.SaveToSlot(Filename, _prefsData, OnPrefsSaved);
        }
    }

    void OnPrefsSaved(SaveManager.ERRORS result)
    {
        Logger.LogFormat("Player prefs save result: {0}", result.ToString());
    }

    public void DeleteAll()
    {
        if (_initialized == true && _prefsData != null)
        {
            _prefsData.DeleteAll();
        }
    }

    public void DeleteKey(string key)
    {
        if (_initialized == true && _prefsData != null)
        {
            _prefsData.DeleteKey(key);
        }
    }

    public bool HasKey(string key)
    {
        bool result = (_initialized == true && _prefsData != null && _prefsData.HasKey(key));
        return result;
    }

    // Returns the value corresponding to key in the preference file if it exists.
    // If it doesn't exist, it will return default value which is 0 by default.
    public float GetFloat(string key, float defaultValue = 0.0f)
    {
        if (_initialized == true && _prefsData != null)
        {
            // The value is looked up twice, once for the log and once for the return.
            Logger.LogFormat("GettingFloat: {0}, {1}", key, _prefsData.GetFloat(key, defaultValue));
            return _prefsData.GetFloat(key, defaultValue);
        }
        else
        {
            Logger.LogFormat("GettingFloat: {0}, {1}", key, "default");
            return defaultValue;
        }
    }

    // Returns the value corresponding to key in the preference file if it exists.
    // If it doesn't exist, it will return default value which is 0 by default.
    public int GetInt(string key, int defaultValue = 0)
    {
        if (_initialized == true && _prefsData != null)
        {
            return _prefsData.GetInt(key, defaultValue);
        }
        else
        {
            return defaultValue;
        }
    }

    // Returns the value corresponding to key in the preference file if it exists.
    // If no value is found with the specified key, the defaultValue is returned.
    public string GetString(string key, string defaultValue = "")
    {
        if (_initialized == true && _prefsData != null)
        {
            return _prefsData.GetString(key, defaultValue);
        }
        else
        {
            return defaultValue;
        }
    }

    public void SetFloat(string key, float value)
    {
        if (_initialized == true && _prefsData != null)
        {
            _prefsData.SetFloat(key, value);
        }
    }

    public void SetInt(string key, int value)
    {
        if (_initialized == true && _prefsData != null)
        {
            _prefsData.SetInt(key, value);
        }
    }

    public void SetString(string key, string value)
    {
        if (_initialized == true && _prefsData != null)
        {
            _prefsData.SetString(key, value);
        }
    }

}
