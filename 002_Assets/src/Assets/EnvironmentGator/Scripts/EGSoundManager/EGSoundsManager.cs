/*
 * Crossfades ambient background sound between two child AudioSources, A and B. One plays at
 * MasterAmbVol while the other is loaded with the next clip at volume zero. For the first frames,
 * Update runs a warm-up: after one second, once the time of day is not Idle, it picks a clip for A
 * from the current weather or time of day, fades A up, then preloads B from the weather forecast.
 * After that, Update calls Mix only while isTimeToMix is set, which the weather, time-of-day and
 * zone handlers raise after loading the idle source. Mix fades one source out and the other in,
 * then swaps their roles and preloads the freed source.
 */
using UnityEngine;

public class EGSoundsManager : MonoBehaviour 
{

	///////////// Private Variables
	private AtmosGator accessAtmosGatorScript;
	/// <summary>
	/// This reference and the AtmosGator one above both come from the same GameObject in Start.
	/// Clip choice reads weather from AtmosGator and time of day from this one.
	/// </summary>
	private EnvironmentGator accessEnvGatorScript;
	/// <summary>
	/// The two crossfade channels. ActiveSource and AtoB track which one is audible.
	/// </summary>
	private AudioSource audioSource_A;
	private AudioSource audioSource_B;
	public bool debugAudio;

	// zonesMixingvariables
	[HideInInspector] public bool UseZones = false;
	/// <summary>
	/// Zone id set by CheckEGAZ. With UseZones on, ids 1 to 4 select the Z1 to Z4 clips and any
	/// other id falls back to Z1.
	/// </summary>
	private short currentZone;
	/// <summary>
	/// During warm-up, Update keeps this equal to currentZone every frame.
	/// </summary>
	private short previousZone;
	private enum zoneMixStatuses { Ready, Awaiting, Start };
	/// <summary>
	/// In the Start state, CheckEGAZ only records zone ids. MixZoneTransition moves it to Ready or
	/// Awaiting, and only Ready starts a zone crossfade.
	/// </summary>
	private zoneMixStatuses zoneMixStatus = zoneMixStatuses.Start;
	/// <summary>
	/// Set when a weather or time-of-day crossfade is requested and cleared when Mix completes.
	/// While either is true, MixZoneTransition chooses Awaiting instead of Ready.
	/// </summary>
	private bool isChangingWexForSounds = false;
	private bool isChangingTodForSounds = false;

	///////////// Public Variables

	[HideInInspector]
	public float DayFadeIn = 0.2f;
	/// <summary>
	/// Fade values are volume change per second, multiplied by Time.deltaTime. With DayFadeIn 0.2 a
	/// source climbs from 0 to a MasterAmbVol of 1 in 5 seconds, while FadeOutDuringDay 2 drops it
	/// from 1 to 0 in half a second.
	/// </summary>
	[HideInInspector]
	public float FadeOutDuringDay = 2f;
	
	[HideInInspector]
	public float NightFadeIn = 0.1f;
	[HideInInspector]
	public float FadeOutDuringNight = 2.0f;

	// Weather Values
	[HideInInspector]
	public float RainFadeIn = 0.08f;
	/// <summary>
	/// A RainFadeIn of 0.08 means a rain clip takes 12.5 seconds to reach a volume of 1.
	/// </summary>
	[HideInInspector]
	public float FadeOutDuringRain = 2.0f;

	[HideInInspector]
	public float SnowFadeIn = 0.15f;
	[HideInInspector]
	public float FadeOutDuringSnow = 2.0f;

	// Other Values
	[HideInInspector]
	public float MasterAmbVol = 1.0f;


	// EGSoundsManager- variables


	public bool AtoB = true;
	/// <summary>
	/// Stays true until warm-up finishes. The weather and time-of-day handlers request a mix only
	/// once it is false, and ResetAudioManager can set it back.
	/// </summary>
	private bool isFirstRun = true; 	
	/// <summary>
	/// Keeps the clip-selection step of warm-up running every frame between 1.0 and 1.5 seconds.
	/// </summary>
	private bool initIsNeeded = true;
	private bool isReadyToSwitchClip = true;
	[HideInInspector]
	public AudioSource ActiveSource;
	[HideInInspector]
	public AudioClip LightRainClip;
	[HideInInspector]
	public AudioClip HeavyRainClip;
	
	[HideInInspector]
	public AudioClip DayClip_Z1;
	[HideInInspector]
	public AudioClip DayClip_Z2;
	[HideInInspector]
	public AudioClip DayClip_Z3;
	[HideInInspector]
	public AudioClip DayClip_Z4;

	[HideInInspector]
	public AudioClip NightClip_Z1;
	[HideInInspector]
	public AudioClip NightClip_Z2;
	[HideInInspector]
	public AudioClip NightClip_Z3;
	[HideInInspector]
	public AudioClip NightClip_Z4;

	[HideInInspector]
	public AudioClip WindySnowyClip;
	
	public AudioClip ActiveClip;
	
	public float ActiveClipTimer;
	/// <summary>
	/// Shared fade rates, copied from the day, night, rain or snow values by the most recent clip
	/// choice. Mix applies them to both sources, so the outgoing source fades at the rate picked
	/// for the incoming clip.
	/// </summary>
	[HideInInspector]
	public float FadeInSpeed = 0.1f;
	[HideInInspector]
	public float FadeOutSpeed = 0.1f;

	/// <summary>
	/// Request flag polled by Update after warm-up. Mix clears it once the crossfade completes.
	/// </summary>
	public bool isTimeToMix = false;
	private float preStartTimer;
	private bool weatherIsChangedAtStart = false;
	private bool performTimeHookUp = false;
	public static int EGSoundsMSelectedPanel;

	private void Awake()
	{
		// The child objects must carry exactly these names, each with an AudioSource.
		audioSource_A = transform.Find("EnvG_AudioSource_A").gameObject.GetComponent<AudioSource>();
		audioSource_B = transform.Find("EnvG_AudioSource_B").gameObject.GetComponent<AudioSource>();
	}
	
	
	// Use this for initialization
	private void Start () 
	{
		accessAtmosGatorScript = transform.GetComponent<AtmosGator>();
		accessEnvGatorScript = transform.GetComponent<EnvironmentGator>();
		
		if(audioSource_A == null)
		{
			Debug.LogWarning("audioSource_A==null");
		}
		
		if(audioSource_B == null)
		{
			Debug.LogWarning("audioSource_B==null");
		}
		
		// Both channels start silent, and the warm-up in Update fades A up from here.
		audioSource_A.volume = 0;
		audioSource_B.volume = 0;
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if(isFirstRun == true)
		{
			// Warm-up clock in seconds. ResetAudioManager sets it back to zero.
			preStartTimer += 1 * Time.deltaTime;
			previousZone = currentZone;
			
			if(debugAudio){Debug.Log("isFirstRun = " + isFirstRun);}

			// Warm-up waits more than one second and until the time of day leaves Idle before any
			// clip is chosen.
			if(preStartTimer > 1.0f && accessEnvGatorScript._tod != EnvironmentGator.TimeOfDay.Idle)
			{
				// From 1.0 to 1.5 seconds this runs every frame. ChooseFadeInClip picks a clip and
				// sets A to 0, then PlayNextClip starts A and adds one fade step, so A stays near
				// zero while this block repeats.
				if(initIsNeeded)
				{
					if(debugAudio){Debug.Log("EGSoundsManager Initialization...");}
					
					ActiveSource = this.audioSource_A;
					
					ChooseFadeInClip(this.audioSource_A);
					PlayNextClip(this.audioSource_A, true);
					
					ActiveClip = this.audioSource_A.clip;
					ActiveSource = this.audioSource_A;
				}
				
				// After 1.5 seconds, A rises one SetVolume step per frame. On the first frame it
				// is at or above MasterAmbVol, B is loaded from the forecast at volume 0 and
				// warm-up ends.
				if(preStartTimer > 1.5f)
				{
					if(debugAudio){Debug.Log("INIT Done!!");}
					initIsNeeded = false;
					if(this.audioSource_A.volume < MasterAmbVol)
					{
						SetVolume(this.audioSource_A, MasterAmbVol, true, false);
					}
					else
					{
						if(debugAudio){Debug.Log("OUT of PREWARM LOOP!!");}
						ChooseForeCastFadeInClip(this.audioSource_B);
						preStartTimer = 0.0f;
						isFirstRun = false;
						if(debugAudio){Debug.Log("isFirstRun = " + isFirstRun);}
					}
				}
			}
		}
		else // not first run
		{
			if(debugAudio){Debug.Log("EGSoundManager Standard Loop. isTimeToMix = " + isTimeToMix);}


			if(isTimeToMix)          
			{
				// AtoB true means A is audible and B holds the next clip.
				if(AtoB)
				{
					Mix(audioSource_A, audioSource_B);
				}
				else
				{
					Mix(audioSource_B, audioSource_A);
				}
			}
		
		}
	}
	
	/// <summary>
	/// Loads the clip for current conditions onto the source and silences it. Rain and snow pick
	/// their clips; otherwise Evening and Night pick a night clip and other times a day clip. Each
	/// branch also sets the shared fade rates. A precipitating status not matched below leaves clip
	/// and rates unchanged, but the volume is still zeroed.
	/// </summary>
	private void ChooseFadeInClip(AudioSource activeSource)
	{
		
		if(isReadyToSwitchClip)
		{
			if(CheckNoPrecipitations() == false)
			{
				if(accessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.lightRain)
				{
					FadeInSpeed = this.RainFadeIn;
					FadeOutSpeed = this.FadeOutDuringRain;
					activeSource.clip = LightRainClip;
				}
				else if(accessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.heavyRain)
				{
					FadeInSpeed = this.RainFadeIn;
					FadeOutSpeed = this.FadeOutDuringRain;
					activeSource.clip = HeavyRainClip;
				}
				else if(accessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.lightSnow || accessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.heavySnow)
				{
					FadeInSpeed = this.SnowFadeIn;
					FadeOutSpeed = this.FadeOutDuringSnow;
					activeSource.clip = WindySnowyClip;
				}
				
			}
			else
			{
				if(CheckTimeofDay() == EnvironmentGator.TimeOfDay.Night || CheckTimeofDay() == EnvironmentGator.TimeOfDay.Evening)
				{
					FadeInSpeed = this.NightFadeIn;
					FadeOutSpeed = this.FadeOutDuringNight;
					activeSource.clip = ChooseNightClip();
				}
				else
				{
					FadeInSpeed = this.DayFadeIn;
					FadeOutSpeed = this.FadeOutDuringDay;
					activeSource.clip = ChooseDayClip();
				}
			}
			
			SetVolume(activeSource, 0, false, false);
		}
	}

	/// <summary>
	/// Same selection as ChooseFadeInClip, but driven by WeatherForecast. Time of day is still read
	/// as it is now.
	/// </summary>
	private void ChooseForeCastFadeInClip(AudioSource sourceFadingIn)
	{	
		if (isReadyToSwitchClip) 
		{
			if(CheckNoForecastPrecipitations() == false)
			{
				if(accessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.lightRain)
				{
					FadeInSpeed = this.RainFadeIn;
					FadeOutSpeed = this.FadeOutDuringRain;
					sourceFadingIn.clip = LightRainClip;
				}
				else if(accessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.heavyRain)
				{
					FadeInSpeed = this.RainFadeIn;
					FadeOutSpeed = this.FadeOutDuringRain;
					sourceFadingIn.clip = HeavyRainClip;
				}
				else if(accessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.lightSnow || accessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.heavySnow)
				{
					FadeInSpeed = this.SnowFadeIn;
					FadeOutSpeed = this.FadeOutDuringSnow;
					sourceFadingIn.clip = WindySnowyClip;
				}
				
			}
			else
			{
				if(CheckTimeofDay() == EnvironmentGator.TimeOfDay.Night || CheckTimeofDay() == EnvironmentGator.TimeOfDay.Evening)
				{
					FadeInSpeed = this.NightFadeIn;
					FadeOutSpeed = this.FadeOutDuringNight;
					sourceFadingIn.clip = ChooseNightClip();
				}
				else
				{
					FadeInSpeed = this.DayFadeIn;
					FadeOutSpeed = this.FadeOutDuringDay;
					sourceFadingIn.clip = ChooseDayClip();
				}	
			}
			
			SetVolume(sourceFadingIn, 0, false, false);
		}	
	}

	//////////// Zones code test
	AudioClip ChooseDayClip()               
	{
		// With zones on, the current zone id picks the clip.
		if(UseZones)
		{
			switch (currentZone)
			{
			case 1:
				return DayClip_Z1;
			
			case 2:
				return DayClip_Z2;
			
			case 3:
				return DayClip_Z3;
				
			case 4:
				return DayClip_Z4;
				
			default:
				return DayClip_Z1;
			}
		}
		else
		{
			// Random.Range with int arguments excludes the upper bound, so rndPick is 1 or 2 and
			// the default case is not reached.
			int rndPick = Random.Range(1, 3);							// two day sounds for testing, select random one of the two.
			switch (rndPick)
			{
			case 1:
				return DayClip_Z1;
			
			case 2:
				return DayClip_Z2;
			
			default:
				return DayClip_Z1;
			}	
		}
	}

	/// <summary>
	/// Mirrors ChooseDayClip with the night clips, including the Z1 fallback and the random pick
	/// between Z1 and Z2 without zones.
	/// </summary>
	AudioClip ChooseNightClip()
	{
		if(UseZones)
		{
			switch (currentZone)
			{	
			case 1:
				return NightClip_Z1;
				
			case 2:
				return NightClip_Z2;
				
			case 3:
				return NightClip_Z3;
				
			case 4:
				return NightClip_Z4;
				
			default:
				return NightClip_Z1;
			}
		}
		else
		{
			int rndPick = Random.Range(1, 3);
			switch (rndPick)
			{
			case 1:
				return NightClip_Z1;
				
			case 2:
				return NightClip_Z2;
				
			default:
				return NightClip_Z1;
			}	
			
		}
	}
	//////////// END ZONES Test Code
	

	private void Mix(AudioSource fromSource, AudioSource toSource)
	{
		// Called once per frame while isTimeToMix is set. Each call lowers fromSource by
		// FadeOutSpeed*deltaTime and raises toSource by FadeInSpeed*deltaTime.
		if(debugAudio){Debug.Log("Is Mixing");}
		
		if(fromSource.volume > 0)    
		{
			fromSource.volume -= FadeOutSpeed * Time.deltaTime;
		}
		else
		{
			// Once the volume reaches zero, the source is stopped and snapped to exactly 0, which
			// the completion test below relies on.
			fromSource.Stop();
			SetVolume(fromSource, 0, false, false);
		}
		
		if(!toSource.isPlaying)
		{
			toSource.Play();
		}
		if(toSource.volume < MasterAmbVol)
		{
			toSource.volume += FadeInSpeed * Time.deltaTime;
		}
		else
		{
			// Snapping to exactly MasterAmbVol lets the equality test below succeed even when a
			// fade step overshoots.
			SetVolume(toSource, MasterAmbVol, false, false);
		}
		
		
		// On completion the roles swap and the freed source is preloaded from the forecast at
		// volume 0. The weather and time-of-day flags are also cleared, so a zone mix can become
		// Ready again.
		if(fromSource.volume == 0 && toSource.volume == MasterAmbVol)
		{
			AtoB = !AtoB;
			ActiveSource = toSource;
			ActiveClip = toSource.clip;
			isReadyToSwitchClip = true;
			ChooseForeCastFadeInClip(fromSource);
			
			if(isChangingWexForSounds)
			{
				isChangingWexForSounds = false;
			}
			
			if(isChangingTodForSounds)
			{
				isChangingTodForSounds = false;
			}
			
			isTimeToMix = false;

			if(debugAudio)
			{
				Debug.Log("Mixed Performed >>  - SourceFrom: " + fromSource.name + " - SourceTo: " + toSource.name);
			}	
		}

	}
	
	
	/// <summary>
	/// Starts the source if it is idle. Below MasterAmbVol it either adds one fade-in step or jumps
	/// straight to MasterAmbVol; at or above that level the volume is left alone.
	/// </summary>
	private void PlayNextClip(AudioSource sourceToPlay, bool hasFadeIn)
	{
		if(!sourceToPlay.isPlaying)
		{
			sourceToPlay.Play();
		}
		if(sourceToPlay.volume < MasterAmbVol)
		{
			if(hasFadeIn)
			{
			sourceToPlay.volume += FadeInSpeed * Time.deltaTime;
			}
			else
			{
				SetVolume(sourceToPlay, MasterAmbVol, false, false);
			}
		}
	}
	
	/// <summary>
	/// One fade-out step per call. Once the volume reaches zero, the source is stopped and held at
	/// 0.
	/// </summary>
	private void ActiveClipStop(AudioSource sourceToStop)
	{
		if(sourceToStop.volume > 0)
		{
			sourceToStop.volume -= FadeOutSpeed * Time.deltaTime;
		}
		else
		{
			sourceToStop.Stop();
			SetVolume(sourceToStop, 0, false, false);
		}
	}
	
	
	/// <summary>
	/// fadeIn takes precedence over fadeOut. Either flag moves the volume by one frame's step
	/// toward vol or 0, so the call must repeat each frame. With neither flag, the volume is set to
	/// vol at once.
	/// </summary>
	private void SetVolume(AudioSource source, float vol, bool fadeIn, bool fadeOut)
	{
		if(fadeIn)
		{
			if(source.volume < vol)
			{
				source.volume += FadeInSpeed * Time.deltaTime;
			}
			else
			{
				source.volume = vol;
			}
		}
		else if(fadeOut)
		{
			if(source.volume  > 0)
			{
				source.volume -= FadeOutSpeed * Time.deltaTime;
			}
			else
			{
				source.volume = 0;
			}
		}
		else
		{
			source.volume = vol;
		}
	}
	
	
	private EnvironmentGator.TimeOfDay CheckTimeofDay()
	{
		return accessEnvGatorScript._tod;
	}
	
	private bool CheckNoPrecipitations()
	{
		// clear, partlyCloudy and overcast count as dry. Any other status sends clip choice to the
		// rain or snow branches.
		if(accessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.clear || 
		   accessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.partlyCloudy || 
		   accessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.overcast)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	

	private bool CheckNoForecastPrecipitations()
	{
		if(accessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.clear || 
		   accessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.partlyCloudy || 
		   accessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.overcast)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	private void WeatherIsChanged()
	{
		// Loads the idle source for the new weather. If ActiveSource is still unset, nothing is
		// loaded, and during warm-up no mix is requested.
		if(ActiveSource == audioSource_A)
		{
			ChooseFadeInClip(this.audioSource_B);
		}
		else if(ActiveSource == audioSource_B)
		{
			ChooseFadeInClip(this.audioSource_A);
		}

		if(isFirstRun == false)
		{
			isTimeToMix = true;
			isChangingWexForSounds = true;
		}
	}
	
	private void TimeOfDayIs(int dayPercentValue)
	{
		// Only the values 23 and 84 trigger a switch; every other value is ignored.
		if(dayPercentValue == 23 || dayPercentValue == 84)
		{
			if(ActiveSource == audioSource_A)
			{
				ChooseFadeInClip(this.audioSource_B);
			}
			else if(ActiveSource == audioSource_B)
			{
				ChooseFadeInClip(this.audioSource_A);
			}

			if(isFirstRun == false)
			{
				isTimeToMix = true;
				isChangingTodForSounds = true;
			}
		}
	}

	
	public void CheckEGAZ(int id)
	{

		// During warm-up, Update already keeps previousZone equal to currentZone.
		if(isFirstRun == false)
		{
			previousZone = currentZone;
		}
		// currentZone is updated before the switch, so in the Ready state the clip choosers read
		// the new zone. In Start and Awaiting the id is only recorded.
		currentZone = (short)id;

		switch (zoneMixStatus)
		{
		case zoneMixStatuses.Start:
			break;

		case zoneMixStatuses.Ready:
			{
			if(this.ActiveSource == audioSource_A)
				{
				ChooseFadeInClip(this.audioSource_B);
				}
				else if(this.ActiveSource == audioSource_B)
				{
				ChooseFadeInClip(this.audioSource_A);
				}
			
				isTimeToMix = true;
			}
			break;

		case zoneMixStatuses.Awaiting:
			break;

		default:
			break;
		}
		
		if(debugAudio)
		{
			Debug.LogWarning("CheckingEGAZ " + "ID: " + id + "CurrentZone: " + currentZone + "PreviousZone: " + previousZone);
		}
		
	}
	////////////// End checkEGAZ
	

	public void MixZoneTransition()
	{
		// Arms zone crossfades only after warm-up. The status becomes Ready when no weather or
		// time-of-day mix is pending, otherwise Awaiting, in which CheckEGAZ changes zones without
		// mixing.
		if(!isFirstRun)
		{
			if(!isChangingWexForSounds && !isChangingTodForSounds)
			{
				if(debugAudio){Debug.LogWarning("ZoneMixStatus: " + zoneMixStatus);}
			
				this.zoneMixStatus = zoneMixStatuses.Ready;
			}
			else
			{
				if(debugAudio){Debug.LogWarning(zoneMixStatus);}
					
				this.zoneMixStatus = zoneMixStatuses.Awaiting;

			}
		}
	}



	//// MultiScene reset
	public void ResetAudioManager(bool fullReset)
	{
		// Only a full reset silences both sources and restarts the warm-up timer and
		// initialization. Passing false does nothing.
		if(fullReset)
		{
			audioSource_A.volume = 0;
			audioSource_B.volume = 0;
			preStartTimer = 0.0f;
			isFirstRun = true;
			initIsNeeded = true;
		}
	}

	//// Accessors
	public bool IsFirstRun
	{
		get
		{
			return isFirstRun;
		}
		set
		{
			isFirstRun = value;
		}
	}

	public bool PerformTimeHookUp
	{
		get
		{
			return performTimeHookUp;
		}
		set
		{
			performTimeHookUp = value;
		}
	}

}
