/*
 * Loads localized strings from CSV files in streaming assets into one dictionary per language. In
 * each row, column 0 holds the key and each column from index 2 on holds one language named in the
 * locale.csv header. Lookups go through GetKeyValue, which loads the data on first use, falls back
 * to the first language column when the selected language lacks a text or leaves it empty, and
 * returns the key itself when no column has it. The selected language index is kept in settings
 * data. Changing it re-localizes every Text registered through LoadText and then raises
 * OnLanguageChangeEvent.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class LocaleManager : Singleton<LocaleManager>
{
    /// <summary>
    /// The outer key is the language name from the header row and the inner key is the locale key;
    /// after LoadData, each name in Languages has an entry here.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> Texts;
    private List<string> Languages;
    private int LanguageId;
    private bool DataLoaded;
    /// <summary>
    /// When true, GetKeyValue returns whichever language's text for the key is longest instead of
    /// the selected language's text.
    /// </summary>
    bool LongestTexts;
    /// <summary>
    /// When not empty, this replaces the Steam-reported language name while GetSteamLang picks the
    /// language index.
    /// </summary>
    private string ForceLang = string.Empty;

    public delegate void OnLanguageChange();
    public event OnLanguageChange OnLanguageChangeEvent;

    public void LoadData()
    {
        using (CsvFileReader reader = new CsvFileReader(Application.streamingAssetsPath + "/locale.csv"))
        {
            //we bypass the first header row
            CsvRow row = new CsvRow();
            reader.ReadRow(row);
            Languages = new List<string>();
            Texts = new Dictionary<string, Dictionary<string, string>>();
            // Header columns from index 2 become languages in order: a header with two leading
            // columns followed by english and german gives Languages[0] english and Languages[1]
            // german, and Languages[0] is the fallback in GetKeyValue.
            for (int i = 2; i < row.Count; i++)
            {
                Languages.Add(row[i]);
                Texts[Languages[i - 2]] = new Dictionary<string, string>();
            }

            // A later row with the same key overwrites the earlier one, and a short row leaves the
            // missing languages without that key.
            while (reader.ReadRow(row))
            {
                var key = row[0];

                for (int i = 2; i < row.Count; i++)
                {
                    Texts[Languages[i - 2]][key] = row[i];
                }
            }
        }

        // The DiaryData.csv header is skipped, so its language columns must come in the same order
        // as locale.csv, and it must be read after Languages has been built.
        using (CsvFileReader reader = new CsvFileReader(Application.streamingAssetsPath + "/DiaryData.csv"))
        {
            CsvRow row = new CsvRow();
            reader.ReadRow(row);
            //lets ignore first header row

            while (reader.ReadRow(row))
            {
                string key = row[0];
                for (int i = 2; i < row.Count; i++)
                {
                    Texts[Languages[i - 2]][key] = row[i];
                }
            }
        }

        string currentLanguage = SteamManager.Initialized ? Steamworks.SteamApps.GetCurrentGameLanguage() : "english";
        if (ForceLang != string.Empty)
            currentLanguage = ForceLang;

        // A saved LANGUAGE_ID wins; otherwise the index comes from matching the Steam language
        // name against the header names.
        if (SaveSystem.SaveManager.GetSettingsData().HasKey("LANGUAGE_ID"))
            LanguageId = SaveSystem.SaveManager.GetSettingsData().GetInt("LANGUAGE_ID");
        else
            GetSteamLang();

        // This is set last so GetKeyValue does not load again; a reload would rebuild the
        // dictionaries and drop texts merged by UpdateTexts.
        DataLoaded = true;
    }

    public override void Awake()
    {
        base.Awake();
        transform.parent = null;
    }

    public void UpdateTexts(string stringTexts)
    {
        // Rows from the given CSV text are merged into the loaded dictionaries, and each literal
        // backslash-n pair becomes a real newline. The first row is skipped as a header and the
        // same index-2 column offset applies, so LoadData must have run first.
        Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(stringTexts));

        using (CsvFileReader reader = new CsvFileReader(stream))
        {
            CsvRow row = new CsvRow();
            reader.ReadRow(row);

            while (reader.ReadRow(row))
            {
                string key = row[0];

                for (int i = 2; i < row.Count; i++)
                {
                    Texts[Languages[i - 2]][key] = row[i].Replace("\\n", "\n");
                }
            }
        }
    }

    public static string GetValue(string key)
    {
        return Instance.GetKeyValue(key);
    }

    public bool HasKey(string key)
    {
        // Unlike GetKeyValue, this does not trigger LoadData.
        return Texts[Languages[LanguageId]].ContainsKey(key);
    }

    public string GetKeyValue(string key)
    {
        if (!DataLoaded)
            LoadData();

        bool englishLocale = Texts[Languages[LanguageId]].ContainsKey(key) == false;
        bool englishMessage = Texts[Languages[0]].ContainsKey(key) == false;
        // Only when neither the selected nor the first language has the key is the miss logged and
        // appended to klucze.txt, and the key string is then shown as the text.
        if (englishLocale && englishMessage)
        {
            UnityEngine.Debug.LogWarning(key + " key not found in the locale file");
            File.AppendAllText("klucze.txt", key + System.Environment.NewLine);
            return key;
        }

        int chosenId = LanguageId;
        if (LongestTexts)
        {
            for (int i = 0; i < Languages.Count; i++)
            {
                // A language replaces the current choice only when its text is strictly longer, so
                // a tie keeps the language already chosen.
                if (Texts[Languages[i]][key].Length > Texts[Languages[chosenId]][key].Length)
                    chosenId = i;
            }

        }

        //replace with english text if it's not translated
        bool hasEnglishOriginal = Texts[Languages[0]].ContainsKey(key);
        // An empty german cell yields the english text when english is column 0; if the first
        // language lacks the key, the chosen text is returned as it is.
        if (hasEnglishOriginal &&
            (!Texts[Languages[chosenId]].ContainsKey(key) || string.IsNullOrEmpty(Texts[Languages[chosenId]][key])))
        {
            return Texts[Languages[0]][key];
        }
        else
            return Texts[Languages[chosenId]][key];
    }

    /// <summary>
    /// Maps each registered Text component to the locale key it shows, so LanguageChanged can
    /// redraw it.
    /// </summary>
    private Dictionary<Text, string> TextsLanguageDependent = new Dictionary<Text, string>();

    public void LanguageChanged(int languageId)
    {
        LanguageId = languageId;
        // The index is saved at once, and LoadData reads it on the next start.
        SaveSystem.SaveManager.GetSettingsData().SetInt("LANGUAGE_ID", LanguageId);
        SaveSystem.SaveManager.GetSettingsData().Save();

        foreach (KeyValuePair<Text, string> pair in TextsLanguageDependent)
            if (pair.Key != null)
                pair.Key.text = new LocalizationKey(pair.Value).GetLocalized();

        if (OnLanguageChangeEvent != null)
            OnLanguageChangeEvent();
    }

    public void LoadText(Text textObject, string localeKey)
    {
        textObject.text = new LocalizationKey(localeKey).GetLocalized();
        // Registering the same Text again replaces its key, so a component follows only its latest
        // key.
        CreateNewOrUpdateExisting(TextsLanguageDependent, textObject, localeKey);
    }

    public static void CreateNewOrUpdateExisting<TKey, TValue>(IDictionary<TKey, TValue> map, TKey key, TValue value)
    {
        if (map.ContainsKey(key))
            map[key] = value;
        else
            map.Add(key, value);
    }

    private void GetSteamLang()
    {
        string currentLanguage = SteamManager.Initialized ? Steamworks.SteamApps.GetCurrentGameLanguage() : "english";
        if (ForceLang != string.Empty)
            currentLanguage = ForceLang;

        //Language list defined in locale.csv file
        for (int i = 0; i < Languages.Count; i++)
        {
            // The match is exact and case-sensitive; with no match LanguageId keeps its current
            // value, which is 0 on a first load.
            if (Languages[i] == currentLanguage)
            {
                LanguageId = i;
                break;
            }
        }
    }
}
