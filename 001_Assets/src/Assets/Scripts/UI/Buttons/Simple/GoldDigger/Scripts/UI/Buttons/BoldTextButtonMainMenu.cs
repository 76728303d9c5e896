/*
 * Main-menu variant of the bold button that ties a button to a MenuObject. After the base styling,
 * the text turns bold with the highlight colour whenever any object in WatchActiveAndSetBold is
 * active in the hierarchy. A highlight in that state is recorded as the menu manager's last
 * highlighted button. Clicks and non-keyboard selection open or focus the linked menu.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
	public class BoldTextButtonMainMenu : BoldTextButton
	{
		public List<GameObject> WatchActiveAndSetBold;
		public Font BoldFont;
		public MenuObject MyMenuObject;
		public bool ShowMenu;

		public override void Awake()
		{
			base.Awake();
			if (MyMenuObject != null)
			{
				// Replaces any inspector-assigned click handlers with OnClick, which uses
				// MyMenuObject.
				GetComponent<Button>().onClick.RemoveAllListeners();
				GetComponent<Button>().onClick.AddListener(delegate() { OnClick(); });
			}
		}

		public override void SetNormal()
		{
			base.SetNormal();
			if (TextChange != null)
			{
				bool flag = false;
				using (List<GameObject>.Enumerator enumerator = WatchActiveAndSetBold.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						if (enumerator.Current.activeInHierarchy)
						{
							flag = true;
							break;
						}
					}
				}
				if (!flag)
				{
					TextChange.font = TextFontNormal;
					TextChange.color = TextColorNormal;
				}
				else
				{
					TextChange.font = BoldFont;
					TextChange.color = TextColorHighlight;
				}
			}
		}

		public override void SetHighLight(bool setSelected = true)
		{
			base.SetHighLight(setSelected);
			if (TextChange != null)
			{
				bool flag = false;
				using (List<GameObject>.Enumerator enumerator = WatchActiveAndSetBold.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						if (enumerator.Current.activeInHierarchy)
						{
							flag = true;
							break;
						}
					}
				}
				if (!flag)
				{
					TextChange.font = TextFontNormal;
					TextChange.color = TextColorNormal;
				}
				else
				{
					TextChange.font = BoldFont;
					TextChange.color = TextColorHighlight;
					Singleton<MenuManager>.Instance.LastHighlightButton = this;
				}
			}
		}

		public void UpdateText()
		{
			if (IsHightlight)
			{
				SetHighLight();
				return;
			}
			SetNormal();
		}

		public virtual void OnClick()
		{
			// With a joystick the click moves into the menu via OnSelect; otherwise the menu is
			// only shown.
			if (InputManager.GetDevice() == InputDevice.Joystick)
			{
				MyMenuObject.OnSelect();
				return;
			}
			MyMenuObject.Show(false);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			// With ShowMenu false, the next non-keyboard select does not open the menu and instead
			// resets ShowMenu to true.
			if (!InputManager.IsKeyboard() && MyMenuObject != null && ShowMenu)
			{
				MyMenuObject.Show(false);
				return;
			}
			ShowMenu = true;
		}

		private void Update()
		{
			// Pushing the vertical axis past 0.5 while highlighted hands focus to the last opened
			// menu.
			if (IsHightlight && Mathf.Abs(InputManager.GetAxisRaw("UI_Vertical")) > 0.5f && Singleton<MenuManager>.Instance.LastOpenMenu != null)
			{
				Singleton<MenuManager>.Instance.LastOpenMenu.OnSelect();
			}
		}
	}
}
