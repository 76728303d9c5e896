/*
 * Exit entry of the main menu: a click opens the exit pop-up instead of a menu, and non-keyboard
 * selection also shows the linked MenuObject.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GoldDigger
{
	public class ExitBoldTextButtonMainMenu : BoldTextButtonMainMenu
	{
		public MenuPopUpExit ExitPopup;

		public override void OnClick()
		{
			ExitPopup.ShowPopUp();
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			if (!InputManager.IsKeyboard())
			{
				MyMenuObject.Show(false);
			}
		}
	}
}
