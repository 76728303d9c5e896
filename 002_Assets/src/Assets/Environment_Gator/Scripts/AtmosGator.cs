/*
 * Runs the weather state of an environment by keeping a current status (WeatherNow) and a
 * predicted one (WeatherForecast), and pushing them to the EnvironmentGator light dimming, the
 * ElementsGator precipitation and normal maps, the skybox textures and the EGClouds children of an
 * instantiated ACF cloud prefab. Awake resolves the sibling components and applies the AcfSysMode
 * overrides. Start builds and configures the clouds, sets the skybox and lights, and seeds the
 * temperature. Update runs AtmosStatusManager every frame and drifts the temperature. Each
 * time-of-day event can then roll a weather change. The private weatherIsChanged flag hands a
 * change to the next AtmosStatusManager pass, which applies lights and precipitation once and then
 * clears it.
 */
using UnityEngine;
using System.Collections;

public class AtmosGator : MonoBehaviour {

    /// <summary>
    /// AtmosGator handles weather conditions by switching textures and particle systems on and off,
    /// by evoking the procedures that control this kind of stuff, and other actions related to enviromental factors.
    /// </summary>
   [HideInInspector]
	public ElementsGator accessElementsGator;

    /// <summary>
    /// The EnvironmentGator on this same GameObject, fetched in Awake; Start, Update and most
    /// helpers dereference it, so that component has to be present before this script runs.
    /// </summary>
    private EnvironmentGator accessEnvGatorScript;


    /// <summary>
    /// Only Dyn lets TimeOfDayIsChanged roll WeatherChangeDecision; with Fix the weather moves only
    /// through the public methods or through the temperature corrections.
    /// </summary>
    public enum WeatherEngineTypes { Dyn, Fix };
    public WeatherEngineTypes WexType;
    /// <summary>
    /// Awake overrides the three Sim flags for Full (lights and precipitation on, EGClouds off) and
    /// Offline (all off); Custom keeps the inspector values.
    /// </summary>
    public enum ACFSysModes { Full, Custom, Offline };
    public ACFSysModes AcfSysMode;

     /// <summary>
     /// The order of these values matches the indices that Forecast and SelectForecast map to
     /// statuses (0 clear to 6 heavySnow).
     /// </summary>
     public enum WeatherStatuses
    {
	 clear , partlyCloudy , overcast , lightRain , heavyRain , lightSnow , heavySnow
	};
	
	///	This variable is only for information purposes, 
	public WeatherStatuses WeatherNow;
	///	dont change it or it will cause an immediate weather update
	public WeatherStatuses WeatherForecast;

	/// <summary> 
	/// not removed yet to not affect excisting scenes, but its value 
	/// will be true by default in it's origin setup. 
	/// </summary>
	public bool SimDirLightAndFlare = true;

	///	WARNING.: Value will be affected when AtmosGator 
	///	will have full control of the weather cycle
	public bool SimPrecipitations = true;

	///	WARNING.: Value will be affected when AtmosGator 
	///	will have full control of the weather cycle
	public bool SimEGClouds = true;


    /// <summary>
    /// The position of each value is the chance in tenths used by WeatherChangeDecision: NoChanges
    /// (0) never passes the 1..10 roll, Always (10) always does.
    /// </summary>
    public enum WexChangeProbabilities { NoChanges, Rare, VeryLow, Low, Scarse, Medium, Variable, Often, VeryOften, AlmostAlways, Always }
    /// <summary>
    /// VeryLow is value 2, so by default each qualifying time-of-day change has a 2 in 10 chance of
    /// switching weather.
    /// </summary>
    public WexChangeProbabilities wexChangeProbabilty = WexChangeProbabilities.VeryLow;
    /// <summary>
    /// SetSkyBoxTextures needs at least three entries: index 0 goes to _Tex, and index 1 (clear or
    /// partly cloudy) or index 2 (anything else) goes to _Tex1.
    /// </summary>
    public Texture[] EGSkyTextures;
    /// <summary>
    /// Filled by GetSatsScripts from the EnvironmentGator satellites that have a light: a non-moon
    /// goes here and a moon goes to Sat2Script, and a later match overwrites an earlier one.
    /// </summary>
    public Satellite Sat1Script;
    public Satellite Sat2Script;

    /// <summary>
    /// Its integer-truncated value is compared against 2 to decide between rain and snow, so 2.9
    /// truncates to 2 and counts as cold.
    /// </summary>
    public float temperature;
    public bool ActivateTemperature;
    /// <summary>
    /// Picked at random by SetForecastTemps; CalculateTemp uses it to shift the season's clamp
    /// window up (aug), down (dim) or not at all (stable).
    /// </summary>
    private TemperaturesForecast tempForecast = TemperaturesForecast.stable;
	/// <summary>
	/// x is the lower bound and y the upper bound; they seed the temperature in
	/// SetUpTempAndAccordToPrecipit and bound it in CalculateTemp.
	/// </summary>
	public Vector2 TempRangeAutumn = new Vector2 (5,19);
	public Vector2 TempRangeSummer = new Vector2 (16,31);
	public Vector2 TempRangeSpring = new Vector2 (8,21);
	public Vector2 TempRangeWinter = new Vector2 (-5,13);
	public enum TemperaturesForecast { aug, dim, stable };

	//Seasons
	public enum Seasons{Summer, Autumn, Winter, Spring }
	/// <summary>
	/// Chooses which TempRange vector is used and lets Forecast pick snow (indices 5 and 6) from
	/// overcast only in Winter.
	/// </summary>
	public Seasons CurrentSeason ;

	///	Current values in use by DirectionalLights
	public float DLClear = 0.0f;
	/// <summary>
	/// SetDirectionalLights copies one of these into EnvironmentGator.DirLightsCurrentDim according
	/// to WeatherNow.
	/// </summary>
	public float DLPartlyCloudy = 0.1f;
	public float DLOvercast = 0.2f;
	public float DLLightRain = 0.3f;
	public float DLHeavyRain = 0.4f;
	public float DLLightSnow = 0.3f;
	public float DLHeavySnow = 0.4f;

	///	Clouds Params setup
	public EGClouds[] _cloudsScript;
	/// <summary>
	/// InstantiateAcf maps this to the ACF StartYRotation, and AcfInstanceSetUp copies it to every
	/// cloud without movement restrictions.
	/// </summary>
	public EGClouds.Directions AcfDirection = EGClouds.Directions.W;
    /// <summary>
    /// Prefab whose ACF component gets a SkyScaleReference of WorldRadius / 1000 before
    /// instantiation; a radius of 5000 gives 5.
    /// </summary>
    public GameObject ACF;
    /// <summary>
    /// Created once in InstantiateAcf; AcfInstanceSetUp, PrepareCloudsForHookUp,
    /// ResetCloudScriptsArray and ResetAcfCloudsPosition read its children, so they require it to
    /// exist.
    /// </summary>
    private  GameObject acfInstance;
	[HideInInspector]
	public float ACF_WorldSpaceRotation;
	/// <summary>
	/// Height of the ACF instance above this object, and the base that every cloud altitude range
	/// in AcfInstanceSetUp is offset from.
	/// </summary>
	public float AcfBaseCloudsAlt;
	public bool UsePerlinDomeClouds = true;
	public bool KGGInternal;
	///	Overcast Gauge
	public Gradient ACFGradient;
	///	ACF control parameters 
	public float OvcMinSpeed = 30.0f;
	public float OvcMaxSpeed = 66.0f;

	/// <summary>
	/// For the main overcast layer the min is subtracted from the base and the max added to it:
	/// with a base of 1000 the defaults give 500..1250.
	/// </summary>
	public float OvcMinAlt = 500.0f;
	public float OvcMaxAlt = 250.0f;

	public float OvcAlphaClear = 0.5f;
	public float OvcAlphaCloudy = 0.5f;
	public float OvcAlphaOvc = 0.5f;

	public float OvcL1MinSpeed = 32.0f;
	public float OvcL1MaxSpeed = 52.0f;
	/// <summary>
	/// Layer 1 adds both values to the base: with a base of 1000 the defaults give 1350..2800.
	/// </summary>
	public float OvcL1MinAlt = 350.0f;
	public float OvcL1MaxAlt = 1800.0f;
	public float OvcL1AlphaClear = 0.5f;
	public float OvcL1AlphaCloudy = 0.5f;
	public float OvcL1AlphaOvc = 0.5f;

	public float OvcL2MinSpeed = 34.0f;
	public float OvcL2MaxSpeed = 42.0f;
	public float OvcL2MinAlt = 1800f;
	public float OvcL2MaxAlt = 2800f;
	public float OvcL2AlphaClear = 0.5f;
	public float OvcL2AlphaCloudy = 0.5f;
	public float OvcL2AlphaOvc = 0.5f;

	public float OvcL3MinSpeed = 36.0f;
	public float OvcL3MaxSpeed = 50.0f;
	public float OvcL3MinAlt = 2800f;
	public float OvcL3MaxAlt = 4800f;
	public float OvcL3AlphaClear = 0.5f;
	public float OvcL3AlphaCloudy = 0.5f;
	public float OvcL3AlphaOvc = 0.5f;

	public float CirrusNSMinSpeed = 38.0f;
	public float CirrusNSMaxSpeed = 52.0f;
	public float CirrusNSMinAlt = 9000f;
	public float CirrusNSMaxAlt = 11000f;

	public float FreeCloudsMinSpeed = 19f;
	public float FreeCloudsMaxSpeed = 62f;
	public float FreeCloudsMinAlt = 500f;
	public float FreeCloudsMaxAlt = 5000f;

	/// <summary>
	/// Set to 0.6 for every listed time of day when EGClouds are simulated, and passed to
	/// SetOvercastValue as its second argument.
	/// </summary>
	private float notOvcCloudsAlpha = 0.0f;
	/// <summary>
	/// 0 for clear, 1 for partly cloudy, 2 for overcast and all precipitation; rewritten on every
	/// AtmosStatusManager pass while EGClouds run.
	/// </summary>
	public int OvercastValue = 0;

	///	Egclouds control parameters
	public Vector2 EGCPSpeedRange;
	public float EGCPAlphaClear;
	public float EGCPAlphaCloudy = 0.5f;
	public float EGCPAlphaOvc = 0.9f;

	///	Brightness params
	public float EGCPBrightDay = 0.6f;
	public float EGCPBrightSunRise = 0.62f;
	public float EGCPBrightSunSet = 0.7f;
	public float EGCPBrightNight = 0.85f;
	public float EGCVolDensityTarget;

	///	Maximum darkness set between 
	///	0 and 1 during the evening phase
	public float MaxDarkness = 0.4f;
	///	Darkness darknesss presets:
	///	0.1 , 0.2 , 0.4
	public float DarknessSpeed = 0.4f;

	///	ACF Presets
	public enum OvercastSpeeds {Slow , Normal , Fast}
	/// <summary>
	/// AcfInstanceSetUp turns this into AlphaSpeed and DarknessSpeed: Slow 3500/15, Normal 2500/10,
	/// Fast 900/5.
	/// </summary>
	public OvercastSpeeds OvercastSpeed = OvercastSpeeds.Normal;
	///	Save preferences 
	public static int AtmosSelectedPanel;
	public static string PresetName;

	/// <summary>
	/// Only ever incremented, so the suffixes it adds to child names keep counting up across calls
	/// to InstantiateAcf.
	/// </summary>
	private int numberOfActiveClouds = 0;
	///	Flags		    
	private float CloudAlphaRefVelocity ;
	/// <summary>
	/// Raised by StartWeatherChangeSequence and by the temperature corrections; the next
	/// AtmosStatusManager call applies lights and precipitation once and lowers it.
	/// </summary>
	private bool weatherIsChanged;

	/// <summary>
	/// Until atmosGatorWarmUpTimer reaches this many seconds, isReady stays false and time-of-day
	/// events cannot start a weather change.
	/// </summary>
	public float atmosGatorWarmUpTime = 1.0f;
	private float atmosGatorWarmUpTimer;
	private bool isReady;

	/// Properties summary:							///
	/// 1) WeatherNow sets the weath status for each 
	/// cycle that is being changed						///
	/// 2) WeatherForecast is the guess for the cycle
	/// after the playing one							///
	/// 3a) DirLight values are set within a level and 	///
	/// they are here for accessing purposes.
	/// 3b) Particle systems in enviro elements are 	///
	/// managed by EnvironmentGator					///
	/// 4) Clouds system is nowhere controlled 			///
	/// by EnvironmentGator								///
	/////////////////////////////////////////////////////
	void OnEnable()
	{
		// Paired with the removal in OnDisable, so a disabled component stops reacting to
		// time-of-day events.
		EGEventsManager.OnToDChanged += TimeOfDayIsChanged;
	}

	void Awake ()
	{
		// Runs first, reading the satellites straight from the EnvironmentGator component before
		// the cached reference below is set.
		GetSatsScripts();

		// Full mode leaves SimEGClouds false, so Start neither instantiates nor configures the ACF
		// clouds.
		if(AcfSysMode == ACFSysModes.Full) 
		{
            SimDirLightAndFlare = true;
            SimPrecipitations = true;
            SimEGClouds = false;
		}

		if(AcfSysMode == ACFSysModes.Offline) 
		{
            SimDirLightAndFlare = false;
            SimPrecipitations = false;
            SimEGClouds = false;
		}

		// Start and Update depend on both references; the ElementsGator lookup requires an active
		// object tagged ElementsG that carries that component.
		accessEnvGatorScript = transform.GetComponent<EnvironmentGator>();
        accessElementsGator = GameObject.FindGameObjectWithTag("ElementsG").GetComponent<ElementsGator>();
	}

	void Start ()
	{
		// The ACF instance has to exist before AcfInstanceSetUp reads its children below.
		if(SimEGClouds) 
		{
			InstantiateAcf ();
		}
		
		if (accessElementsGator == null)
        { 
		 accessElementsGator = GameObject.FindGameObjectWithTag("ElementsG").GetComponent<ElementsGator>(); 
		}
		
		if(SimEGClouds) 
		{
			 AcfInstanceSetUp();
		}

       // A StaticCubeMap skybox has no _Tex/_Tex1 blend to drive, so textures are only assigned
       // for the other modes.
       if(accessEnvGatorScript.SkyBoxMode != EnvironmentGator.SkyBoxModes.StaticCubeMap)
		{
		 SetSkyBoxTextures();
		}
     
        // weatherIsChanged is still false here, so the first light dimming has to be applied
        // directly rather than through AtmosStatusManager.
        SetDirectionalLights();

		// First pass with the configured flags; it sets OvercastValue, the normal map strength and
		// the current precipitation before the first frame.
		AtmosStatusManager(SimDirLightAndFlare, SimPrecipitations, SimEGClouds);

        if (ActivateTemperature)
        {
        // The seeded temperature can turn snow into rain or rain into snow and raise
        // weatherIsChanged, which the first Update then applies.
        SetUpTempAndAccordToPrecipit();
            SetForecastTemps();
        }
	}

	void Update () {

		// Wait for 1 second after start to activate atmos system
		if(atmosGatorWarmUpTimer < atmosGatorWarmUpTime)
			atmosGatorWarmUpTimer += Time.deltaTime;
		else isReady = true;

		// Runs every frame whatever isReady is; the warm-up only delays dynamic weather changes.
		AtmosStatusManager(SimDirLightAndFlare, SimPrecipitations, SimEGClouds);

        if (ActivateTemperature)
		{
         // Drifting and clamping come before the precipitation check, so that check always sees
         // the clamped value.
         CalculateTemp();
		AccordPrecipitationToTemp();
		}
	}

	void GetSatsScripts()
	{

		// Every entry of the Satellites array is dereferenced, so none may be null; entries
		// without a Satellite component or without a light are skipped.
		for(int i = 0; i < transform.GetComponent<EnvironmentGator>().Satellites.Length; i++)
		{
			Satellite sat = transform.GetComponent<EnvironmentGator>().Satellites[i].GetComponent<Satellite>();

			if(sat != null)
			{
				if(sat.HasLight)
				{
					if(!sat.IsMoon) Sat1Script = sat;
						else Sat2Script = sat;
				}
			}
		}	
	}

	// VISUALIZE/UPDATE CURRENT WEATHER BY SET DIR LIGHT INTENSITIES
	void SetDirectionalLights ()
	{
		// The cases cover the seven statuses without overlap, so exactly one value is written for
		// any WeatherNow.
		if(WeatherNow == WeatherStatuses.clear)
		 { 
		   accessEnvGatorScript.DirLightsCurrentDim = DLClear;
		 }
		if(WeatherNow == WeatherStatuses.partlyCloudy)
		 {
		   accessEnvGatorScript.DirLightsCurrentDim = DLPartlyCloudy;
	     }
		if(WeatherNow == WeatherStatuses.overcast)
		 {
		   accessEnvGatorScript.DirLightsCurrentDim = DLOvercast;
		 }
		if(WeatherNow == WeatherStatuses.lightRain)
		 {
		   accessEnvGatorScript.DirLightsCurrentDim = DLLightRain;
		 }
		if(WeatherNow == WeatherStatuses.heavyRain)
		 {
		   accessEnvGatorScript.DirLightsCurrentDim = DLHeavyRain;
		 }
		if(WeatherNow == WeatherStatuses.lightSnow)
		 {
		    accessEnvGatorScript.DirLightsCurrentDim = DLLightSnow;
		 }
		if(WeatherNow == WeatherStatuses.heavySnow)
		 {
		    accessEnvGatorScript.DirLightsCurrentDim= DLHeavySnow;
		 }
	}

	void SetSkyBoxTextures ()
	{
		// Only continue if there are skybox textures in the script
		if (EGSkyTextures != null && EGSkyTextures.Length > 2) {
			// Clear and partly cloudy share texture 1; overcast and all precipitation use texture
			// 2.
			if(CheckForClearWeather())
			 {
			   RenderSettings.skybox.SetTexture("_Tex", EGSkyTextures[0]);
   			   RenderSettings.skybox.SetTexture("_Tex1", EGSkyTextures[1]);
			 }
			else
			 {
			   RenderSettings.skybox.SetTexture("_Tex", EGSkyTextures[0]);
               RenderSettings.skybox.SetTexture("_Tex1", EGSkyTextures[2]);
			 }
		}
	}

	public void SwitchSkyBoxTex (int switchToTexture)
	{
		// The index is not range checked, so it has to be inside EGSkyTextures.
		RenderSettings.skybox.SetTexture("_Tex", EGSkyTextures[switchToTexture]);
	}

	public void SwitchSkyBoxTex1 (int switchToTexture)
	{
		RenderSettings.skybox.SetTexture("_Tex1", EGSkyTextures[switchToTexture]);
	}

	/// <summary>
	/// Waits secs seconds, then sets _Tex1 to texture 1 or 2 for ChooseMethod 1 or 2; any other
	/// value does nothing after the wait.
	/// </summary>
	IEnumerator  SwitchSkyBoxTexture_1_Yield(float secs, int ChooseMethod)
	{
		yield return new WaitForSeconds(secs);

		switch(ChooseMethod)
		{
		  case 1:	     SwitchSkyBoxTex1(1);
	  			         break;

		  case 2: SwitchSkyBoxTex1(2);
		 	             break;
		}
	}

	/// <summary>
	/// Seeds the temperature at random inside the season range: in Winter (-5..13) a roll of 1.7
	/// truncates to 1, so a rain status would be converted to snow or overcast.
	/// </summary>
	void SetUpTempAndAccordToPrecipit ()
	{
		switch (CurrentSeason) {
		
		case Seasons.Autumn:
			temperature = Random.Range (TempRangeAutumn.x, TempRangeAutumn.y);
			break;
		case Seasons.Winter:
			temperature = Random.Range (TempRangeWinter.x,TempRangeWinter.y);
			break;
		case Seasons.Spring:						
			temperature = Random.Range (TempRangeSpring.x, TempRangeSpring.y);
			break;
		case Seasons.Summer:
			temperature = Random.Range (TempRangeSummer.x, TempRangeSummer.y);
			break;
		}
		
	
		// The cast truncates toward zero, so everything from -0.99 to 2.99 lands in the cold
		// branch.
		if ((int)temperature > 2) {
			if (WeatherNow == WeatherStatuses.lightSnow || WeatherNow == WeatherStatuses.heavySnow) {
				
				int i = Random.Range (0, 3);
				switch (i) {
				case 0:
					WeatherNow = WeatherStatuses.lightRain;
					break;
				case 1:
					WeatherNow =  WeatherStatuses.overcast;
					break;
				case 2:
					WeatherNow = WeatherStatuses.heavyRain;
					break;
				}
				// Only a change of WeatherNow sets the flag; forecast rewrites are picked up later
				// when the forecast becomes current.
				weatherIsChanged = true;
			}
			if (WeatherForecast == WeatherStatuses.lightSnow || WeatherForecast == WeatherStatuses.heavySnow) {
				
				int i = Random.Range (0, 3);
				switch (i) {
				case 0:
					WeatherForecast = WeatherStatuses.lightRain;
					break;
				case 1:
					WeatherForecast = WeatherStatuses.overcast;
					break;
				case 2:
					WeatherForecast = WeatherStatuses.heavyRain;
					break;
				}
			}
			
			
		} else if ((int)temperature <= 2) {
			
			// Each of the three replacements has an equal chance, since Random.Range with ints
			// excludes the upper bound 3.
			if (WeatherNow == WeatherStatuses.lightRain || WeatherNow == WeatherStatuses.heavyRain) {
				
				int i = Random.Range (0, 3);
				switch (i) {
				case 0:
					WeatherNow = WeatherStatuses.lightSnow;
					break;
				case 1:
					WeatherNow = WeatherStatuses.overcast;
					break;
				case 2:
					WeatherNow = WeatherStatuses.heavySnow;
					break;
				}
				weatherIsChanged = true;
			}
			if (WeatherForecast == WeatherStatuses.lightRain || WeatherForecast == WeatherStatuses.heavyRain) {
				int rando = Random.Range (0, 3);
				switch (rando) {
				case 0:
					WeatherForecast = WeatherStatuses.overcast;
					break;
				case 1:
					WeatherForecast = WeatherStatuses.lightSnow;
					break;
				case 2:
					WeatherForecast = WeatherStatuses.heavySnow;
					break;
				}
			}
		}
	}

	//called in update
	void CalculateTemp()
	{

		//  CHANGE TEMPERATURE AKORDING TO TOD-------------------

       if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.Night ) {
			// Rates are per second: a minute of Night removes 3 degrees and a minute of Morning
			// adds 3; SunSet and any other time of day leave the value unchanged.
			temperature -=  0.05f * Time.deltaTime;
		}
  
		 if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.Morning ) {
			 temperature +=  0.05f * Time.deltaTime;
		 }

		 if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.AfterNoon ) {
			 temperature -=  0.02f * Time.deltaTime;
		}

        if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.Evening ) {
			 temperature -=  0.03f * Time.deltaTime;
		}
	
		
		// The window depends on season and forecast: Summer with aug is 24..41 using the defaults,
		// Winter with dim is -11..8.
		switch (CurrentSeason) {
		case Seasons.Autumn:
			if (tempForecast == TemperaturesForecast.stable) {
				temperature = Mathf.Clamp (temperature, TempRangeAutumn.x, TempRangeAutumn.y);
			} else if (tempForecast == TemperaturesForecast.aug) {
				temperature = Mathf.Clamp (temperature, TempRangeAutumn.x + 5, TempRangeAutumn.y + 6);
			} else if (tempForecast == TemperaturesForecast.dim) {
				temperature = Mathf.Clamp (temperature, TempRangeAutumn.x - 4, TempRangeAutumn.y - 4);
			}
			break;
		case Seasons.Winter:
			if (tempForecast == TemperaturesForecast.stable) {
				temperature = Mathf.Clamp (temperature, TempRangeWinter.x, TempRangeWinter.y);
			} else if (tempForecast == TemperaturesForecast.aug) {
				temperature = Mathf.Clamp (temperature, TempRangeWinter.x + 3, TempRangeWinter.y + 3);
			} else if (tempForecast == TemperaturesForecast.dim) {
				temperature = Mathf.Clamp (temperature, TempRangeWinter.x - 6, TempRangeWinter.y - 5);
			}
			break;
		case Seasons.Spring:
			if (tempForecast == TemperaturesForecast.stable) {
				temperature = Mathf.Clamp (temperature, TempRangeSpring.x, TempRangeSpring.y);
			} else if (tempForecast == TemperaturesForecast.aug) {
				temperature = Mathf.Clamp (temperature, TempRangeSpring.x + 6, TempRangeSpring.y + 7);
			} else if (tempForecast == TemperaturesForecast.dim) {
				temperature = Mathf.Clamp (temperature, TempRangeSpring.x - 5, TempRangeSpring.y - 4);
			}
			break;
		case Seasons.Summer:
			if (tempForecast == TemperaturesForecast.stable) {
				temperature = Mathf.Clamp (temperature, TempRangeSummer.x, TempRangeSummer.y);
			} else if (tempForecast == TemperaturesForecast.aug) {
				temperature = Mathf.Clamp (temperature, TempRangeSummer.x + 8, TempRangeSummer.y + 10);
			} else if (tempForecast == TemperaturesForecast.dim) {
				temperature = Mathf.Clamp (temperature, TempRangeSummer.x - 5, TempRangeSummer.y - 7);
			}
			break;
		}
	}



	//called in update
	void AccordPrecipitationToTemp ()
	{

		//WEATHER STATUSES------------CHECK TEMPERATURE AND CHANGE ACCORDINGLY-------------------------------------------------

		if ((int)temperature > 2) {
			// Runs every frame, but once a status has been converted the condition no longer
			// matches, so a new random pick happens only when the temperature crosses 2 or the
			// status is set back.
			if (WeatherNow == WeatherStatuses.lightSnow || WeatherNow == WeatherStatuses.heavySnow) {
				int i = Random.Range (0, 3);
				switch (i) {
				case 0:
					WeatherNow = WeatherStatuses.lightRain;
					break;
				case 1:
					WeatherNow = WeatherStatuses.overcast;
					break;
				case 2:
					WeatherNow = WeatherStatuses.heavyRain;
					break;
				}

				weatherIsChanged = true;
			}
			if (WeatherForecast == WeatherStatuses.lightSnow || WeatherForecast == WeatherStatuses.heavySnow) {
				int i = Random.Range (0, 3);
				switch (i) {
				case 0:
					WeatherForecast = WeatherStatuses.lightRain;
					break;
				case 1:
					WeatherForecast = WeatherStatuses.overcast;
					break;
				case 2:
					WeatherForecast = WeatherStatuses.heavyRain;
					break;
				}
			}

		} else if ((int)temperature <= 2) {
			// A drop to 2 or below switches rain to light snow, overcast or heavy snow with equal
			// chance and raises weatherIsChanged.
			if (WeatherNow == WeatherStatuses.lightRain || WeatherNow == WeatherStatuses.heavyRain) {
				int i = Random.Range (0, 3);
				switch (i) {
				case 0:
					WeatherNow = WeatherStatuses.lightSnow;
					break;
				case 1:
					WeatherNow = WeatherStatuses.overcast;
					break;
				case 2:
					WeatherNow = WeatherStatuses.heavySnow;
					break;
				}
				weatherIsChanged = true;
			}
			// Only the forecast is rewritten here; it takes effect when StartWeatherChangeSequence
			// copies it into WeatherNow.
			if (WeatherForecast == WeatherStatuses.lightRain || WeatherForecast == WeatherStatuses.heavyRain) {
				int rando = Random.Range (0, 3);
				switch (rando) {
				case 0:
					WeatherForecast = WeatherStatuses.overcast;
					break;
				case 1:
					WeatherForecast = WeatherStatuses.lightSnow;
					break;
				case 2:
					WeatherForecast = WeatherStatuses.heavySnow;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Each of aug, dim and stable has a 1 in 3 chance; StartWeatherChangeSequence rerolls it on
	/// every weather change attempt.
	/// </summary>
	void SetForecastTemps ()
	{

		//SET TEMPERATURE FORECAST ----------------------------------------------------

		int rand = Random.Range (0, 3);

		if (rand == 0)
			tempForecast = TemperaturesForecast.aug;
		else if (rand == 1)
			tempForecast = TemperaturesForecast.dim;
		else if (rand == 2)
			tempForecast = TemperaturesForecast.stable;
	}

	void InstantiateAcf()
	{
		// Writes to the prefab's component before instantiation, so the new instance starts with
		// the scaled value.
		ACF.gameObject.GetComponent<ACF>().SkyScaleReference = (accessEnvGatorScript.WorldRadius / 1000);

		if(acfInstance == null)
		{
			// The null check means repeated calls reuse the first instance, placed
			// AcfBaseCloudsAlt above this object.
			acfInstance = (GameObject)Instantiate(ACF , new Vector3 (transform.position.x, transform.position.y + AcfBaseCloudsAlt ,transform.position.z)
			              , Quaternion.Euler(transform.rotation.x , transform.rotation.y + ACF_WorldSpaceRotation , transform.rotation.z));
		}
	
	    //set cloud gradient color appearance
		acfInstance.transform.GetComponent<ACF>().CloudsColorGradient = ACFGradient ;

	    //set cloud direction by visibility values
		if(AcfDirection == EGClouds.Directions.N) 
		{
			// E maps to 0 and each 45 degree step around the compass subtracts 45, from SE at -45
			// to NE at -315.
			acfInstance.transform.GetComponent<ACF>().StartYRotation = -270 ;
		}
		if(AcfDirection == EGClouds.Directions.NE) 
		{
			acfInstance.transform.GetComponent<ACF>().StartYRotation = -315;
		}
		if(AcfDirection == EGClouds.Directions.E) 
		{
			acfInstance.transform.GetComponent<ACF>().StartYRotation = 0;
		}
		if(AcfDirection == EGClouds.Directions.SE) 
		{
			acfInstance.transform.GetComponent<ACF>().StartYRotation = -45;
		}
		if(AcfDirection == EGClouds.Directions.S) 
		{
			acfInstance.transform.GetComponent<ACF>().StartYRotation = -90;
		}
		if(AcfDirection == EGClouds.Directions.SW) 
		{
			acfInstance.transform.GetComponent<ACF>().StartYRotation = -135;
		}
		if(AcfDirection == EGClouds.Directions.W) 
		{
			acfInstance.transform.GetComponent<ACF>().StartYRotation = -180;
		}
		if(AcfDirection == EGClouds.Directions.NW) 
		{
			acfInstance.transform.GetComponent<ACF>().StartYRotation = -225;
		}

		//flag nr. of active clouds and add it's number to the name for easy access
		for(int a = 0 ; a < acfInstance.transform.childCount ; a++) 
		{
			// Only children active in the hierarchy are counted and get a " # n" suffix on their
			// name.
			if(acfInstance.transform.GetChild(a).gameObject.activeInHierarchy)
			{
				numberOfActiveClouds += 1;
				acfInstance.transform.GetChild(a).gameObject.name += " # " + numberOfActiveClouds;
			}
		}
	}

	/// <summary>
	/// The three flags select which subsystems are driven; Start and Update pass
	/// SimDirLightAndFlare, SimPrecipitations and SimEGClouds in that order.
	/// </summary>
	void AtmosStatusManager(bool dirLightAndFlare, bool elementsGator, bool egclouds)
	{

		//EVERYTHING GOES THROUGH HERE!
		//General status

		//First evaluate weather intputs
		///////////////////
		//ONCE WEATHER STATUS CHANGES COME TRUE NEXT FRAME OR EVENT NEXT CYCLE 		//!!!!
	    //DONT CHANGE 'weatherIsChanged' VALUES IN THE EDITOR!						//!!!!  !!!!!!!!!!!!!!!!!!!  !!!!! !!!!! !!!!! !!!
	    //				
		if(weatherIsChanged)
		{
			// Lights and elements are set before the event fires, so listeners of the
			// weather-changed event see the new state.
			if(dirLightAndFlare)  SetDirectionalLights();

			if(elementsGator) SetElements();

			//experimental 
			if(accessEnvGatorScript.EventsManagerOn) EGEventsManager.Instance.TrigOnWexChanged();

			// Cleared after use, so the one-time updates run once per change however many frames
			// follow.
			weatherIsChanged = false;
		}

		//enviroelements
		if(elementsGator)
		{
		  // Normal map strength is 0.4 outside Evening and Night and 0.2 during them.
		  if(accessEnvGatorScript._tod != EnvironmentGator.TimeOfDay.Evening && accessEnvGatorScript._tod != EnvironmentGator.TimeOfDay.Night)
          accessElementsGator.AdjustNormalMap(0.4f);
          else accessElementsGator.AdjustNormalMap(0.2f);
		}

		//setClould params
		switch(WeatherNow)
		 {
		 // Precipitation codes passed to ElementsGator: 0 for clear and partly cloudy, 1 light
		 // rain, 2 heavy rain, 3 light snow, 4 heavy snow, 5 overcast; sent every frame.
		 case WeatherStatuses.clear:
			 {
				 if(egclouds) SetOvercastValue(0 , notOvcCloudsAlpha);
				 if(elementsGator) accessElementsGator.SetCurrentPrecipitation(0 , CheckForClearForecast());
				 break;
			 }
		 case WeatherStatuses.partlyCloudy:
			 {
				 if(egclouds)  SetOvercastValue(1 , notOvcCloudsAlpha);
				 if(elementsGator) accessElementsGator.SetCurrentPrecipitation(0 , CheckForClearForecast());
				 break;
			 }
		 case WeatherStatuses.overcast:
			 {
				 if(egclouds) SetOvercastValue(2 , notOvcCloudsAlpha);							// ***** OVERCAST  MATRIX ******
				 if(elementsGator) accessElementsGator.SetCurrentPrecipitation(5 , CheckForClearForecast());
				 break;
			 }
		 case WeatherStatuses.lightRain:
			 {
				 if(egclouds)  SetOvercastValue(2 , notOvcCloudsAlpha);
				 if(elementsGator)  accessElementsGator.SetCurrentPrecipitation(1 , CheckForClearForecast());
				 break;
			 }
		 case WeatherStatuses.heavyRain:
			 {
				 if(egclouds) SetOvercastValue(2 , notOvcCloudsAlpha);
				 if(elementsGator)  accessElementsGator.SetCurrentPrecipitation(2 , CheckForClearForecast());
				 break;
			 }
		 case WeatherStatuses.lightSnow:
			 {
				 if(egclouds) SetOvercastValue(2 , notOvcCloudsAlpha);
				 if(elementsGator) accessElementsGator.SetCurrentPrecipitation(3 , CheckForClearForecast());
				 break;
			 }
		 case WeatherStatuses.heavySnow:
			 {
				 if(egclouds) SetOvercastValue(2 , notOvcCloudsAlpha);
				 if(elementsGator) accessElementsGator.SetCurrentPrecipitation(4 , CheckForClearForecast());
				 break;
			 }
		 }

		//T.O.D = Start
        if(egclouds)
		{
		// Every listed time of day gives the same 0.6, so the value is constant while EGClouds
		// run.
		if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.Morning) {
			notOvcCloudsAlpha = 0.6f;
		}
		
		if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.AfterNoon) {
			notOvcCloudsAlpha = 0.6f;
		}

        if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.SunSet) {
			notOvcCloudsAlpha = 0.6f;
		}

		if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.Evening) {
		   notOvcCloudsAlpha = 0.6f;
		} 

		if(accessEnvGatorScript._tod == EnvironmentGator.TimeOfDay.Night) {
			notOvcCloudsAlpha = 0.6f;
		} 
		}
		//T.O.D = End
	}

	bool CheckForClearForecast()
	{
		// Only overcast and rain forecasts count as not clear; snow forecasts return true here.
		if(WeatherForecast == WeatherStatuses.overcast || WeatherForecast == WeatherStatuses.lightRain || WeatherForecast == WeatherStatuses.heavyRain)
		return false;
		else 
		return true;
	}

	#region  ACF System

	//Start method
	void AcfInstanceSetUp()
	{
		//get script for each of the transforms that becomes active
		_cloudsScript = new EGClouds[acfInstance.transform.childCount];
		// Array length equals the child count, and the later helpers index it with the same child
		// loop, so children must not be added or removed in between.
		for(int f = 0 ; f < acfInstance.transform.childCount ; f++) 
		{
			
			//get cloud script and check if is valid, if not add evolve 2.0 component and get it by code
			EGClouds sc =  acfInstance.transform.GetChild(f).GetComponent<EGClouds>();
			// A child without an EGClouds component gets one added, so every array slot is filled.
			if(sc == null) 
			{
				Debug.LogWarning("CloudScript component not found!" + "Adding it.");
				acfInstance.transform.GetChild(f).gameObject.AddComponent<EGClouds>();
				sc = acfInstance.transform.GetChild(f).GetComponent<EGClouds>();
			}
			_cloudsScript[f] = sc;

			// Per-cloud flags win: restricted clouds keep their own direction and forced-darkness
			// clouds keep their own MaxDarkness.
			if(accessEnvGatorScript.FreezeCloudsGradient)  _cloudsScript[f].FreezeCloudGradients = true;

		
			if(!_cloudsScript[f].hasMovementRestrictions) _cloudsScript[f]._activeDirection = AcfDirection;

			if(!_cloudsScript[f].ForceThisCloudDarkness)  _cloudsScript[f].MaxDarkness = MaxDarkness;

			// All clouds gets the overcastSpeed speed that has been set
			if(OvercastSpeed == OvercastSpeeds.Slow) 
			{
				_cloudsScript[f].AlphaSpeed = 3500;
				_cloudsScript[f].DarknessSpeed = 15 ;
			}
			if(OvercastSpeed == OvercastSpeeds.Normal) 
			{
				_cloudsScript[f].AlphaSpeed = 2500;
				_cloudsScript[f].DarknessSpeed = 10;
			}
			if(OvercastSpeed == OvercastSpeeds.Fast) 
			{
				_cloudsScript[f].AlphaSpeed = 900;
				_cloudsScript[f].DarknessSpeed = 5;
			}

			//set movement parameters for Overcast-clouds in Sprites
			if(_cloudsScript[f].CloudType == EGClouds.CloudTypes.FlatCloudGradient3x3) 
			{
				// Overcast and OCStart sample the gradient lowest at 0.1..0.4, L1 at 0.4..0.6, L2
				// at 0.6..0.8 and L3 at 0.8..0.9, so each higher layer picks a later band.
				if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCast || _cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OCStart) 
				{
					_cloudsScript[f].SetInitialColor( ACFGradient.Evaluate(Random.Range(0.1f, 0.4f)));
					_cloudsScript[f].SetAlphaTo(OvcAlphaOvc , false);
					_cloudsScript[f].RandomizeSpeed(OvcMinSpeed, OvcMaxSpeed);
					// The base overcast layer straddles the base altitude, while every other layer
					// sits entirely above it.
					_cloudsScript[f].RandomizeAltitude(AcfBaseCloudsAlt - OvcMinAlt, AcfBaseCloudsAlt + OvcMaxAlt);//apply to all layers
				} 
				else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCastL1) 
				{
					_cloudsScript[f].SetInitialColor( ACFGradient.Evaluate(Random.Range(0.4f, 0.6f)));
					_cloudsScript[f].SetAlphaTo(OvcL1AlphaOvc , false);
					_cloudsScript[f].RandomizeSpeed(OvcL1MinSpeed, OvcL1MaxSpeed);
					_cloudsScript[f].RandomizeAltitude(AcfBaseCloudsAlt + OvcL1MinAlt, AcfBaseCloudsAlt + OvcL1MaxAlt);//apply to all layers
				} 
				else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCastL2) 
				{
					_cloudsScript[f].SetInitialColor( ACFGradient.Evaluate(Random.Range(0.6f, 0.8f)));
					_cloudsScript[f].RandomizeSpeed(OvcL2MinSpeed, OvcL2MaxSpeed);
					_cloudsScript[f].RandomizeAltitude(AcfBaseCloudsAlt + OvcL2MinAlt, AcfBaseCloudsAlt + OvcL2MaxAlt);//apply to all layers
				} 
				else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.SpecPoweredL3) 
				{
					_cloudsScript[f].SetInitialColor( ACFGradient.Evaluate(Random.Range(0.8f, 0.9f)));
					_cloudsScript[f].RandomizeSpeed(OvcL3MinSpeed, OvcL3MaxSpeed);
					_cloudsScript[f].RandomizeAltitude(AcfBaseCloudsAlt + OvcL3MinAlt, AcfBaseCloudsAlt + OvcL3MaxAlt);//apply to all layers
				}
				else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.None) 
				{
					_cloudsScript[f].RandomizeAltitude(AcfBaseCloudsAlt + FreeCloudsMinAlt, AcfBaseCloudsAlt + FreeCloudsMaxAlt);
					_cloudsScript[f].SetInitialColor(ACFGradient.Evaluate(Random.Range(0.8f, 0.9f)));
				    _cloudsScript[f].RandomizeSpeed(FreeCloudsMinSpeed , FreeCloudsMaxSpeed);
				}

				else {
					// Flat clouds with any other purpose only get a random speed of 19..60.
					_cloudsScript[f].RandomizeSpeed(19, 60);
				}
			} 

			//set movement parameters for EGClouds cloud sprites
			else if(_cloudsScript[f].CloudType == EGClouds.CloudTypes.PerlinDomeCloud) 
			{
				// Perlin dome clouds take their start alpha from WeatherNow: the clear values, the
				// cloudy values, or the overcast values for overcast and all precipitation.
				_cloudsScript[f].RandomizeSpeed(EGCPSpeedRange.x, EGCPSpeedRange.y);
			
				//set it's initial alph value as speciffied ne values used to set clouds color check start in CheckCloudColor() method in ACF script
				if(WeatherNow == WeatherStatuses.clear) 
				{
					if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCast)_cloudsScript[f].SetAlphaTo(OvcAlphaClear , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCastL1)_cloudsScript[f].SetAlphaTo(OvcL1AlphaClear , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCastL2)_cloudsScript[f].SetAlphaTo(OvcL2AlphaClear , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.SpecPoweredL3)_cloudsScript[f].SetAlphaTo(OvcL3AlphaClear , true);
				}
				else if(WeatherNow == WeatherStatuses.partlyCloudy) 
				{
					if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCast)_cloudsScript[f].SetAlphaTo(OvcAlphaCloudy  , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCastL1) _cloudsScript[f].SetAlphaTo(OvcL1AlphaCloudy , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCastL2) _cloudsScript[f].SetAlphaTo(OvcL2AlphaCloudy , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.SpecPoweredL3) _cloudsScript[f].SetAlphaTo( OvcL3AlphaCloudy , true);
				}
				else 
				{
					if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCast) _cloudsScript[f].SetAlphaTo (OvcAlphaOvc , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCastL1) _cloudsScript[f].SetAlphaTo ( OvcL1AlphaOvc , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCastL2) _cloudsScript[f].SetAlphaTo (OvcL2AlphaOvc , true);
					else if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.SpecPoweredL3)  _cloudsScript[f].SetAlphaTo(OvcL3AlphaOvc , true);
				}
			}

			//set movement parameters for EGClouds cloud sprites
			else if(_cloudsScript[f].CloudType == EGClouds.CloudTypes.Volumetric) 
			{
				// Volumetric clouds get a late gradient color and a speed of 19..60 but no alpha
				// or altitude here.
				_cloudsScript[f].SetInitialColor( ACFGradient.Evaluate(Random.Range(0.8f, 0.9f)));
				_cloudsScript[f].RandomizeSpeed(19, 60);
			}
		}
	}

	//set overcast value
	void SetOvercastValue (int ovcVal , float otherCloudsAlpha)
	{
		// Only the first argument is stored; it is the value AtmosStatusManager computes from
		// WeatherNow.
		OvercastValue = ovcVal;
	}

	// Method for timed cloud color setting
	Color AdjustCloudColor(Color col , float alpha)
	{
		// Eases alpha toward the target with SmoothDamp, using 200 * deltaTime as the smoothing
		// time (4 seconds at deltaTime 0.02) and a velocity field shared across calls; RGB is
		// kept.
		float currAlpha = 0.0f;
		float howFast = 200.0f;

		if(col.a != alpha) currAlpha = Mathf.SmoothDamp(col.a , alpha , ref CloudAlphaRefVelocity , howFast * Time.deltaTime);
		else currAlpha = alpha;
		return new Color(col.r , col.g , col.b , currAlpha);
	}

	#endregion

	void TimeOfDayIsChanged()
	{
		// Both conditions are needed: a Dyn engine and the warm-up having finished.
		if(WexType == WeatherEngineTypes.Dyn && isReady)
		{
		WeatherChangeDecision();//<-----dyn weather
		}
	}

	void OnDisable ()
	{
		EGEventsManager.OnToDChanged -= TimeOfDayIsChanged;
	}

	bool CheckForClearWeather()
	{
		if(WeatherNow == WeatherStatuses.clear || WeatherNow == WeatherStatuses.partlyCloudy)
			return true;
		else
		return false;
	}

   #region Public methods
	/// <summary>
	/// This chance re-evaluates probabilities on how often 
	/// the weather changes. Depends on chance and next cycle is forecasted.
	/// </summary>
	void WeatherChangeDecision()
	{
		// The int overload excludes the upper bound, so changeChance is 1..10.
		int changeChance = Random.Range(1, 11);
		// An enum's hash code is its underlying value, so Medium (5) gives a 5 in 10 chance of a
		// change and a forecast otherwise.
		if(changeChance <= wexChangeProbabilty.GetHashCode()) 
		{
			StartWeatherChangeSequence();
		}
	  else
		{
			Forecast(); 
		}
	}

	void Forecast()
	{
		// Index ranges per status: clear 0..1, partly cloudy 0..2, rain 2..4, snow 2..6, and
		// overcast 1..4 (1..6 in Winter) with any pick above 2 redone by temperature.
		int i = 0;

			if(WeatherNow == WeatherStatuses.clear)
			{
				i = Random.Range(0, 2);
			}
			else if(WeatherNow == WeatherStatuses.partlyCloudy)
			{
				i = Random.Range(0, 3);
			}
			else if(WeatherNow == WeatherStatuses.overcast)
			{

				if(CurrentSeason != Seasons.Winter) i = Random.Range(1, 5);
				else i = Random.Range(1, 7);

				if(i > 2) 
				{
				// Compares the raw float, so 2.5 picks rain (3..4) here, while the truncating
				// checks elsewhere treat 2.5 as cold.
				if(temperature > 2.0f) 
				i = Random.Range(3, 5);
				else i = Random.Range(5, 7);
				}
			}
			else if(WeatherNow == WeatherStatuses.lightRain)
			{
				i = Random.Range(2, 5);
			}
			else if(WeatherNow == WeatherStatuses.heavyRain)
			{
				i = Random.Range(2, 5);
			}
			else if(WeatherNow == WeatherStatuses.lightSnow)
			{
				i = Random.Range(2, 7);
			}
			else if(WeatherNow == WeatherStatuses.heavySnow)
			{
				i = Random.Range(2, 7);
			}
		
		switch (i)
		{
			case 0: WeatherForecast = WeatherStatuses.clear; 
			break;
		    case 1: WeatherForecast = WeatherStatuses.partlyCloudy;
			break;
			case 2: WeatherForecast = WeatherStatuses.overcast;
			break;
			case 3:	WeatherForecast = WeatherStatuses.lightRain;
			break;
			case 4:	WeatherForecast = WeatherStatuses.heavyRain;
			break;
			case 5:	WeatherForecast = WeatherStatuses.lightSnow;
			break;
			case 6:	WeatherForecast = WeatherStatuses.heavySnow;
			break;
			case 7: WeatherForecast = WeatherStatuses.clear;
			break;
		}
	}

	/// <summary>
	/// Exact float equality, so only 0..6 map to a status; any other value leaves the forecast
	/// unchanged.
	/// </summary>
	public void SelectForecast(float idx)
	{

		if(idx == 0f)      WeatherForecast = WeatherStatuses.clear;
		else if(idx == 1f) WeatherForecast = WeatherStatuses.partlyCloudy;
		else if(idx == 2f) WeatherForecast = WeatherStatuses.overcast;
		else if(idx == 3f) WeatherForecast = WeatherStatuses.lightRain;
		else if(idx == 4f) WeatherForecast = WeatherStatuses.heavyRain;
		else if(idx == 5f) WeatherForecast = WeatherStatuses.lightSnow;
		else if(idx == 6f) WeatherForecast = WeatherStatuses.heavySnow;
	}

	//for our two way communication
	public void StartWeatherChangeSequence()
	{
		// The temperature forecast is rerolled on every attempt, even when the weather ends up
		// unchanged.
		SetForecastTemps();//Set new temperature forecast to simulate weather change

		if(WeatherNow != WeatherForecast) 
		{
			// The forecast becomes current; the flag set below lets the next AtmosStatusManager
			// pass apply lights, precipitation and the event.
			WeatherNow = WeatherForecast;
            if (SimEGClouds)
            {
                // Needs the clouds array built by AcfInstanceSetUp, which is why it is gated on
                // SimEGClouds.
                ResetAcfCloudsPosition();
            }
			weatherIsChanged = true;
		}
		else
		{
			// When now and forecast already match, only a new forecast is drawn and
			// weatherIsChanged stays false.
			Forecast();//Try another forecast if no change need to be done
		}
	}

	//CHANGES PARTICLE SYSTEMS DEPENDING OF CURRENT WEATHER
	void SetElements ()
	{
		// Uses the same status-to-code mapping as AtmosStatusManager, so both calls send the same
		// precipitation value.
		switch (WeatherNow) {
		
		case WeatherStatuses.clear:
			accessElementsGator.SetCurrentPrecipitation(0, CheckForClearForecast());
			break;
		
		case WeatherStatuses.partlyCloudy:
			accessElementsGator.SetCurrentPrecipitation(0, CheckForClearForecast());
			break;
		
		case WeatherStatuses.overcast:
			accessElementsGator.SetCurrentPrecipitation(5, CheckForClearForecast());
			break;
		
		case WeatherStatuses.lightRain:
			accessElementsGator.SetCurrentPrecipitation(1, CheckForClearForecast());
			break;
		
		case WeatherStatuses.heavyRain:
			accessElementsGator.SetCurrentPrecipitation(2, CheckForClearForecast());
			break;
		
		case WeatherStatuses.lightSnow:
			accessElementsGator.SetCurrentPrecipitation(3, CheckForClearForecast());
			break;
		
		case WeatherStatuses.heavySnow:
			accessElementsGator.SetCurrentPrecipitation(4, CheckForClearForecast());
			break;
		}
	}

    #region Public methods for ACF management
    /// <summary>
		/// This is a public function to use inside editor alongside 
		/// other important functions to activate and deactivate the
		/// clouds in ACF system or simply to sync clouds transforms
		/// for good motion direction
		/// </summary>
        public void PrepareCloudsForHookUp(bool performHookUp)
		{
			// Needs acfInstance and a _cloudsScript array with at least as many entries as there
			// are children; false prepares each cloud and true performs the hook-up.
			for(int a = 0 ; a < acfInstance.transform.childCount ; a++) 
			{
				if(!performHookUp)
					{
					 _cloudsScript[a].PrepareForHookUp();
					}
					else
					{
				     _cloudsScript[a].PerformHookUp();
					}
			}
		}

    #endregion

	/// <summary>
	/// Check_T_o_D
	/// </summary>
	/// <returns>The day time in percentage.</returns>
	float CheckDayInPercentage()
	{
		// Reads the EnvironmentGator value directly, with no caching.
		return accessEnvGatorScript.DayInPercentage;
	}

	//method that finds values in percents
	float FindPercentage(float total , float percentageOutput)
	{
		float result = 0.0f;
		// total / 100 * percentageOutput: a total of 200 and 25 percent gives 50.
		result = total/100 * percentageOutput;
		return result;
	}
	#endregion

	/// <summary>
	/// Read-only view of the temperature field that CalculateTemp updates every frame.
	/// </summary>
	public float Temperature
	{
		get{return temperature;}
	}

	/// <summary>
	/// Read-only view of the temperature trend picked by SetForecastTemps.
	/// </summary>
	public TemperaturesForecast TempForeCast
	{
		get{return tempForecast;}
	}

    //Helper method 
    #region  ResetArray
    /// <summary>
    ///Rebuilds the cloud scripts array from the ACF instance children
    /// </summary>
    void ResetCloudScriptsArray()
	{
		// Rebuilds only the references from the current children; the speeds, colors and alphas
		// from AcfInstanceSetUp are not reapplied.
		_cloudsScript = null;
		_cloudsScript = new EGClouds[acfInstance.transform.childCount];
		for(int f = 0 ; f < acfInstance.transform.childCount ; f++) 
		{
			EGClouds sc =  acfInstance.transform.GetChild(f).GetComponent<EGClouds>();
			if(sc == null) 
			{
				Debug.LogWarning("CloudScript component not found!" + "Adding it.");
				acfInstance.transform.GetChild(f).gameObject.AddComponent<EGClouds>();
				sc = acfInstance.transform.GetChild(f).GetComponent<EGClouds>();
			}
			_cloudsScript[f] = sc;
		}
	}

    //Reset tranform position at the beginning of the cycle
    void ResetAcfCloudsPosition()
	{
	  // On a weather change each Overcast-purpose cloud that has movement gets a 1 in 3 chance of
	  // being flagged to reset its position.
	  for(int f = 0 ; f < acfInstance.transform.childCount ; f++) 
		{
			if(_cloudsScript[f].CloudPurpose == EGClouds.InGameCloudsFunctions.OverCast)
			{
				int y = Random.Range(0, 3);
				if(y == 0 && _cloudsScript[f].HasMovement)
				{
					_cloudsScript[f].IsResettingPosition = true;
				}
			}
		}
 
	 }
#endregion
}
