/*
 * Refreshes the HUD clock, day and season, temperature, gold, money and weather icon every frame.
 * OnLangChanged caches the localized prefixes and labels; Start calls it once and then hooks it to
 * the language-change event. Start must run before Update, since it finds the engine and the space
 * component that the clock and icon read.
 */
using UnityEngine;
using UnityEngine.UI;
using DalvoDor.EGSystem;
using SaveSystem;
using GoldDigger;

[System.Serializable] public class WeatherPanel
{
	public Text Hour;
	public Text Day;
	public Text Temperature;
	public Text Gold;
	public Text Money;
	public Text GoldText;
	public Text MoneyText;
	public GameObject Sun, Moon, Rain, SunCloud, MoonCloud, Cloud;


	private EGEngine Engine;
	private EGSpace Space;
	private string TempString = string.Empty;
	private string DayString = string.Empty;
	private string GoldString = string.Empty;
	string DayShortString = string.Empty;
	string SeasonShortString = string.Empty;


	public void Start()
	{
		Engine = GameObject.FindObjectOfType<EGEngine>();
		Space = Engine.EGSpace.GetComponent<EGSpace>();

		Singleton<LocaleManager>.Instance.OnLanguageChangeEvent += new LocaleManager.OnLanguageChange(OnLangChanged);
		OnLangChanged();
	}

	void OnLangChanged()
	{
		TempString = new LocalizationKey("HUD_TEMPERATURE").GetLocalized();
		DayString = new LocalizationKey("HUD_DAY").GetLocalized();
		GoldString = new LocalizationKey("HUD_COLLECTED_GOLD").GetLocalized();

		GoldText.text = new LocalizationKey("HUD_COLLECTED_GOLD").GetLocalized();
		MoneyText.text = new LocalizationKey("HUD_MONEY").GetLocalized();

		DayShortString = new LocalizationKey("HUD_DAY_SHORT").GetLocalized();
		SeasonShortString = new LocalizationKey("HUD_SEASON_SHORT").GetLocalized();
	}

	public void Update()
	{
		UpdateHour();
		UpdateImage();
		UpdateDay();
		UpdateTemperature();
		UpdateGoldCount();
		UpdateMoneyCount();
	}

	private void UpdateTemperature()
	{
		if (Singleton<WeatherManager>.IsInstanced()) {
			// FloorToInt rounds down, so -0.5 shows as -1.
			Temperature.text = TempString + Mathf.FloorToInt(Singleton<WeatherManager>.Instance.Temperature).ToString() + "°C";
		}
	}

	private void UpdateDay()
	{
		// Season and day are padded to two digits and wrapped in bold, coloured rich text after
		// their short labels. Example: season 2, day 7 gives 02 and 07.
		Day.text = SeasonShortString+ "<color=#FAB616FF><b>" + string.Format("{0:00}", Singleton<GameStateManager>.Instance.Season) + "  </b></color>" + DayShortString + "<color=#FAB616FF><b>" + string.Format("{0:00}", Singleton<GameStateManager>.Instance.DayCount) + "</b></color>";
	}

	private void UpdateHour()
	{
		if (Engine != null)
		{
			// The hour wraps at 24, and the minutes are floored and wrapped at 60. Example: hour
			// 25 and 7.9 minutes show 01:07.
			Hour.text = string.Format("{0:00}", Engine.TimeModule.InGameClockHour % 24) + ":" + string.Format("{0:00}", Mathf.FloorToInt(Engine.TimeModule.InGameClockMinutes % 60));
		}
	}

	private void UpdateMoneyCount()
	{
		// Cash is floored, not rounded, so 99.9 shows 99.
		Money.text = "<b>" + Mathf.FloorToInt(Singleton<GameStateManager>.Instance.Cash).ToString() + "</b> $";
	}

	private void UpdateGoldCount()
	{
		SaveSystem.SaveData settingsData = SaveSystem.SaveManager.GetSettingsData();
		// A units setting of 1 selects ounces, using the game's gram-to-ounce factor. A missing
		// key or any other value shows grams. Both show three decimals.
		if (settingsData.HasKey("SETTINGS_UNITS") && settingsData.GetInt("SETTINGS_UNITS") == 1)
		{
			Gold.text = "<b>" + string.Format("{0:0.000}", Singleton<GameStateManager>.Instance.Gold * GameStateManager.gram2oz) + "</b> oz";
		} else
		{
			Gold.text = "<b>" + string.Format("{0:0.000}", Singleton<GameStateManager>.Instance.Gold) + "</b> g";
		}
	}

	private void UpdateImage()
	{
		// All six icons are hidden first, so at most one shows. A weather name matching no case
		// leaves none shown.
		Sun.gameObject.SetActive(false);
		Moon.gameObject.SetActive(false);
		Rain.gameObject.SetActive(false);
		SunCloud.gameObject.SetActive(false);
		MoonCloud.gameObject.SetActive(false);
		Cloud.gameObject.SetActive(false);

		// Sun height comes from the curve at the engine's time ramp. Above zero, Clear and
		// PartlyCloudy pick their day icon, otherwise their night icon.
		float y = Space.SunHeightCurve.Evaluate((Engine.TimeModule.TimeRampModifierUniversal));
		switch (Engine.LoadedPreset.WeatherNow.Name)
		{
			case "Clear":
				if (y > 0){
					Sun.gameObject.SetActive(true);
				}
				else {
					Moon.gameObject.SetActive(true);
				}
				break;
			case "PartlyCloudy":
				if (y > 0){
					SunCloud.gameObject.SetActive(true);
				}
				else {
					MoonCloud.gameObject.SetActive(true);
				}
				break;
			case "Overcast":
				Cloud.gameObject.SetActive(true);
				break;
			case "Storm":
				Rain.gameObject.SetActive(true);
				break;
		}
	}
}
