/*
 * Draws a draggable panel showing the in-game clock, season, temperature and weather, with a
 * TimeHookUp button, a StartWCS button and extra lines in DebugMode. Update copies clock and
 * temperature values as integers and builds the forecast suffix that doWindow displays. Warnings
 * arrive through WarningsManager, and its counter drives the warning lines. G toggles the panel,
 * which starts hidden in DemoMode.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Runs Start, Update and OnGUI in the editor too, so the panel draws outside play mode.
/// </summary>
[ExecuteInEditMode]
public class EnvG_GUI : MonoBehaviour {
	
	public GUISkin GtSkin;
	public bool DebugMode = false;
	private EnvironmentGator accessEnvG;
	private AtmosGator accessAtmosG;
	private int hr; 
	private int min;
	private float timeOfDay;
	private float dayInPercentage;
	private int temperature;
	private string tempForecast = string.Empty;
	/// <summary>
	/// Reassigned from GUI.Window each frame, so drags persist.
	/// </summary>
	public Rect windowRect;
	private Vector2 windowSize;
	private bool hasActiveWarnings = false;
	/// <summary>
	/// Changed by WarningsManager. Any nonzero value counts as active warnings.
	/// </summary>
	public int totalWarns = 0;
	private float warningsShowUpTimer = 0.0f;
	public System.Collections.ArrayList warnings;
	private bool isGuiOn = true;
	/// <summary>
	/// Hour picked with the slider, kept a whole number from 1 to 24.
	/// </summary>
	private float hookUpTime = 12.0f;
	
	// Use this for initialization
	void Start () {
		
		accessEnvG = transform.GetComponent<EnvironmentGator>();
		accessAtmosG = transform.GetComponent<AtmosGator>();
		// The full height of 460 is used in DebugMode; otherwise OnGUI trims 145, giving 315.
		windowSize = new Vector2(250,460);
		windowRect = new Rect(10,20, windowSize.x, windowSize.y);
		
		if(accessEnvG.DemoMode)
		{
			isGuiOn = false;
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		
		// The casts truncate, so a value of 14.9 shows as 14.
		hr = (int)accessEnvG._InGameClockHour;
		min = (int)accessEnvG._InGameClockMinutes;
		temperature = (int)accessAtmosG.Temperature;
		
		// Only aug, dim and stable change the suffix; any other value keeps the previous one.
		if(accessAtmosG.TempForeCast == AtmosGator.TemperaturesForecast.aug)
		{
			tempForecast = " > aug";
		}
		else if(accessAtmosG.TempForeCast == AtmosGator.TemperaturesForecast.dim)
		{
			tempForecast = " < dim";
		}
		else if(accessAtmosG.TempForeCast == AtmosGator.TemperaturesForecast.stable)
		{
			tempForecast = " -- stat";
		}

		if (Input.GetKeyUp(KeyCode.G))
		{
			isGuiOn = !isGuiOn;
		}
		
		#region WARNING SYSTEM
		// A zero count also empties the stored strings, so the list and the counter restart
		// together.
		if(totalWarns == 0)
		{
			hasActiveWarnings = false;
			
			if(warnings != null)
			{
				warnings.Clear();
			}
		}
		else
		{
			hasActiveWarnings = true;
		}
		#endregion
		
	}
	
	
	#region WARNING SYSTEM
	/// <summary>
	/// True for any nonzero count, including a negative one.
	/// </summary>
	public bool CheckForWarnings()
	{
		if(totalWarns == 0)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	
	public void ResetWarnings()
	{
		hasActiveWarnings = false;
		totalWarns = 0;

		if(warnings != null)
		{
			warnings.Clear();
		}
	}
	
	/// <summary>
	/// An add appends the string and counts up. A remove deletes the first equal string if there is
	/// one and counts down either way, so the counter matches the list only while removals match
	/// earlier adds.
	/// </summary>
	public void WarningsManager(bool add, string definition)
	{
		// first create the var if it is the first warning.
		if(warnings == null)
		{
			warnings = new System.Collections.ArrayList();
		}
		
		if(add == true)
		{
			totalWarns += 1;
			warnings.Add(definition);
		}
		else
		{
			warnings.Remove(definition);
			
			totalWarns -= 1;
		}
	}
	#endregion
	
	
	void OnGUI()
	{
		if(isGuiOn)
		{
			if(!DebugMode)
			{
				windowRect.height = windowSize.y - 145;
			}
			else
			{
				windowRect.height = windowSize.y;
			}
			// Window id 0. The returned rectangle carries the user's drag back into windowRect.
			windowRect = GUI.Window(0, windowRect, doWindow, "EG GUI " + EnvironmentGator.VersionNumber ) ;
		}
	}
	
	/// <summary>
	/// Centres the rectangle horizontally on the bottom edge and, being passed by ref, changes the
	/// caller's copy. On a 1920 by 1080 screen, a 250 by 315 rectangle lands at x 835, y 765.
	/// </summary>
	Rect CenterGuiRect( ref Rect winRect)
	{
		winRect.x = (Screen.width - winRect.width) / 2;
		winRect.y = Screen.height - winRect.height;
		return winRect;
	}
	
	void doWindow(int id) {
		
		GUI.skin = GtSkin;
		
		GUILayout.BeginVertical();
		GUILayout.Space(12);
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label("TIME", GUI.skin.GetStyle("CustomLabel"));
		GUILayout.Space(4);
		// Minutes are not zero-padded, so 9:05 appears as 9:5.
		GUILayout.Label(" " + hr.ToString() + ":" + min.ToString(), GUI.skin.GetStyle("ClockStyle"));
		GUILayout.Space(12);
		
		if(accessEnvG._TimeMultiplier !=null)
		{
			GUILayout.Label("Time: " + accessEnvG._TimeMultiplier + "x " , GUI.skin.GetStyle("GuiMini"));
		}
		else
		{
			GUILayout.Label("Time: 1x." + "\n(RMB) " , GUI.skin.GetStyle("GuiMini"));
		}
		
		GUILayout.EndHorizontal();
		GUILayout.Space(18);
		
		GUILayout.Label(" TimeOfDay:  " + accessEnvG._DayCurrent + " " + accessEnvG._tod, GUI.skin.GetStyle("GuiMini"));
		if(DebugMode)
		{
			GUILayout.Label(" " + accessEnvG.DayInPercentage + " % of Day: # " + accessEnvG._DaysCount,  GUI.skin.GetStyle("GuiMini"));
			GUILayout.Label(" TimeOfDay in Secs: " + accessEnvG._TimeOfDay,  GUI.skin.GetStyle("GuiMini"));
		}

		hookUpTime = GUILayout.HorizontalSlider(hookUpTime, 1.0f, 24.0f);
		// Rounding snaps the slider to whole numbers, for example 12.6 becomes 13.
		hookUpTime = Mathf.Round(hookUpTime);
		GUILayout.BeginHorizontal();
		if(GUILayout.Button("TimeHookUp"))
		{
			// The hour is stored on EnvironmentGator before TimeHookUp is called.
			accessEnvG._HookTimeAt = hookUpTime;
			accessEnvG.TimeHookUp();
		}
		GUILayout.Label("@ " + hookUpTime.ToString());
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		GUILayout.Space(8);
		GUILayout.Label("WEATHER", GUI.skin.GetStyle("CustomLabel"));
		GUILayout.Space(6);
		GUILayout.Label("Season:  " + accessAtmosG.CurrentSeason, GUI.skin.GetStyle("GuiMini"));
		GUILayout.Label("Temp:  " + temperature.ToString() + " Celsius" + tempForecast, GUI.skin.GetStyle("GuiMini"));
		GUILayout.Label("Weather:  " + accessAtmosG.WeatherNow, GUI.skin.GetStyle("GuiMini") );
		GUILayout.Label("ForeCast:  " + accessAtmosG.WeatherForecast, GUI.skin.GetStyle("GuiMini") );
		GUILayout.Space(4);
		
		if(GUILayout.Button("StartWCS"))
		{
			accessEnvG.StartWCS();
		}
		GUILayout.Space(4);
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(2);
		// Toggling here changes the window height on the next OnGUI pass.
		DebugMode = GUILayout.Toggle(DebugMode, " DebugMode On/Off");
		GUILayout.Space(3);
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		
		if(DebugMode)
		{
			GUILayout.BeginVertical();
			GUILayout.Label("INFOS", GUI.skin.GetStyle("CustomLabel"));
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical("Box");
			GUILayout.Label("Preset: " , GUI.skin.GetStyle("GuiMini"));
			GUILayout.Label(accessEnvG.PresetName);
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			if(accessEnvG.GodModeOn)
			{
				GUILayout.Label("God Mode: ON", GUI.skin.GetStyle("GuiMini"));
			}
			else
			{
				GUILayout.Label("God Mode: OFF", GUI.skin.GetStyle("GuiMini"));
			}
			
			if(RenderSettings.fog)
			{
				GUILayout.Label("UnityFog : ON. ", GUI.skin.GetStyle("GuiMini"));
			}
			else
			{
				GUILayout.Label("Fog : OFF", GUI.skin.GetStyle("GuiMini"));
			}

			if(!hasActiveWarnings)
			{
				GUILayout.Label("Warnings : NONE", GUI.skin.GetStyle("GuiMini"));
			}
			else
			{
				GUILayout.Label("Warnings : " + totalWarns, GUI.skin.GetStyle("GuiMini"));
			}
			GUILayout.EndVertical();
		}
		if(hasActiveWarnings)
		{
			GUILayout.Label("CHECK Warnings!!", GUI.skin.GetStyle("GuiMini"));
		}
		GUILayout.Space(12);
		GUILayout.Label("Press \"G\" to hide GUI.\nLeft Mouse to Drag&Move.", GUI.skin.GetStyle("CenteredLabels"));
		GUILayout.EndVertical();
		
		// Called last so the controls above receive their clicks first; a click elsewhere on the
		// window drags it.
		GUI.DragWindow();
	}
	
	
	#region  ACCESSORS
	public bool IsGuiOn
	{
		get
		{
			return isGuiOn;
		}
		set
		{
			isGuiOn = value;
		}
	}
	#endregion
}
