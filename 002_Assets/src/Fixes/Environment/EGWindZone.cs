/*
 * Eases a WindZone component on the same GameObject toward preset wind values for the chosen
 * weather setting. Init finds the component by its type name, and every property below reads or
 * writes it through reflection, calling its accessor methods by name. Update notices a change of
 * wexSet and lets SetParameters load the target vector windParams. On later frames it lerps each
 * wind value toward its target until compare_float reports a match, and it uses the four
 * WindParamsChecks flags and AllParamsChecked to know when the transition is finished.
 */
using UnityEngine;  

public class EGWindZone : MonoBehaviour
{
		public enum WeatherSettings
	{
		LRain,
		HRain,
		LSnow,
		HSnow,
		Calm,
		Moderate,
	}
	
	private Component m_WindzoneComponent;
	private System.Type m_WindzoneType;
	
	/// <summary>
	/// One-element argument buffer shared by every property setter; each setter overwrites slot 0
	/// before invoking.
	/// </summary>
	private object[] m_WindZoneArgs = new object[1];
	
	public WeatherSettings wexSet = WeatherSettings.Calm;
	public WeatherSettings lastWexSet;
	
	/// <summary>
	/// Lerp rate for WindMain, while Speed2 drives the other three values; the factor per frame is
	/// rate times Time.deltaTime, e.g. 1 x 0.02 closes 2% of the remaining gap.
	/// </summary>
	public float Speed1 = 1f;
	public float Speed2 = 0.6f;
	
	private Vector4 windParams;
	/// <summary>
	/// One flag per component of windParams (x WindMain, y WindTurbulence, z WindPulseMagnitude, w
	/// WindPulseFrequency), set once that value has reached its target.
	/// </summary>
	private bool[] WindParamsChecks = new bool[4] {false, false, false, false};
	
	public bool AllParamsChecked = true;
	
	public	bool PerformTransition;
	public	bool FullAnimation;
	
	/// <summary>
	/// Forces a transition on the first Update, so the starting preset is applied even though Start
	/// makes lastWexSet equal wexSet.
	/// </summary>
	private bool isFirstRun = true;
	
    #region PROPERTIES
	
	/// <summary>
	/// Each accessor invokes the WindZone method named in its string, so that name must match a
	/// public instance method of the component or InvokeMember throws; getters unbox the result as
	/// float.
	/// </summary>
	public float Radius
	{
		set{
			m_WindZoneArgs [0] = value;
			SetWindZoneValue ("set_radius", m_WindZoneArgs);
		}
		get{
			return (float)GetWindZoneValue ("get_radius");
		}
	}
	
	public float WindMain
	{
		set{
			m_WindZoneArgs [0] = value;
			SetWindZoneValue ("set_windMain", m_WindZoneArgs);
		}
		get{
			return (float)GetWindZoneValue ("get_windMain");
		}
	}
	
	public float WindTurbulence
	{
		set{
			m_WindZoneArgs [0] = value;
			SetWindZoneValue ("set_windTurbulence", m_WindZoneArgs);
		}
		get{
			return (float)GetWindZoneValue ("get_windTurbulence");
		}
	}
	
	public float WindPulseMagnitude
	{
		set{
			m_WindZoneArgs [0] = value;
			SetWindZoneValue ("set_windPulseMagnitude", m_WindZoneArgs);
		}
		get{
			return (float)GetWindZoneValue ("get_windPulseMagnitude");
		}
       }
	
	public float WindPulseFrequency
	{
		set{
			m_WindZoneArgs [0] = value;
			SetWindZoneValue ("set_windPulseFrequency", m_WindZoneArgs);
		}
		get{
			return (float)GetWindZoneValue ("get_windPulseFrequency");
		}
	}
	#endregion
	
	public void Init ()
	{
		// Looks the component up by type name; if none exists the script disables itself, which
		// stops Update, and the reflection helpers are left without a target.
		m_WindzoneComponent = GetComponent ("WindZone");
		
		if (m_WindzoneComponent == null) {
			Debug.LogError ("Could not find a wind zone to link to: " + this);
			enabled = false;
			return;
		}
		
		m_WindzoneType = m_WindzoneComponent.GetType ();
	}
	
	void Start ()
	{
		Init ();	
		// Placeholder targets that the first Update overwrites through SetParameters.
		windParams = new Vector4 (0.1f, 0.1f, 0.1f, 0.1f);
		
		lastWexSet = wexSet;
	}
	
	void Update ()
	{		
		/* Transition check*/
		if(isFirstRun || lastWexSet != wexSet)
		{
			// A changed wexSet restarts the transition even if the previous one has not finished.
			PerformTransition = true;
			isFirstRun = false;			
		}
		
		if(PerformTransition)
		{
			// Loads the new targets and clears PerformTransition, so the easing in the else branch
			// begins on the next frame.
			SetParameters ();
			
			WindParamsChecks[0] = false;
			WindParamsChecks[1] = false;
			WindParamsChecks[2] = false;
			WindParamsChecks[3] = false;
			
			AllParamsChecked = false;							
		}
		else //false
		{
			if(AllParamsChecked == false)
			{			
				/* 1 */
				if(WindParamsChecks[0] == false && compare_float(WindMain, windParams.x) != 1)
				{
					// Mathf.Lerp clamps its factor to 1, so a large Speed1 times deltaTime jumps
					// straight to the target; otherwise 0.3 toward 3 with factor 0.02 gives 0.354.
					WindMain = Mathf.Lerp(WindMain, windParams.x, Speed1 * Time.deltaTime);		
				}
				else
				{
					// Once within tolerance the value is set exactly and the flag stops further
					// easing of it.
					WindParamsChecks[0] = true;			
					
					WindMain = windParams.x;
				}
				/* 2 */
				if(FullAnimation)
				{
					/* 3 */
					if(WindParamsChecks[1] == false && compare_float(WindTurbulence, windParams.y) != 1)
					{
						WindTurbulence = Mathf.Lerp(WindTurbulence, windParams.y, Speed2 * Time.deltaTime);
					}
					else
					{
						WindParamsChecks[1] = true;
						
						WindTurbulence = windParams.y;
					}				
					/* 4 */
					if(WindParamsChecks[2] == false && compare_float(WindPulseMagnitude, windParams.z) != 1)
					{
						WindPulseMagnitude = Mathf.Lerp(WindPulseMagnitude, windParams.z, Speed2 * Time.deltaTime);
					}
					else
					{
						WindParamsChecks[2] = true;
						
						WindPulseMagnitude = windParams.z;
					}				
					/* 5 */
					if(WindParamsChecks[3] == false && compare_float(WindPulseFrequency, windParams.w) != 1)
					{
						WindPulseFrequency = Mathf.Lerp(WindPulseFrequency, windParams.w, Speed2 * Time.deltaTime);
					}
					else
					{
						WindParamsChecks[3] = true;
						
						WindPulseFrequency = windParams.w;
					}
				}
				else
				{
					// Without FullAnimation the three secondary values jump to their targets in a
					// single frame.
					WindParamsChecks[1] = true;
					WindTurbulence = windParams.y;
					
					WindParamsChecks[2] = true;			
					WindPulseMagnitude = windParams.z;
					
					WindParamsChecks[3] = true;			
					WindPulseFrequency = windParams.w;
				}
				
				/* Check for all */
				if(WindParamsChecks[0] == true && WindParamsChecks[1] == true && WindParamsChecks[2] == true && WindParamsChecks[3] == true)
				{
					// With every flag set, later frames do nothing until wexSet changes again.
					AllParamsChecked = true;			
				}
			}
		}
	}

	void SetParameters()
	{
		// Each named setting writes a full target vector, clears PerformTransition and records
		// itself in lastWexSet so Update stops seeing a change.
		if(wexSet == WeatherSettings.Calm)
		{
			windParams.x = 0.3f;
			windParams.y = 0.2f;
			windParams.z = 0.2f;
			windParams.w = 0.2f;

			PerformTransition = false;

			lastWexSet = wexSet;
			return;
		}
		if(wexSet == WeatherSettings.Moderate)
		{
			windParams.x = 2.4f;
			windParams.y = 0.4f;
			windParams.z = 0.8f;
			windParams.w = 0.4f;

			PerformTransition = false;
			
			lastWexSet = wexSet;
			return;
		}
		if(wexSet == WeatherSettings.LRain)
		{
			windParams.x = 3f;
			windParams.y = 0.4f;
			windParams.z = 0.8f;
			windParams.w = 0.4f;

			PerformTransition = false;
			
			lastWexSet = wexSet;
			return;
		}
		if(wexSet == WeatherSettings.HRain)
		{
			windParams.x = 4f;
			windParams.y = 0.4f;
			windParams.z = 0.8f;
			windParams.w = 0.4f;

			PerformTransition = false;
			
			lastWexSet = wexSet;

			return;
		}
		if(wexSet == WeatherSettings.LSnow)
		{
			windParams.x = 3.6f;
			windParams.y = 0.4f;
			windParams.z = 0.8f;
			windParams.w = 0.4f;

			PerformTransition = false;
			
			lastWexSet = wexSet;

			return;
		}
		if(wexSet == WeatherSettings.HSnow)
		{
			windParams.x = 4.6f;
			windParams.y = 0.4f;
			windParams.z = 0.8f;
			windParams.w = 0.4f;

			PerformTransition = false;
			
			lastWexSet = wexSet;

			return;
		}
	}
	
	/// <summary>
	/// Returns 1 when the values differ by less than 0.00001 and 0 otherwise; e.g. 1.0 and 1.000005
	/// give 1, while 1.0 and 1.0001 give 0.
	/// </summary>
	int compare_float(float f1, float f2)
    {
		float precision = 0.00001f;//float epsilon

		if((f1 - precision) < f2 && (f1 + precision) > f2) {//actual value
            return 1;
        }
        else
        {
            return 0;
        }
    }
	
    #region HELPERS
	
	/// <summary>
	/// m_WindzoneType and m_WindzoneComponent must already be set by Init, or this call fails.
	/// </summary>
	private void SetWindZoneValue (string MemberName, object[] args)
	{
		m_WindzoneType.InvokeMember (MemberName,
			System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, m_WindzoneComponent, args);
	}
	
	private object GetWindZoneValue (string MemberName)
	{
		return m_WindzoneType.InvokeMember (MemberName,
			System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, m_WindzoneComponent, null);
	}
	#endregion
}
