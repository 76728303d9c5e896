/*
 * A Selectable that, on receiving UI selection, logs the last move vector of the scene's Rewired
 * standalone input module; the module is looked up once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuSelectController : Selectable
	{
		public List<MenuObject> Menus;
		public global::Rewired.Integration.UnityUI.RewiredStandaloneInputModule InputModule;

		protected override void Awake()
		{
			base.Awake();
			InputModule = FindObjectOfType<global::Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
		}

		public override void OnSelect(BaseEventData eventData)
		{
			Debug.Log(InputModule.m_LastMoveVector.ToString());
		}
	}
}
