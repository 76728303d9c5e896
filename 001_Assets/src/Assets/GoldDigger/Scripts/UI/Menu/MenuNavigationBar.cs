/*
 * Left/right option picker that cycles an index through Options, shows the current entry
 * (optionally localized) in a Text, and fires Changed when the index moves. Input comes from the
 * two arrow buttons' clicks or, while the bar itself holds EventSystem focus, from the horizontal
 * UI axis. In the axis case the matching arrow is shown highlighted without taking focus. When
 * focus leaves the bar and both arrows, lingering arrow highlights are cleared.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuNavigationBar : MonoBehaviour, IMenuSelectable
	{
		public Text CurrentOptionsText;
		public List<string> Options;
		public BoldTextButton NextBtn;
		public BoldTextButton PrevBtn;
		public System.Action<MenuNavigationBar> Changed;
		public bool Localized;
		private int currentOptions;

		public int Value
		{
			get
			{
				return GetValueInt();
			}
			set
			{
				SetValue(value);
			}
		}

		private void Start()
		{
			// Clicks pass false so the clicked arrow keeps its own highlight and only the other
			// arrow is reset.
			NextBtn.GetComponent<Button>().onClick.AddListener(delegate()
			{
				Next(false);
			});
			PrevBtn.GetComponent<Button>().onClick.AddListener(delegate()
			{
				Prev(false);
			});
			UpdateText();
		}

		private void Update()
		{
			if (EventSystem.current.currentSelectedGameObject == base.gameObject)
			{
				if (InputManager.GetButtonDown("UI_Horizontal"))
				{
					Next();
					NextBtn.SetHighLight(false);
					PrevBtn.SetNormal();
					return;
				}
				if (InputManager.GetNegativeButtonDown("UI_Horizontal"))
				{
					Prev();
					NextBtn.SetNormal();
					PrevBtn.SetHighLight(false);
				}
			}
			else if ((NextBtn.IsHightlight || PrevBtn.IsHightlight) && EventSystem.current.currentSelectedGameObject != NextBtn.gameObject && EventSystem.current.currentSelectedGameObject != PrevBtn.gameObject)
			{
				NextBtn.SetNormal();
				PrevBtn.SetNormal();
			}
		}

		public void Next(bool setNormal = true)
		{
			currentOptions++;
			// Wraps forward: with 3 options, index 2 becomes 0.
			currentOptions %= Options.Count;
			UpdateText();
			if (setNormal)
			{
				NextBtn.SetNormal();
			}
			PrevBtn.SetNormal();
			if (Changed != null)
			{
				Changed(this);
			}
		}

		public void Prev(bool setNormal = true)
		{
			// Wraps backward: index 0 becomes Options.Count - 1.
			currentOptions--;
			if (currentOptions < 0)
			{
				currentOptions = Options.Count - 1;
			}
			UpdateText();
			NextBtn.SetNormal();
			if (setNormal)
			{
				PrevBtn.SetNormal();
			}
			if (Changed != null)
			{
				Changed(this);
			}
		}

		public float GetValue()
		{
			return currentOptions;
		}

		public int GetValueInt()
		{
			return currentOptions;
		}

		/// <summary>
		/// Index 1 reads as true, and any other index as false.
		/// </summary>
		public bool GetValueBool()
		{
			return currentOptions == 1;
		}

		public void SetValue(float value)
		{
			int num = currentOptions;
			// The value is clamped to the option range and rounded, e.g. 1.6 with 3 options gives
			// 2; Changed fires only if the index actually moved.
			currentOptions = Mathf.RoundToInt(Mathf.Clamp(value, 0f, Options.Count - 1));
			UpdateText();
			if (Changed != null && num != currentOptions)
			{
				Changed(this);
			}
		}

		public void SetValueNoEvent(float value)
		{
			currentOptions = Mathf.RoundToInt(value);
			UpdateText();
		}

		private void UpdateText()
		{
			if (Localized)
			{
				CurrentOptionsText.text = new LocalizationKey(Options[currentOptions]).GetLocalized();
				return;
			}
			CurrentOptionsText.text = Options[currentOptions];
		}

		public IEnumerator DisableButton(BoldTextButton btn)
		{
			yield return new WaitForSeconds(0.5f);
			PrevBtn.SetNormal();
			yield break;
		}
	}
}
