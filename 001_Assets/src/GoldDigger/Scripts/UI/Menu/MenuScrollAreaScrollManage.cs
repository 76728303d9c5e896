/*
 * Scrolls a ScrollRect so that the highlighted child button stays in view when navigating with a
 * joystick or the vertical axis. ReInit must run after the children change, because it unhooks the
 * old buttons, collects the current ones and jumps to the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuScrollAreaScrollManage : MonoBehaviour
	{
		private ScrollRect Rect;
		private List<BoldTextButton> BoldButtons = new List<BoldTextButton>();

		public void ReInit()
		{
			for (int i = 0; i < BoldButtons.Count; i++)
			{
				BoldButtons[i].OnHighlight -= ManageScroll;
			}

			BoldButtons.Clear();
			Rect = GetComponent<ScrollRect>();
			BoldButtons.AddRange(GetComponentsInChildren<BoldTextButton>());
			for (int j = 0; j < BoldButtons.Count; j++)
			{
				BoldButtons[j].OnHighlight += ManageScroll;
			}
			Rect.verticalNormalizedPosition = 1f; 
		}

		private void ManageScroll(BoldTextButton button)
		{
			if (InputManager.GetDevice() == InputDevice.Joystick || InputManager.GetAxis("UI_Vertical") != 0f)
			{
				for (int i = 0; i < BoldButtons.Count; i++)
				{
					if (BoldButtons[i] == null)
					{
						BoldButtons.RemoveAt(i);
						i--;
					}
				}
				if (BoldButtons.Count > 1)
				{
					// The position comes from the button's list index: with 5 buttons, index 2
					// gives 1 - 2/4 = 0.5.
					Rect.verticalNormalizedPosition = 1f - (float)BoldButtons.FindIndex((BoldTextButton p) => p == button) * 1f / (float)((BoldButtons.Count - 1) * 1f);
				}
			}
		}
	}
}
