/*
 * Drives one sun, moon or planet object that sits under an EGSpace. It scales the object, picks
 * its visible mesh, turns it toward the camera or the engine, and fades its material colour,
 * emission and sun lens flare toward values chosen from the current weather. Awake applies the
 * scale and the default look-at choice. Start then finds the owner through the parent EGSpace,
 * sets up the flare and mesh, reads the emission factors and reads the weather once. Each frame,
 * Update fetches the material if it is missing, resolves the look-at target and eases colour,
 * emission and flare. Weather events only set the target alpha and emission modifier, which
 * UpdateMaterial and EmissionControl then approach gradually.
 */
using UnityEngine;
using DalvoDor.EGSystem.Enumerations;
using System.Reflection;

namespace DalvoDor.EGSystem
{
    /// <summary>
    /// The component also runs in the editor, so Update eases the material outside play mode as
    /// well. Only the SetEmission call inside Update is limited to play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class CelestialBody : MonoBehaviour
    {
        /// <summary>
        /// Enum for CelestialTypes
        /// </summary>
        public enum CelestialTypes
        {
            /// <summary>
            /// Only the sun gets its LensFlare fetched in Start, its SunCircle child toggled in
            /// SetMesh and the skybox sun parameters set in SetScale.
            /// </summary>
            Sun,
            /// <summary>
            /// SetMesh forces UseCircleMesh on for 2D moons, so UpdateMaterial always drives their
            /// material.
            /// </summary>
            Moon2D,
            Moon3D,
            Planet2D,
            Planet3D,
            /// <summary>
            /// This is the default. With it, no type-specific branch runs, so scale, mesh and
            /// emission factors stay as set in the inspector.
            /// </summary>
            NotAssigned
        };

        /// <summary>
        /// Enum to define the Orbit behaviour  Orbit or Revolution
        /// </summary>
        public enum RotationTypes
        {
            /// <summary>
            /// Orbit makes Update turn the transform to face LookAtTarget every frame.
            /// </summary>
            Orbit,
            /// <summary>
            /// Revolution leaves the rotation untouched in this class.
            /// </summary>
            Revolution
        };

        /// <summary>
        /// Enum to define the LookAt target. Main Camera or EGEngine
        /// </summary>
        public enum Targets
        {
            /// <summary>
            /// Resolves to the transform of the first camera in the engine's Cameras list.
            /// </summary>
            Player,
            /// <summary>
            /// Resolves to the transform of the EGEngine found in the scene.
            /// </summary>
            EG
        };


        public CelestialTypes cType = CelestialTypes.NotAssigned;
        public RotationTypes RotationType;
        /// <summary>
        /// Flare brightness sampled at the start of each UpdateLensFlare call and used as the
        /// starting value of the lerp.
        /// </summary>
        float flareBrightnessNow;
        /// <summary>
        /// Cached in Awake and used for the child lookup and LookAt in Update.
        /// </summary>
        private Transform myTransform;
        /// <summary>
        /// Uniform scale factor. The parameterless SetScale ignores the values 1 and 0.
        /// </summary>
        public float MyScale = 1;
        /// <summary>
        /// Awake clears this field, so the target is always resolved from LookAt at runtime. Update
        /// retries the lookup every frame while it is null.
        /// </summary>
        public Transform LookAtTarget;
        public Targets LookAt = Targets.EG;
        public bool HasLight = false;
        public bool UseLensFlare = false;
        public bool UseCircleMesh = false;
        /// <summary>
        /// Set only for the sun, and only when UseLensFlare is on. UpdateLensFlare leaves the flare
        /// alone while this is null.
        /// </summary>
        LensFlare sunFlare;
        /// <summary>
        /// The material whose colour and emission are eased. If nothing assigns it through
        /// CBMaterial, Update fills it from the first active child renderer.
        /// </summary>
        private Material _mat;
        public EGEnumerations.CelestialBodiesShaders ShaderType;
        /// <summary>
        /// The RGB values come from the inspector or from other code. Its alpha is overwritten
        /// every frame with m_FinalAlpha.
        /// </summary>
        public Color TargetColor;
        /// <summary>
        /// Target alpha chosen by WeatherNowCheck, for example 0.1 for a sun under a clear sky.
        /// </summary>
        private float m_FinalAlpha;
        /// <summary>
        /// Amount added to each RGB channel of the current material colour to form the emission
        /// target.
        /// </summary>
        public float m_EmissionModifier;
        private Color m_CurrentEmissionColor;
        public float FlareMaxStrenght = 0.9f;
        public float FlareFadeSpeed = 1f;
        /// <summary>
        /// These defaults apply until SetEmission, in play mode, copies the preset's
        /// boost/attenuation pair for suns and moons.
        /// </summary>
        public float BoostEmission = 0.5f;
        public float AttenEmission = -0.5f;
        private Color m_FinalEmissionColor;
        /// <summary>
        /// The EGSpace on the parent object. Its Owner is the EGEngine that supplies the preset,
        /// the time module and the cameras.
        /// </summary>
        private EGSpace _owner;
        private const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;

        public Material CBMaterial
        {
            get
            {
                return _mat;
            }
            set
            {                
                _mat = value;
            }
        }
        //---------------------PRIVAT METHODS-------------------------//

        void Awake()
        {
            // Cached before SetScale and before every per-frame use of the transform.
            myTransform = transform;

            // At this point _owner is normally still null, because SetOwner runs in Start. So only
            // localScale is applied here, not the skybox parameters.
            SetScale();
            //Sensible defaults
            if (cType == CelestialTypes.Moon2D)
            {
                // The 2D moon and the sun default to facing the player camera, overriding the
                // inspector choice. Other types keep LookAt as set.
                LookAt = CelestialBody.Targets.Player;
            }
            else if (cType == CelestialTypes.Sun)
            {
                LookAt = CelestialBody.Targets.Player;
            }

            LookAtTarget = null;            
        }

        void OnEnable()
        {
            // Subscribed here and removed in OnDisable. Removing with a new delegate instance
            // works because delegates compare equal by target and method.
            EGEvents.OnDayPhaseChanged += new EGEvents.DayPhaseChanged(DayPhaseCheck);
            EGEvents.OnWexChanged += new EGEvents.WexChanged(WeatherNowCheck);
        }

        // Use this for initialization
        void Start()
        {
            // This must run before SetEmission and WeatherNowCheck, which both do nothing while
            // _owner or its Owner is missing.
            SetOwner();
            if (cType == CelestialTypes.Sun)
            {
                if (UseLensFlare)
                {
                    // In both branches the sun object is expected to carry a LensFlare component.
                    sunFlare = GetComponent<LensFlare>();
                    sunFlare.enabled = true;
                }
                else
                {
                    GetComponent<LensFlare>().enabled = false;
                }

                SetMesh();                
                SetEmission();

                if (HasLight)
                {
                }
            }
            else
            {
                SetMesh();
                SetEmission();

                if (HasLight)
                {
                }
            }
            // Reads the weather once, so the alpha and emission targets are set even if no weather
            // event arrives after enabling.
            WeatherNowCheck();
        }

        // Update is called once per frame
        void Update()
        {            

            // The material is fetched only when child 0 is active, from the first Renderer found
            // on this object or its children. Because sharedMaterial is used, colour changes apply
            // to the material asset and to every renderer that uses it.
            if (_mat == null)
            {
                if (myTransform.childCount != 0)
                {
                    if (myTransform.GetChild(0).gameObject.activeInHierarchy)
                    {
                        _mat = GetComponentInChildren<Renderer>().sharedMaterial;                        
                    }
                }
            }

            // Retried every frame while null, for example until the engine has a camera at
            // Cameras[0].
            if (LookAtTarget == null)
            {
                SetLookAtTarget();
            }
            if (RotationType == RotationTypes.Orbit)
            {
                myTransform.LookAt(LookAtTarget);
            }

            // Outside play mode, the Boost and Atten values from the inspector are kept.
            if (Application.isPlaying)
            {
                SetEmission();
            }
            
            // Runs in edit mode too, so the material keeps easing while the editor updates.
            UpdateMaterial();     

            if (UseLensFlare)
            {
                UpdateLensFlare();
            }
        }

        public void SetOwner()
        {
            // The result is stored in _owner. SetEmission, SetLookAtTarget, WeatherNowCheck and
            // UpdateLensFlare all read it.
            _owner = transform.parent.GetComponent<EGSpace>();
        }

        //---------------------PUBLIC METHODS-------------------------//
        
        public void SetScale()
        {
            // A value of 1 or 0 leaves the current scale as it is. For the sun, the skybox follows
            // the preset's SunScale rather than MyScale. A Procedural skybox gets SunScale/10 as
            // _SunSize, so 5 gives 0.5. An Experimental skybox gets SunScale unchanged as
            // _SunIntensity.
            if (MyScale != 1 && MyScale != 0)
            {
                if (cType == CelestialTypes.Moon2D)
                {
                    transform.localScale = new Vector3(MyScale, MyScale, MyScale);
                }
                else if (cType == CelestialTypes.Sun)
                {
                    transform.localScale = new Vector3(MyScale, MyScale, MyScale);
                    if (_owner != null && _owner.Owner != null)
                    {
                        if (RenderSettings.skybox && _owner.Owner.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Procedural)
                        {
                            RenderSettings.skybox.SetFloat("_SunSize", (_owner.Owner.LoadedPreset.SunScale / 10));
                        }
                        else if (RenderSettings.skybox && _owner.Owner.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Experimental)
                        {
                            RenderSettings.skybox.SetFloat("_SunIntensity", (_owner.Owner.LoadedPreset.SunScale));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the given scale and applies it without skipping 1 or 0. Unlike the parameterless
        /// overload, it drives the skybox from MyScale itself, so 3 gives a _SunSize of 0.3 on a
        /// procedural sky.
        /// </summary>
        public void SetScale(float pScale)
        {
            MyScale = pScale;
            if (cType == CelestialTypes.Moon2D)
            {
                transform.localScale = new Vector3(MyScale, MyScale, MyScale);
            }
            else if (cType == CelestialTypes.Sun)
            {
                transform.localScale = new Vector3(MyScale, MyScale, MyScale);
                if (_owner != null && _owner.Owner != null)
                {
                    if (RenderSettings.skybox && _owner.Owner.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Procedural)
                    {
                        RenderSettings.skybox.SetFloat("_SunSize", (MyScale / 10));
                    }
                    else if (RenderSettings.skybox && _owner.Owner.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Experimental)
                    {
                        RenderSettings.skybox.SetFloat("_SunIntensity", (MyScale));
                    }
                }
            }
        }

        public void SetLensFlareFlare(Flare pFlare)
        {
            // Replaces the flare asset on this object's LensFlare component.
            GetComponent<LensFlare>().flare = pFlare;
        }

        public void SetMesh()
        {
            if (cType == CelestialTypes.Sun)
            {
                // Shows or hides the child named SunCircle to match UseCircleMesh.
                if (UseCircleMesh)
                {
                    transform.Find("SunCircle").gameObject.SetActive(true);
                }
                else
                {
                    transform.Find("SunCircle").gameObject.SetActive(false);
                }
            }
            else if (cType == CelestialTypes.Moon2D)
            {
                // Forcing this on is what lets UpdateMaterial drive a 2D moon's material every
                // frame.
                UseCircleMesh = true;
            }
            else if (cType == CelestialTypes.Moon3D)
            {
                
            }
        }

        public void SetEmission()
        {
            // Copies x as the boost and y as the attenuation. Planets and unassigned types keep
            // their inspector values.
            if (_owner && _owner.Owner)
            {
                if (cType == CelestialBody.CelestialTypes.Sun)
                {                    
                    BoostEmission = _owner.Owner.LoadedPreset.SunEmissBoostAtt.x;
                    AttenEmission = _owner.Owner.LoadedPreset.SunEmissBoostAtt.y;
                }
                else if (cType == CelestialTypes.Moon2D || cType == CelestialTypes.Moon3D)
                {
                    BoostEmission = _owner.Owner.LoadedPreset.MoonEmissBoostAtt.x;
                    AttenEmission = _owner.Owner.LoadedPreset.MoonEmissBoostAtt.y;
                }
            }
        }        

        void SetLookAtTarget()
        {
            // Nothing is resolved until the engine is known. Update calls this again each frame
            // while the target is null.
            if (_owner.Owner != null)
            {
                if (LookAt == Targets.Player)
                {
                    if (_owner.Owner.Cameras[0] != null)
                    {
                        LookAtTarget = _owner.Owner.Cameras[0].transform;
                    }
                    else
                    {
                        Debug.LogWarning("No camera found.");
                    }
                }
                else
                {
                    // Searches the whole scene, which is tolerable because this only runs while
                    // LookAtTarget is null.
                    if (FindObjectOfType<EGEngine>())
                    {
                        LookAtTarget = FindObjectOfType<EGEngine>().transform;
                    }
                    else
                    {
                        Debug.LogWarning("!!Guru Meditation!!#!!EG not found !?!?");
                    }
                }
            }
        }

        /// <summary>
        /// This method takes EGPreset.DayPhases as parameter to check the current DayPhase
        /// </summary>
        /// <param name="currentPhase">EGPreset.DayPhases</param>
        void DayPhaseCheck(EGPreset.DayPhases currentPhase)
        {
            if (cType == CelestialTypes.Moon2D)
            {
                switch (currentPhase)
                {
                    case EGPreset.DayPhases.Night:                        
                        break;
                    case EGPreset.DayPhases.Dawn:                        
                        break;
                    case EGPreset.DayPhases.Day:                        
                        break;
                    case EGPreset.DayPhases.Noon:                        
                        break;
                    case EGPreset.DayPhases.Dusk:                        
                        break;
                    case EGPreset.DayPhases.Evening:
                        break;
                }
            }
        }
       
        /// <summary>
        /// This method takes takes no parameters and checks on the event if the weather has changed
        /// </summary>
        void WeatherNowCheck()
        {
            // Maps the current weather name to a target alpha and an emission modifier. The sun
            // gets lower alphas than the other types. For example, with Boost 0.5 and Atten -0.5:
            // Clear gives 0.5, PartlyCloudy gives 0.5 + (-0.25) = 0.25, Overcast gives 0, and
            // Storm gives -0.5. Unknown names fall back to alpha 0.5 and modifier 0.5.
            if (_owner && _owner.Owner)
            {
                string _StateNow = _owner.Owner.LoadedPreset.WeatherNow.Name;

                switch (_StateNow)
                {
                    case "Clear":
                        if (cType == CelestialTypes.Sun)
                        {
                            m_FinalAlpha = 0.1f;
                            m_EmissionModifier = BoostEmission;
                        }
                        else
                        {
                            m_FinalAlpha = 0.5f;
                            m_EmissionModifier = BoostEmission;
                        }
                        break;
                    case "PartlyCloudy":
                        if (cType == CelestialTypes.Sun)
                        {
                            m_FinalAlpha = 0.06f;
                            m_EmissionModifier = BoostEmission + (AttenEmission / 2);
                        }
                        else
                        {
                            m_FinalAlpha = 0.2f;
                            m_EmissionModifier = BoostEmission + (AttenEmission / 2);
                        }
                        break;
                    case "Overcast":
                        if (cType == CelestialTypes.Sun)
                        {
                            m_FinalAlpha = 0.0006f;
                            m_EmissionModifier = BoostEmission + AttenEmission;
                        }
                        else
                        {
                            m_FinalAlpha = 0.0004f;
                            m_EmissionModifier = BoostEmission + AttenEmission;
                        }
                        break;
                    case "Storm":
                        // For every type, Storm makes the body fully transparent and uses the
                        // attenuation alone.
                        m_FinalAlpha = 0;
                        m_EmissionModifier = AttenEmission;
                        break;
                    default:
                        m_FinalAlpha = 0.5f;
                        m_EmissionModifier = 0.5f;
                        break;
                }
            }
        }

        void CheckDayInPercentage()
        {
            if ((_owner.Owner.TimeModule.GetDayInPercentage) >= 0 && (_owner.Owner.TimeModule.GetDayInPercentage) <= 9)
            {
                if (cType == CelestialTypes.Moon2D)
                {
                    m_FinalAlpha = 0.06f;
                }
                
            }
            if ((_owner.Owner.TimeModule.GetDayInPercentage) > 9 && (_owner.Owner.TimeModule.GetDayInPercentage) <= 73)
            {
                if (cType == CelestialTypes.Moon2D)
                {
                    m_FinalAlpha = 0.009f;
                }
            }
            if ((_owner.Owner.TimeModule.GetDayInPercentage) >= 74 && (_owner.Owner.TimeModule.GetDayInPercentage) <= 84)
            {
                if (cType == CelestialTypes.Moon2D)
                {
                    m_FinalAlpha = 0.05f;
                }
            }
            if ((_owner.Owner.TimeModule.GetDayInPercentage) >= 85 && (_owner.Owner.TimeModule.GetDayInPercentage) <= 90)
            {
                if (cType == CelestialTypes.Moon2D)
                {
                    m_FinalAlpha = 0.08f;
                }
            }
            if ((_owner.Owner.TimeModule.GetDayInPercentage) >= 91 )
            {
                if (cType == CelestialTypes.Moon2D)
                {
                    m_FinalAlpha = 0.1f;
                }
            }

        }

        /// <summary>
        /// This method updates the material of CB object. It takes no parameters.
        /// </summary>
        void UpdateMaterial()
        {            
            // Only the alpha is replaced and the RGB values stay. For example, (1, 0.9, 0.8, 1)
            // with m_FinalAlpha 0.1 becomes (1, 0.9, 0.8, 0.1).
            TargetColor = new Color(TargetColor.r, TargetColor.g, TargetColor.b, m_FinalAlpha);

            if (UseCircleMesh == true)
            {
                // Each frame closes 0.9*deltaTime of the remaining gap, about 1.5% at 60 fps, so
                // weather changes fade in over seconds. The eased colour, not the target, feeds
                // the emission.
                _mat.color = Color.Lerp(_mat.color, TargetColor, 0.9f * Time.deltaTime);
                EmissionControl(_mat.color);
            }
        }

        /// <summary>
        /// This method takes a float eithe 0 or 1 as a paramater and controls the target emission
        /// </summary>
        /// <param name="emissionTarget">float. Values 0 to 1</param>
        void EmissionControl(float emissionTarget)
        {


            // Eases the emission toward a grey of the given level at 0.5*deltaTime per frame.
            // Materials without _EmissionColor are skipped.
            if (_mat.HasProperty("_EmissionColor"))
            {                
                m_CurrentEmissionColor = _mat.GetColor("_EmissionColor");
                m_FinalEmissionColor = Color.Lerp(m_CurrentEmissionColor, new Color(emissionTarget, emissionTarget, emissionTarget), 0.5f * Time.deltaTime);
                _mat.SetColor("_EmissionColor", m_FinalEmissionColor);
            }
        }

        /// <summary>
        /// This method takes a Color as a paramater and controls the target emission
        /// </summary>
        /// <param name="emissionTarget">Color. Values Color.xyzw</param>
        void EmissionControl(Color emissionTarget)
        {
            // Materials without an _EmissionColor property are left untouched.
            if (_mat.HasProperty("_EmissionColor"))
            {
                m_CurrentEmissionColor = _mat.GetColor("_EmissionColor");
                // The target is each channel of the current colour plus m_EmissionModifier, with
                // no clamping, so it can go above 1 or below 0. For example, r 0.8 with a modifier
                // of 0.25 aims at 1.05. The emission is eased toward it at deltaTime per frame.
                m_FinalEmissionColor = Color.Lerp(m_CurrentEmissionColor, new Color(m_EmissionModifier + emissionTarget.r, m_EmissionModifier + emissionTarget.g, m_EmissionModifier + emissionTarget.b), 1f * Time.deltaTime);
                _mat.SetColor("_EmissionColor", m_FinalEmissionColor);
            }
        }

        void UpdateLensFlare()
        {
            if (sunFlare != null)
            {
                flareBrightnessNow = sunFlare.brightness;
                // fadeSpeed is reapplied every frame from FlareFadeSpeed, so inspector changes
                // take effect immediately.
                sunFlare.fadeSpeed = FlareFadeSpeed;
            }

            if (sunFlare != null && _owner && _owner.Owner)
            {
                // Any weather other than Clear or PartlyCloudy dims the flare toward 0.001 at
                // 1*deltaTime per frame. Those two raise it toward FlareMaxStrenght at half that
                // rate.
                if (_owner.Owner.LoadedPreset.WeatherNow.Name != "Clear" && _owner.Owner.LoadedPreset.WeatherNow.Name != "PartlyCloudy")
                {
                    sunFlare.brightness = Mathf.Lerp(flareBrightnessNow, 0.001f, 1 * Time.deltaTime);
                }
                else
                {
                    sunFlare.brightness = Mathf.Lerp(flareBrightnessNow, FlareMaxStrenght, 0.5f * Time.deltaTime);
                }
            }
        }

        void OnDisable()
        {
            // Mirrors the subscriptions made in OnEnable.
            EGEvents.OnDayPhaseChanged -= new EGEvents.DayPhaseChanged(DayPhaseCheck);
            EGEvents.OnWexChanged -= new EGEvents.WexChanged(WeatherNowCheck);
        }
    }//EOCls
}//EONsp
