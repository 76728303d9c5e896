/*
 * Game options page. Its language slider forwards each new value to the locale manager. The
 * subscription is made in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GoldDigger
{
	public class MainMenuGame : MenuObject
	{
		//Language
		public OptionsButtonSlider Language;

		public override void Awake()
		{
			base.Awake();
			Language.OnValueChangedEvent += OnLanguageChanged;
		}

		private void OnLanguageChanged(int newValue)
		{
			LocaleManager.Instance.LanguageChanged(newValue);
		}

		public override void Back(bool escape = false)
		{
			base.Back(escape);
		}

		public override void Hide()
		{
			base.Hide();
		}

		public override void Show(bool selectFirst)
		{
			base.Show(selectFirst);
		}

	}
}
