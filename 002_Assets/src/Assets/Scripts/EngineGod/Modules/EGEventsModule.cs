/*
 * Fires up to four preset-configured timed events through the EGEvents singleton, checked each
 * time MUpdate runs while the module is active and the loaded preset's events switch is on. Each
 * event fires when the floored in-game hour equals its configured hour and the minutes have
 * reached its configured minute; in any mode other than EveryDay, the preset's day must also match
 * Today. A per-event flag stops it firing again until ResetTEVsCallsFlags clears the flags, which
 * InitLogics does.
 */
using System.Text;
using UnityEngine;

namespace DalvoDor.EGSystem
{
	[System.Serializable]
	public class EGEventsModule : EGModule 
	{

		#region Members

			// TIMED EVENTS
			private bool _tev1_Called = false;        // Flag for when the TimedEvent 1 has been called
			private bool _tev2_Called = false;        // Flag for when the TimedEvent 2 has been called
			private bool _tev3_Called = false;        // Flag for when the TimedEvent 3 has been called
			private bool _tev4_Called = false;        // Flag for when the TimedEvent 4 has been called

		#endregion

		public EGEventsModule() {}

		#region Initialization

			/// <summary>
			/// The description text is built before it is passed in, so it is ready as soon as the
			/// module infos are set.
			/// </summary>
			public void OnEnable()
			{
				InitModuleInfos("Events", 
					1,
					null,
					BuildDescription(),
					ModuleType.Primary,
					0.1f);
			}
			
			public override void InitModuleInfos(string pName, int pID, Sprite pIcon, string pDescription, ModuleType mType, float ScriptRevisionNumber)
			{
				base.InitModuleInfos(pName, pID, pIcon, pDescription, mType, ScriptRevisionNumber);
			}
			
			public override void InitLogics(EGEngine pOwner)
			{
				base.InitLogics(pOwner);
				// The module is marked active right after base setup, so later MUpdate calls go on
				// to the preset check.
				IsActive = true;

				// Reset
				ResetTEVsCallsFlags();
			}

			/// <summary>
			/// Public, so other code can re-arm the events without re-initialising the module.
			/// </summary>
			public void ResetTEVsCallsFlags()
			{
				_tev1_Called = false;
				_tev2_Called = false;
				_tev3_Called = false;
				_tev4_Called = false;
			}
			
		#endregion

		public void MUpdate()
		{
			// Both gates must hold; with either off, no event is checked, flags stay as they are
			// and nothing fires.
			if (IsActive && MLoadedPreset.EGEventsOn)
			{
				// =========================================================================
				// TIMED EVENTS

				TimedEvents();
			}
		}

		// TIMED EVENTS

		private void TimedEvents()
		{
			// TEV 1 check
			if (MLoadedPreset.TEV1_isActive)
			{
				// EveryDay ignores the day fields; any other mode adds the check against the
				// preset's Today.
				if (MLoadedPreset.TEV1_repeat == EGPreset.TEVsRepeatModes.EveryDay)
				{
					// Example with hh_mins (14, 30): hour 14.6 floors to 14, and minutes 45 >= 30,
					// so the event fires once. At hour 15 the floored hour no longer matches, so
					// an update that first runs after the hour has passed never fires the event.
					if (_tev1_Called == false && Mathf.Floor(Owner.TimeModule.InGameClockHour) == MLoadedPreset.TEV1_hh_mins.x && Owner.TimeModule.InGameClockMinutes >= MLoadedPreset.TEV1_hh_mins.y)
					{
						EGEvents.Instance.TrigTimedEvent(1);
						_tev1_Called = true;
						if (Owner.Settings.DebugModules) {Debug.Log("TEV 1 Called : " + _tev1_Called);}
					}
				}
				else
				{
					// Same hour and minute test as the EveryDay branch, with the preset's day for
					// this event compared to Today first.
					if (MLoadedPreset.TEV1_Day == MLoadedPreset.Today && _tev1_Called == false && Mathf.Floor(Owner.TimeModule.InGameClockHour) == MLoadedPreset.TEV1_hh_mins.x && Owner.TimeModule.InGameClockMinutes >= MLoadedPreset.TEV1_hh_mins.y)
					{	
						EGEvents.Instance.TrigTimedEvent(1);
						_tev1_Called = true;
						if (Owner.Settings.DebugModules) {Debug.Log("TEV 1 Called : " + _tev1_Called);}
					}
				}
			}


			// TEV 2 check
			if (MLoadedPreset.TEV2_isActive)
			{
				// Events 2 to 4 repeat the event 1 logic, each with its own preset fields, its own
				// flag and its own number passed to TrigTimedEvent.
				if (MLoadedPreset.TEV2_repeat == EGPreset.TEVsRepeatModes.EveryDay)
				{
					if (_tev2_Called == false && Mathf.Floor(Owner.TimeModule.InGameClockHour) == MLoadedPreset.TEV2_hh_mins.x && Owner.TimeModule.InGameClockMinutes >= MLoadedPreset.TEV2_hh_mins.y)
					{
						EGEvents.Instance.TrigTimedEvent(2);
						_tev2_Called = true;
						if (Owner.Settings.DebugModules) {Debug.Log("TEV 2 Called : " + _tev2_Called);}
					}
				}
				else
				{
					if (MLoadedPreset.TEV2_Day == MLoadedPreset.Today && _tev2_Called == false && Mathf.Floor(Owner.TimeModule.InGameClockHour) == MLoadedPreset.TEV2_hh_mins.x && Owner.TimeModule.InGameClockMinutes >= MLoadedPreset.TEV2_hh_mins.y)
					{	
						EGEvents.Instance.TrigTimedEvent(2);
						_tev2_Called = true;
						if (Owner.Settings.DebugModules) {Debug.Log("TEV 2 Called : " + _tev2_Called);}
					}
				}
			}

			// TEV 3 check
			if (MLoadedPreset.TEV3_isActive)
			{
				if (MLoadedPreset.TEV3_repeat == EGPreset.TEVsRepeatModes.EveryDay)
				{
					if (_tev3_Called == false && Mathf.Floor(Owner.TimeModule.InGameClockHour) == MLoadedPreset.TEV3_hh_mins.x && Owner.TimeModule.InGameClockMinutes >= MLoadedPreset.TEV3_hh_mins.y)
					{
						EGEvents.Instance.TrigTimedEvent(3);
						_tev3_Called = true;
						if (Owner.Settings.DebugModules) {Debug.Log("TEV 3 Called : " + _tev3_Called);}
					}
				}
				else
				{
					if (MLoadedPreset.TEV3_Day == MLoadedPreset.Today && _tev3_Called == false && Mathf.Floor(Owner.TimeModule.InGameClockHour) == MLoadedPreset.TEV3_hh_mins.x && Owner.TimeModule.InGameClockMinutes >= MLoadedPreset.TEV3_hh_mins.y)
					{	
						EGEvents.Instance.TrigTimedEvent(3);
						_tev3_Called = true;
						if (Owner.Settings.DebugModules) {Debug.Log("TEV 3 Called : " + _tev3_Called);}
					}
				}
			}


			// TEV 4 check
			if (MLoadedPreset.TEV4_isActive)
			{
				if (MLoadedPreset.TEV4_repeat == EGPreset.TEVsRepeatModes.EveryDay)
				{
					if (_tev4_Called == false && Mathf.Floor(Owner.TimeModule.InGameClockHour) == MLoadedPreset.TEV4_hh_mins.x && Owner.TimeModule.InGameClockMinutes >= MLoadedPreset.TEV4_hh_mins.y)
					{
						EGEvents.Instance.TrigTimedEvent(4);
						_tev4_Called = true;
						if (Owner.Settings.DebugModules) {Debug.Log("TEV 4 Called : " + _tev4_Called);}
					}
				}
				else
				{
					if (MLoadedPreset.TEV4_Day == MLoadedPreset.Today && _tev4_Called == false && Mathf.Floor(Owner.TimeModule.InGameClockHour) == MLoadedPreset.TEV4_hh_mins.x && Owner.TimeModule.InGameClockMinutes >= MLoadedPreset.TEV4_hh_mins.y)
					{	
						EGEvents.Instance.TrigTimedEvent(4);
						_tev4_Called = true;
						if (Owner.Settings.DebugModules) {Debug.Log("TEV 4 Called : " + _tev4_Called);}
					}
				}
			}
		}

		/// <summary>
		/// Builds the help text shown as the module description, including a sample of subscribing
		/// to and unsubscribing from OnTimedEvent_1.
		/// </summary>
		private string BuildDescription()
		{
			StringBuilder sb = new StringBuilder();
			
			sb.AppendLine("This module allows to set 4 Events based on time. We can then subscribe to these Events and perform actions accordingly in our code.\n");
			
			sb.AppendLine("OnTimedEvent_1 ( _2 _3 _4 ) are programmable events based on time.\nWe can program when this events should occur using the above inspector and subscribe to them in our scripts.\n");
									
			sb.AppendLine("Read the doc to see all the Events that are available at the moment.\n");
			
			sb.AppendLine("Example: How to subscribe an Event \n");
			
			sb.AppendLine("// Subscribe the event using the singleton.\n" + 
				              "void OnEnable(){EGEvents.OnTimedEvent_1 += DoSomethingOnTimedEvent1; }\n");
										  
			sb.AppendLine("// Write our own function for this event.\n" +
				              "void DoSomethingOnTimedEvent1(){ // do some cool stuff}\n");
										  
			sb.AppendLine("// Important : Don´t forget to un-subscribe an Event.\n" +
				              "void OnDisable(){EGEvents.OnTimedEvent_1 -= DoSomethingOnTimedEvent1;}");

			return sb.ToString();
		}
	}
}
