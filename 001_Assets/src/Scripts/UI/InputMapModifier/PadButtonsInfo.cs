/*
 * Fills a gamepad diagram with action labels for one control map. LoadMap clears every label and
 * takes the control scheme that GetScheme returns for the map name. For each labelled entry it
 * asks the input manager for the joystick bindings in that map and layout. It then writes the
 * localized label onto every PadButton whose ButtonName list contains the bound element's name. A
 * later match for the same button overwrites an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
	public class PadButtonsInfo : MonoBehaviour
	{
		[Serializable]
		public class PadButton
		{
			/// <summary>
			/// Any of these element names routes an action label to ActionName.
			/// </summary>
			public List<string> ButtonName;

			public UnityEngine.UI.Text ActionName;
		}

		public List<PadButtonsInfo.PadButton> PadButtons;

		private List<ControlScheme> _allSchemes = new List<ControlScheme>();

		private List<MethodInfo> _allMethods = new List<MethodInfo>();

		public void LoadMap(string mapName, string layoutName)
		{
			ControlScheme scheme = this.GetScheme(mapName);
			using (List<PadButtonsInfo.PadButton>.Enumerator enumerator = this.PadButtons.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// Labels are cleared first so that buttons with no binding in the new map show
					// nothing rather than the previous map's action.
					enumerator.Current.ActionName.text = string.Empty;
				}
			}
			using (List<ControlEntry>.Enumerator enumerator2 = scheme.Entries.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					ControlEntry current = enumerator2.Current;
					// Entries without a Label are not shown on the pad.
					if (current.Label != null)
					{
						List<global::Rewired.ActionElementMap> list = new List<global::Rewired.ActionElementMap>(Singleton<InputManager>.Instance.GetActionKeys(current.ActionName, global::Rewired.ControllerType.Joystick, mapName, layoutName));
						using (List<global::Rewired.ActionElementMap>.Enumerator enumerator3 = list.GetEnumerator())
						{
							while (enumerator3.MoveNext())
							{
								global::Rewired.ActionElementMap current2 = enumerator3.Current;
								// Only bindings whose axis contribution matches the entry's Polet
								// are kept, so the positive and negative sides of one axis action
								// can carry different labels.
								if (current2.axisContribution == current.Polet)
								{
									this.LoadToPad(current.Label.GetLocalized(), current2.elementIdentifierName);
								}
							}
						}
					}
				}
			}
		}

		public ControlScheme GetScheme(string mapName)
		{
			switch (mapName)
			{
			case "Walk":
				return RigidbodyFPSWalker.GetControlScheme(true, true);
			case "PickupRide":
				return Pickup.StaticGetAllControlSchemes(true);
			case "ShovelRide":
				return Koparka.StaticGetAllControlSchemes(false, false);
			case "ShovelDig":
				return Koparka.StaticGetAllControlSchemes(true, false);
			case "LoaderRide":
				return Ladowarka.StaticGetAllControlSchemes(true);
			case "MoxyRide":
				return DumpTruck.StaticGetAllControlSchemesDumpTruck(true);
			case "GoldPanning":
				return RigidbodyFPSWalker.GoldPanControls(true, false);
			case "GoldPicking":
				return RigidbodyFPSWalker.GoldPanControls(true, true);
			case "DozerRide":
				return Doozer_D6H.StaticGetAllControlSchemes(true);
			case "DozerDrillRide":
				return Doozer_D6H_Drill.StaticGetAllControlSchemes(true);
			case "FrankensteinRide":
				return FrankensteinExcavator.StaticGetAllControlSchemes(false, false);
			case "FrankensteinDig":
				return FrankensteinExcavator.StaticGetAllControlSchemes(true, false);
			}
			// Unknown map names fall back to the same scheme as Walk.
			return RigidbodyFPSWalker.GetControlScheme(true, true);
		}

		public void LoadToPad(string actionName, string buttonName)
		{
			using (List<PadButtonsInfo.PadButton>.Enumerator enumerator = this.PadButtons.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PadButtonsInfo.PadButton current = enumerator.Current;
					using (List<string>.Enumerator enumerator2 = current.ButtonName.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							string current2 = enumerator2.Current;
							// There is no break: every name in the list and every PadButton is
							// checked, so one element name can label several buttons.
							if (buttonName == current2)
							{
								current.ActionName.text = actionName;
							}
						}
					}
				}
			}
		}
	}
}
