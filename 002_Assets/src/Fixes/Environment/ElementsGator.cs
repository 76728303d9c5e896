/*
 * Runs the precipitation effects of a weather rig: rain and snow particle systems, a precipitation
 * mist with a ground-mist child, a thunder child and an EGWindZone child, all found by name under
 * this transform in Awake. Start leaves every particle system stopped and hidden. Update first
 * settles which transform to follow, then in dyn mode copies its position each frame.
 * SetCurrentPrecipitation is the outside entry point: each call moves emission rates and mist
 * alpha one fixed fraction toward the targets for the given type and sets the wind zone's weather
 * setting, so repeated calls are needed to finish a fade.
 */
using UnityEngine;
using System.Collections;
  
public class ElementsGator : MonoBehaviour
{
	private Transform myTransform;
	public Transform TransformToFollow;

	public bool receiveBroadCast = false;

	//
	
	public enum EgPrecipitationPSystems
	{
		egDefault,
		external,
	}
	
	/// <summary>
	/// Chooses in Awake whether rain and snow come from the default child names or from the names
	/// in the two External strings; the mist children use fixed names in both modes.
	/// </summary>
	public EgPrecipitationPSystems	egPrecipitationParticlesSystems;
	public ParticleSystem ps_Rain;
	public ParticleSystem ps_Snow;
	
	private ParticleSystem ps_PrecipitationsMist;
	private ParticleSystem ps_GroundMist;
	
	//New
	public bool[] Ps_MistPrec_Activations;//0-3
	
	/// <summary>
	/// Read only in external mode, as paths for Transform.Find; default mode sets both to null in
	/// Awake.
	/// </summary>
	public string ExternalRainParticleSys = string.Empty;
	public string ExternalSnowParticleSys = string.Empty;
	
	/// <summary>
	/// When false, SetCurrentPrecipitation changes nothing and only logs a warning.
	/// </summary>
	public bool ElementsAreActive = true;

	public enum RuntimePositions
	{
		fix,
		dyn,
	}
	
	/// <summary>
	/// dyn makes Update copy the followed position every frame after setup; fix leaves this object
	/// wherever setup put it.
	/// </summary>
	public RuntimePositions RuntimePosition = RuntimePositions.dyn;
	
	/// <summary>
	/// True until Update has settled a follow target; while true no position following happens.
	/// </summary>
	private bool isFirstRunState = true;
	
	/// <summary>
	/// Target rain emission for light (Min) and heavy (Max) rain; the snow pair below works the
	/// same way.
	/// </summary>
	public float RainMinEmission = 100f;
	public float RainMaxEmission = 150f;

	public float LightRainSpeed = 30f;
	public float HeavyRainSpeed = 60f;

	//EGWindZone
	public bool WindZoneActive = true;
	/// <summary>
	/// Its wexSet is written by SetCurrentPrecipitation only while WindZoneActive is true.
	/// </summary>
	private EGWindZone egWindZone;

	public float SnowMinEmission = 100f;
	public float SnowMaxEmission = 150f;

	//Event thunder
	private GameObject thunder;
	/// <summary>
	/// Set when no target was given and the parent or a broadcast is relied on;
	/// ChooseTransformCheck clears it once attached.
	/// </summary>
	public bool setEditorHelperMsg = false;

	void OnEnable()
	{
		// Paired with the removal in OnDisable so a disabled object stops receiving follow-target
		// events.
		EGEventsManager.OnElementsGatorSet += ElementsGatorSetParent;
	}
	// Use this for initialization
	void Awake ()
	{
		// Transform.Find returns null for a missing child, so EGTLSystem, PS_MistP with its
		// GroundMist child, EGWindZone and the rain and snow children must all exist or the
		// chained calls throw.
		myTransform = transform;

		thunder = myTransform.Find ("EGTLSystem").gameObject;
		// Thunder starts hidden; SetCurrentPrecipitation shows it for rain, hurricane or a stormy
		// forecast.
		thunder.gameObject.SetActive (false);
		
		//Precipitation Particle Systems
		if(egPrecipitationParticlesSystems == EgPrecipitationPSystems.egDefault) //Default
		{
			//default for Precipitations
			ps_Rain = myTransform.Find("PS_Rain").transform.GetComponent<ParticleSystem>();
			ps_Snow = myTransform.Find("PS_Snow").transform.GetComponent<ParticleSystem>();
			
			ps_PrecipitationsMist = myTransform.Find("PS_MistP").transform.GetComponent<ParticleSystem>();
			ps_GroundMist = ps_PrecipitationsMist.transform.Find("GroundMist").transform.GetComponent<ParticleSystem>();
			
			//Set External Systems to null
			ExternalRainParticleSys = null;
			ExternalSnowParticleSys = null;
			
		}
		else //External  
		{
			if(egPrecipitationParticlesSystems == EgPrecipitationPSystems.external)
			{
				//external for Precipitations
				ps_Rain = myTransform.Find(ExternalRainParticleSys).transform.GetComponent<ParticleSystem>();
				ps_Snow = myTransform.Find(ExternalSnowParticleSys).transform.GetComponent<ParticleSystem>();
				
				ps_PrecipitationsMist = myTransform.Find("PS_MistP").transform.GetComponent<ParticleSystem>();
				ps_GroundMist = ps_PrecipitationsMist.transform.Find("GroundMist").transform.GetComponent<ParticleSystem>();
			}
		}
		
		//EgFlexibleWind Zone
		egWindZone = myTransform.Find("EGWindZone").gameObject.GetComponent<EGWindZone>();
		
		
		//Fix - no parent check
		if(TransformToFollow == null)
		{
			// Without an assigned target the main camera is followed, so Camera.main must exist at
			// this point.
			TransformToFollow = Camera.main.transform;	
		}			
	}
	
	void Start ()
	{
		// Zero emission makes the first rain or snow call ramp up from 0.
		ps_Rain.emissionRate = 0.0f;
		ps_Snow.emissionRate = 0.0f;
		
		//WindZone possibility
		if(!WindZoneActive)
		{
			// With WindZoneActive false, SetCurrentPrecipitation also never writes the wind zone's
			// wexSet.
			egWindZone.transform.gameObject.SetActive(false);
		}
		
		ps_Rain.Stop();
		ps_Snow.Stop();
		ps_PrecipitationsMist.Stop();
		
		ps_Rain.gameObject.SetActive(false);
		ps_Snow.gameObject.SetActive(false);
		ps_PrecipitationsMist.gameObject.SetActive(false);
		
	}
	
	void Update ()
	{
		if(isFirstRunState == true)
		{
			if(TransformToFollow != null)
			{
				// Setup waits while the target is inactive and retries every frame.
				if(TransformToFollow.gameObject.activeInHierarchy)
				{
					ChooseTransformCheck();
				}
			}
			else
			{
				if(!receiveBroadCast)
				{
					// With no target and no broadcast expected, the parent becomes the target; a
					// null parent would throw here.
					TransformToFollow = myTransform.parent.transform;
					setEditorHelperMsg = true;
					
					isFirstRunState = false;
				}
				else
				{
					// Setup stays pending until ElementsGatorSetParent supplies a target that a
					// later frame can take.
					setEditorHelperMsg = true;
				}
			}
		}
		else
		{						
			if(RuntimePosition == RuntimePositions.dyn)
			{
				// Copies the world position only; rotation is not followed.
				myTransform.position =  new Vector3(TransformToFollow.position.x, TransformToFollow.position.y, TransformToFollow.transform.position.z);
			}
		}
	}
	
	public void ChooseTransformCheck()
	{
		// Parenting then at once unparenting leaves the object detached; once the assignment
		// takes, setup ends and Update follows by position instead.
		myTransform.parent = TransformToFollow.transform;
		
		if(myTransform.parent != null)
		{
			isFirstRunState = false;
			myTransform.parent = null;
			setEditorHelperMsg = false;
		}
		else
		{
			isFirstRunState = true;
		}
	}

	void ElementsGatorSetParent (Transform theParent)
	{
		// Receives the follow target from EGEventsManager; while setup is pending, the next Update
		// with an active target runs ChooseTransformCheck.
		TransformToFollow = theParent;
		myTransform.parent = theParent;

		myTransform.parent = null;
	}
	
	//Weather Simulator auto setter
	public void SetCurrentPrecipitation(int precType, bool forecastClear)//exterior script dependency
	{
		// precType 0 is clear, 1 light rain, 2 heavy rain, 3 light snow, 4 heavy snow and 5
		// hurricane; any other value does nothing.
		if(ElementsAreActive)
		{
			if(precType == 1 || precType == 2) //Rain
			{
				if(!thunder.gameObject.activeInHierarchy)
				{
					thunder.gameObject.SetActive(true);//activate
					thunder.GetComponent<EGTLSystem>().DistantThundersOnly = false;
				}
				
				//Deactivate Snow
				if(ps_Snow.gameObject.activeInHierarchy)
				{
					// Snow fades 2.5% of its rate per call and is stopped and hidden below 6, e.g.
					// 150 becomes 146.25 after one call.
					ps_Snow.emissionRate = Mathf.Lerp(ps_Snow.emissionRate, 0, 0.025f);
					if(ps_Snow.emissionRate < 6)
					{
						ps_Snow.Stop();
						ps_Snow.gameObject.SetActive(false);
					}
				}
				
				if(!ps_Rain.gameObject.activeInHierarchy)
				{
					// Cleared before showing so old particles do not reappear when rain restarts.
					ps_Rain.Clear();
					ps_Rain.gameObject.SetActive(true);
					ps_Rain.Play();
				}
				
				if(precType == 1)//Light Rain
				{
					// Rate rises by 40% of the gap per call and snaps once within 1: from 0 toward
					// 100 it goes 40, 64, 78.4 and on. A rate at or above 99, such as 150 left by
					// heavy rain, is set straight to 100.
					if(ps_Rain.emissionRate <( RainMinEmission - 1))
					{
						ps_Rain.emissionRate = Mathf.Lerp(ps_Rain.emissionRate, RainMinEmission, 0.4f);
					}
					else
					{
						ps_Rain.emissionRate = RainMinEmission;		
					}
					
					// Ps_MistPrec_Activations is read at index precType minus 1, so it needs at
					// least four entries before any rain or snow call.
					if(Ps_MistPrec_Activations[0])
					{
						if(!ps_PrecipitationsMist.gameObject.activeInHierarchy)
						{
							// A reshown mist keeps whatever tint alpha its material holds; the
							// else branch moves it toward 0.4 on later calls.
							ps_PrecipitationsMist.Clear();
							ps_PrecipitationsMist.gameObject.SetActive(true);
							ps_PrecipitationsMist.Play();
						}
						else
						{
							MistAlphaSet(0.4f);
						}
						
						//deactivate GroundMist
						if(ps_GroundMist.gameObject.activeInHierarchy)
						{
							// Light rain shows the precipitation mist without ground mist, while
							// the other three precipitation types turn ground mist on.
							ps_GroundMist.gameObject.SetActive(false);
						}
					}
					else
					{
						if(ps_PrecipitationsMist.gameObject.activeInHierarchy)//Condition FIX 12/06
						{
							// Fades the mist one step per call and hides it once alpha drops below
							// 0.1.
							DeactivatePrecipMist();
						}
					}
					
					if(WindZoneActive)
					{
						// The wind zone then eases to this preset on its own in its Update.
						egWindZone.wexSet = EGWindZone.WeatherSettings.LRain;
					}
				}
				else if(precType == 2)//Heavy Rain
				{	
					if(ps_Rain.emissionRate <( RainMaxEmission - 1))
					{
						ps_Rain.emissionRate = Mathf.Lerp(ps_Rain.emissionRate, RainMaxEmission, 0.4f);
					}
					else
					{
						ps_Rain.emissionRate = RainMaxEmission;
					}
					
					if(Ps_MistPrec_Activations[1])
					{
						if(!ps_PrecipitationsMist.gameObject.activeInHierarchy)
						{
							ps_PrecipitationsMist.Clear();
							ps_PrecipitationsMist.gameObject.SetActive(true);
							ps_PrecipitationsMist.Play();
						}
						else
						{
							MistAlphaSet(0.6f);
						}

						//Activate GroundMist
						if(!ps_GroundMist.gameObject.activeInHierarchy)
						{
							ps_GroundMist.gameObject.SetActive(true);
						}
					}
					else
					{
						if(ps_PrecipitationsMist.gameObject.activeInHierarchy)//Condition FIX 12/06
						{
							DeactivatePrecipMist();
						}
					}
					
					if(WindZoneActive)
					{
						egWindZone.wexSet = EGWindZone.WeatherSettings.HRain;
					}
				}
			}
			else if(precType == 3 || precType == 4) //Snow
			{
				// Leaving rain for snow ends thunder through its own AutoDeactivate rather than
				// hiding the object here.
				if(thunder.gameObject.activeInHierarchy)
				{
					thunder.GetComponent<EGTLSystem>().DistantThundersOnly = false;
					thunder.GetComponent<EGTLSystem>().AutoDeactivate();//deactivate
				}
				
				//Deactivate Rain
				if(ps_Rain.gameObject.activeInHierarchy)
				{
					// Rain fades 4% per call and is stopped and hidden below 10.
					ps_Rain.emissionRate = Mathf.Lerp (ps_Rain.emissionRate, 0, 0.04f);
					if(ps_Rain.emissionRate < 10)
					{
						ps_Rain.Stop();
						ps_Rain.gameObject.SetActive(false);
					}
				}
				
				if(!ps_Snow.gameObject.activeInHierarchy)
				{
					ps_Snow.Clear();
					ps_Snow.gameObject.SetActive(true);
					ps_Snow.Play();
				}
				
				if(precType == 3)//Light Snow
				{
					if(ps_Snow.emissionRate <( SnowMinEmission - 1))
					{
						// Snow ramps by 25% of the gap per call, e.g. 0 toward 100 gives 25, then
						// 43.75.
						ps_Snow.emissionRate = Mathf.Lerp(ps_Snow.emissionRate, SnowMinEmission, 0.25f);
					}
					else
					{
						ps_Snow.emissionRate =  SnowMinEmission;			
					}
					
					if(Ps_MistPrec_Activations[2])
					{
						if(!ps_PrecipitationsMist.gameObject.activeInHierarchy)
						{
							ps_PrecipitationsMist.Clear();
							ps_PrecipitationsMist.gameObject.SetActive(true);
							ps_PrecipitationsMist.Play();
						}
						else
						{
							MistAlphaSet(0.6f);
						}
					
						//Activate GroundMist					
						if(!ps_GroundMist.gameObject.activeInHierarchy)
						{
							ps_GroundMist.gameObject.SetActive(true);
						}
					}
					else
					{
						if(ps_PrecipitationsMist.gameObject.activeInHierarchy)//Condition FIX 12/06
						{
							DeactivatePrecipMist();
						}
					}
					
					if(WindZoneActive)
					{
						egWindZone.wexSet = EGWindZone.WeatherSettings.LSnow;
					}
				}
				else if(precType == 4)//Heavy Snow
				{	
					if(ps_Snow.emissionRate <( SnowMaxEmission - 1))
					{
						ps_Snow.emissionRate = Mathf.Lerp(ps_Snow.emissionRate, SnowMaxEmission, 0.25f);
					}
					else
					{
						ps_Snow.emissionRate =  SnowMaxEmission;
					}
					
					if(Ps_MistPrec_Activations[3])
					{
						if(!ps_PrecipitationsMist.gameObject.activeInHierarchy)
						{
							ps_PrecipitationsMist.Clear();
							ps_PrecipitationsMist.gameObject.SetActive(true);
							ps_PrecipitationsMist.Play();
						}
						else
						{
							MistAlphaSet(0.7f);
						}

						//Activate GroundMist
						if(!ps_GroundMist.gameObject.activeInHierarchy)
						{
							ps_GroundMist.gameObject.SetActive(true);
						}
					}
					else
					{
						if(ps_PrecipitationsMist.gameObject.activeInHierarchy)//Condition FIX 12/06
						{
							DeactivatePrecipMist();
						}
					}
					
					if(WindZoneActive)
					{
						egWindZone.wexSet = EGWindZone.WeatherSettings.HSnow;
					}
				}
			}
			else if(precType == 5) //Hurricane
			{
				if(WindZoneActive)
				{
					// Hurricane has no precipitation of its own: it sets Moderate wind, keeps full
					// thunder and fades out the mist and whichever of rain or snow is showing.
					egWindZone.wexSet = EGWindZone.WeatherSettings.Moderate;
				}
				
				if(!thunder.gameObject.activeInHierarchy)
				{
					thunder.gameObject.SetActive(true);//activate
					thunder.GetComponent<EGTLSystem>().DistantThundersOnly = false;
				}
				else
				{
					thunder.GetComponent<EGTLSystem>().DistantThundersOnly = false;
				}
				
				//Deactivate
				if(ps_PrecipitationsMist.gameObject.activeInHierarchy)
				{
					DeactivatePrecipMist();
				}			
				
				//Stoper
				if(ps_Rain.gameObject.activeInHierarchy)
				{
					// Much slower fade than when switching to snow: 0.6% per call, e.g. 150
					// becomes 149.1.
					ps_Rain.emissionRate = Mathf.Lerp (ps_Rain.emissionRate, 0, 0.006f);
					if(ps_Rain.emissionRate < 10)
					{
						ps_Rain.Stop();
						ps_Rain.gameObject.SetActive(false);
					}
				}
				else if(ps_Snow.gameObject.activeInHierarchy)
				{
					// Rain is checked first, so snow fades only once rain is hidden.
					ps_Snow.emissionRate = Mathf.Lerp (ps_Snow.emissionRate, 0, 0.004f);
					if(ps_Snow.emissionRate < 2)
					{
						ps_Snow.Stop();
						ps_Snow.gameObject.SetActive(false);
						
					}
				}
			}
			else if(precType == 0)
			{
				if(WindZoneActive)
				{
					egWindZone.wexSet = EGWindZone.WeatherSettings.Calm;
				}
				
				//Deactivate
				if(ps_PrecipitationsMist.gameObject.activeInHierarchy)
				{
					DeactivatePrecipMist();
				}
				
				// forecastClear decides thunder: clear ends it through AutoDeactivate, otherwise
				// it is shown with only distant thunders.
				if(forecastClear)//if Forecast Clear
				{
					if(thunder.gameObject.activeInHierarchy)
					{
						thunder.GetComponent<EGTLSystem>().DistantThundersOnly = false;
						thunder.GetComponent<EGTLSystem>().AutoDeactivate();//deactivate
					}
				}
				else//if Forecast includes Storm
				{
					if(!thunder.gameObject.activeInHierarchy)
					{
						thunder.gameObject.SetActive(true);//activate
						thunder.GetComponent<EGTLSystem>().DistantThundersOnly = true;
					}
				}
				
				//Stoper
				if(ps_Rain.gameObject.activeInHierarchy)
				{
					// The slowest fades: 0.4% per call for rain and 0.25% for snow.
					ps_Rain.emissionRate = Mathf.Lerp (ps_Rain.emissionRate, 0, 0.004f);
					if(ps_Rain.emissionRate < 10)
					{
						ps_Rain.Stop();
						ps_Rain.gameObject.SetActive(false);
					}
				}
				else if(ps_Snow.gameObject.activeInHierarchy)
				{
					ps_Snow.emissionRate = Mathf.Lerp (ps_Snow.emissionRate, 0, 0.0025f);
					if(ps_Snow.emissionRate < 2)
					{
						ps_Snow.Stop();
						ps_Snow.gameObject.SetActive(false);
					}
				}
			}
		}
		else
		{
			// Reached only when ElementsAreActive is false.
			Debug.LogWarning("No Active ParticleSystem found!!");
		}
	}
	
	private void ActivatePrecipMist()
	{
		if(!ps_PrecipitationsMist.gameObject.activeInHierarchy)
		{
			// Renderer.material gives this renderer its own material instance, so tint changes
			// here do not reach other renderers sharing the original.
			Color tempColor = ps_PrecipitationsMist.GetComponent<Renderer>().material.GetColor("_TintColor");
			ps_PrecipitationsMist.gameObject.SetActive(true);
			ps_PrecipitationsMist.Play();
			// Acts only while the mist is hidden, so alpha is nudged toward 0.6 by 0.05 times
			// deltaTime just once per activation.
			if(tempColor.a < 0.6f)
			{
				ps_PrecipitationsMist.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(tempColor.r, tempColor.g, tempColor.b, Mathf.Lerp(tempColor.a, 0.6f, 0.05f * Time.deltaTime)));
			}			
		}
	}
	
	private void MistAlphaSet(float newAlpha)
	{
		// The exact inequality keeps writing alpha until the Lerp lands on newAlpha; each step
		// closes 0.2 times deltaTime of the gap.
		if(ps_PrecipitationsMist.GetComponent<Renderer>().material.GetColor("_TintColor").a != newAlpha)
		{
			Color tempColor = ps_PrecipitationsMist.GetComponent<Renderer>().material.GetColor("_TintColor");
			ps_PrecipitationsMist.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(tempColor.r, tempColor.g, tempColor.b, Mathf.Lerp(tempColor.a, newAlpha, 0.2f * Time.deltaTime)));	
		}
	}
	
	private void DeactivatePrecipMist()
	{
		Color tempColor = ps_PrecipitationsMist.GetComponent<Renderer>().material.GetColor("_TintColor");
		// Alpha at or above 0.1 is lowered by 0.1 times deltaTime of its value; below that the
		// mist is stopped, hidden and cleared.
		if(tempColor.a >= 0.1f)
		{
			ps_PrecipitationsMist.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(tempColor.r, tempColor.g, tempColor.b, Mathf.Lerp(tempColor.a, 0, 0.1f * Time.deltaTime)));
		}
		else
		{
			ps_PrecipitationsMist.Stop();
			ps_PrecipitationsMist.gameObject.SetActive(false);
			ps_PrecipitationsMist.Clear();
		}		
	}
	
	private void DeactivateAllElements()
	{
		// Frame-rate-scaled fade of rain, or of snow when rain is hidden; below 10 the object is
		// hidden without calling Stop.
		if(ps_Rain.gameObject.activeInHierarchy)
		{
			ps_Rain.emissionRate = Mathf.Lerp (ps_Rain.emissionRate, 0, 0.5f * Time.deltaTime);
			
			if(ps_Rain.emissionRate < 10)
			{
				ps_Rain.gameObject.SetActive(false);
			}
		}
		else if(ps_Snow.gameObject.activeInHierarchy)
		{
			ps_Snow.emissionRate = Mathf.Lerp (ps_Snow.emissionRate, 0, 0.5f * Time.deltaTime);
			
			if(ps_Snow.emissionRate < 10)
			{
				ps_Snow.gameObject.SetActive(false);
			}
		}
		else
		{
			Debug.LogWarning("No Active ParticleSystem found!!");		
		}
	}
	
	//DEV AREA - for checking and safety run
	public void AdjustNormalMap (float normalValue)
	{
		// Writes _AddNormalMap only on active systems whose material declares that property.
		if (ps_Rain.gameObject.activeInHierarchy && ps_Rain.GetComponent<Renderer>().material.HasProperty ("_AddNormalMap")) {
			ps_Rain.GetComponent<Renderer>().material.SetFloat ("_AddNormalMap", normalValue);
		}
		
		if (ps_Snow.gameObject.activeInHierarchy && ps_Snow.GetComponent<Renderer>().material.HasProperty ("_AddNormalMap")) {
			ps_Snow.GetComponent<Renderer>().material.SetFloat ("_AddNormalMap", normalValue);
		}
		
	}
	
	void OnDisable()
	{
		EGEventsManager.OnElementsGatorSet -= ElementsGatorSetParent;
	}
	
	private IEnumerator ActivateDelayed(float delay, int ChooseMethod)
	{	
		// Waits delay seconds of scaled time and must be started with StartCoroutine; cases 0, 1
		// and 2 all enable PS_Rain.
		yield return new WaitForSeconds (delay);
		
		switch (ChooseMethod) {
		case 0://All
			myTransform.Find("PS_Rain").gameObject.SetActive(true);
			break;
		case 1://Rain
			myTransform.Find("PS_Rain").gameObject.SetActive(true);
			break;
		case 2://Heavy
			myTransform.Find("PS_Rain").gameObject.SetActive(true);
			break;
		case 3://Snow1
			myTransform.Find("Fluffy_Snow").gameObject.SetActive(true);
			break;
		case 4://Snow2
			myTransform.Find("Fast_Snow").gameObject.SetActive(true);
			break;
		default:
			break;
		}	
	}
	
	private IEnumerator DeActivateDelayed(float delay, int ChooseMethod)
	{	
		// Each named child must exist, since Find returns null and the chained call would throw;
		// case 0 hides PS_Rain, Fluffy_Snow and Fast_Snow.
		yield return new WaitForSeconds (delay);
		
		switch (ChooseMethod) {
		case 0://All
			myTransform.Find("PS_Rain").gameObject.SetActive(false);
			myTransform.Find("PS_Rain").gameObject.SetActive(false);
			myTransform.Find("Fluffy_Snow").gameObject.SetActive(false);
			myTransform.Find("Fast_Snow").gameObject.SetActive(false);
			break;
		case 1://Rain
			myTransform.Find("PS_Rain").gameObject.SetActive(false);
			break;
		case 2://Heavy
			myTransform.Find("PS_Rain").gameObject.SetActive(false);
			break;
		case 3://Snow1
			myTransform.Find("Fluffy_Snow").gameObject.SetActive(false);
			break;
		case 4://Snow2
			myTransform.Find("Fast_Snow").gameObject.SetActive(false);
			break;
		default:
			break;
		}	
	}

}
