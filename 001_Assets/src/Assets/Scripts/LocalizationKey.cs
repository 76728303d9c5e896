/*
 * Wraps a localization key so Unity can serialize it and so a string can be passed wherever one is
 * expected, through the implicit conversion. GetLocalized looks the key up in LocaleManager, turns
 * each @ into a line break and adds Append; the other getters build on it.
 */
using System;
using GoldDigger;
using UnityEngine;

/// <summary>
/// Key to localization file, was created to avoid passing strings in methods
/// </summary>
[Serializable]
public class LocalizationKey
{
    public string Key;
    public LocalizationKey(string key)
    {
        Key = key;
    }

    public LocalizationKey()
    {
    }

    public string GetKey()
    {
        return Key;
    }

    public string GetLocalized()
    {
        return LocaleManager.GetValue(Key).Replace("@", Environment.NewLine) + Append;
    }

    /// <summary>
    /// Excluded from serialization, so it is set only at runtime.
    /// </summary>
    [NonSerialized]
    public string Append;

    public string GetLocalizedReplace(string value)
    {
        return GetLocalized().Replace("$", value);
    }

    public string GetLocalizedAppend(string value)
    {
        return GetLocalized() + value;
    }

    public string GetLocalizedUpper()
    {
        return GetLocalized().ToUpper();
    }

    public static implicit operator LocalizationKey(string key)
    {
        return new LocalizationKey(key);
    }
}
