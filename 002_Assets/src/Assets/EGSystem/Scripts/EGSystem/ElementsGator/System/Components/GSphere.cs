/*
 * Keeps one sky-sphere's material in step with weather-condition values. Init stores the
 * condition, sphere type, sub type and clouds set, then SetMaterialAndActive prepares the material
 * from the clouds set and the GameObject is switched on or off. The component has no Update of its
 * own, so the caller drives it through MUpdate with an init flag and the current day phase. For
 * Cloud spheres each call either writes the weather values straight into the material (init) or
 * eases them toward those values with Lerp, scaled by the clouds set's transition speed and
 * Time.deltaTime, with optional night dimming or boosting. Event handlers subscribed in OnEnable
 * store the precipitation and raise a thunder flag that the next MUpdate clears.
 */
using UnityEngine;
using DalvoDor.EGSystem;
using DalvoDor.EGSystem.Enumerations;

#region CLASS
namespace DalvoDor.EGSystem
{
    public class GSphere : MonoBehaviour
    {
        #region FIELDS
        // The wather Condition
        public EGWexCondition wexCondition;

        // The material of this Sphere
        public Material GSMaterial;

        // The clouds set reference
        public EGCloudsSet EGCS;

        // This Sphere is active or not Property
        public bool IsActive;

        // Does this type of sphere honors the attribute?
        public bool NightDim;
        /// <summary>
        /// Exposure and Brightness read this flag; when NightDim is also set, Exposure applies both
        /// scalings one after the other (100 becomes 30, then 45), while Brightness takes only the
        /// NightDim branch.
        /// </summary>
        public bool NightBoost;

        // An existing thunder light?
        public bool ThunderLight;
        /// <summary>
        /// Set by the thunder event through SpawnThunderStart and cleared by the next MUpdate, so
        /// it stays true for at most one MUpdate call.
        /// </summary>
        private bool _spawnThunder;
        /// <summary>
        /// Receives the exposure value read at the start of the most recent Exposure call, before
        /// the new value is written.
        /// </summary>
        private float fxStartExposure;
        /// <summary>
        /// Cached by MUpdate before UpdateMaterial runs, so Exposure and Brightness see the phase
        /// passed in on the same call.
        /// </summary>
        private EGPreset.DayPhases dayPhase;
        private ElementsGator.Precipitations _currentPrecipitation;

        /// <summary>
        /// Serialized so it can be set in the Inspector while staying private; in Fix mode
        /// SetMaterialAndActive writes the clouds set's colour into _Tint. ColorMode exposes it,
        /// but a change takes effect only on the next Init.
        /// </summary>
        [SerializeField]
        private EGEnumerations.GSColorModes _colorMode;

        // Type of GSphere this is: Clous,...
        public EGEnumerations.GSphereTypes type;

        // Subtype of GSphere this is:  Overcast,...
        public EGEnumerations.GSphereSubTypes subType;

        // Cache Variables
        private Transform myTransform;
        #endregion

        #region UNITY CALLS
        /// <summary>
        /// OnDisable removes the thunder handler only when ThunderLight is true at that time, so
        /// the subscription is balanced only if the flag is the same at enable and disable.
        /// </summary>
        public void OnEnable()
        {
            // Listen for precipitation and thunder events.
            EGEvents.OnSetCurrentPrecipitation += SetCurrentPrecipitation;
            if (ThunderLight) EGEvents.OnSpawnThunderLights += SpawnThunderStart;
        }

        /// <summary>
        /// pInit true snaps the material values to the weather targets instead of easing. The day
        /// phase is stored first because UpdateMaterial reads it. RotateGS uses the transform
        /// cached in Init, so Init must have run before the first call.
        /// </summary>
        public void MUpdate(bool pInit, EGPreset.DayPhases pDayPhase)
        {
            dayPhase = pDayPhase;
            UpdateMaterial(pInit);

            // Rotation Effect
            if (subType == EGEnumerations.GSphereSubTypes.Overcast) RotateGS();

            // Spawning thunder flash light
            if (_spawnThunder) SpawnThunderEnd();
        }
        #endregion

        #region METHODS  
        // Method used to Initialize this GSphere        
        public void Init(EGWexCondition pWeatherCondition, EGEnumerations.GSphereTypes pType, EGEnumerations.GSphereSubTypes pSubType, EGCloudsSet pEGCS)
        {
            // These fields must be set before SetMaterialAndActive, which reads type, subType and
            // EGCS to pick textures and the active flag.
            wexCondition    = pWeatherCondition;
            type            = pType;
            subType         = pSubType;
            EGCS            = pEGCS;
            SetMaterialAndActive();
            // Deactivating here triggers OnDisable, which removes the event handlers added when
            // the object was enabled.
            gameObject.SetActive(IsActive);
            myTransform     = transform;
        }

        // Set the wathercondition
        public void SetWexCondition(EGWexCondition pWeatherCondition)
        {
            wexCondition = pWeatherCondition;
        }
        
        // Set the precipitation type to the ElementsGator Asset
        public void SetCurrentPrecipitation(ElementsGator.Precipitations precipitation)
        {
            _currentPrecipitation = precipitation;
        }

        // Tells us when we are about to generate a thunder flash
        public void SpawnThunderStart()
        {
            _spawnThunder = true;
        }

        public void SpawnThunderEnd()
        {
            _spawnThunder = false;
            Debug.Log("SpawnThunderEnd!!");
        }
        #endregion

        #region HELPER METHODS
        public void OnDisable()
        {
            EGEvents.OnSetCurrentPrecipitation -= SetCurrentPrecipitation;
            if (ThunderLight) EGEvents.OnSpawnThunderLights -= SpawnThunderStart;
        }

        // Update the Material the represents this object
        private void UpdateMaterial(bool pInit)
        {
            // Generic spheres leave the material untouched, and the material is not reassigned to
            // the renderer for them.
            if (type == EGEnumerations.GSphereTypes.Cloud)
            {
                UpdateCloudsByType(pInit);
            }
            // Generic GSphere ( for attributes )
            else if (type == EGEnumerations.GSphereTypes.Generic)
            {
                // no additonal irregualr attributes to update
                // because not has clouds info.
            }
        }

        private void UpdateCloudsByType(bool pInit)
        {
            // first sphere is Overcast
            if (subType == EGEnumerations.GSphereSubTypes.Overcast)
            {
                // On init the Overcast alpha and exposure jump to the weather values. Otherwise
                // Transparency and Exposure move them a step toward those values on each call.
                if (pInit)
                {
                    GSMaterial.SetFloat("_Alpha", wexCondition.Overcast);
                    GSMaterial.SetFloat("_Exposure", wexCondition.OvcExposure);
                }
                else
                {
                    Transparency(wexCondition.Overcast);
                    Exposure(wexCondition.OvcExposure);
                }
            }
            // second sphere is Horizon
            else if (subType == EGEnumerations.GSphereSubTypes.Horizon)
            {
                if (pInit)
                    GSMaterial.SetFloat("_Brightness", wexCondition.Horizon);
                else
                    Brightness(wexCondition.Horizon);
            }
            // third sphere is Top
            else if (subType == EGEnumerations.GSphereSubTypes.Top)
            {
                if (pInit)
                    GSMaterial.SetFloat("_Brightness", wexCondition.Top);
                else
                    Brightness(wexCondition.Top);
            }

            // Runs for every Cloud sphere, so the working material becomes the renderer's shared
            // material, including for sub types not handled above.
            GetComponent<Renderer>().sharedMaterial = GSMaterial;
        }

        /// <summary>
        /// Moves _Alpha toward pTarget by the fraction TransitionsSpeed * deltaTime; Mathf.Lerp
        /// clamps that fraction to 0..1. Example: alpha 0.2, target 1, speed 2, deltaTime 0.05
        /// gives a fraction of 0.1 and a new alpha of 0.28.
        /// </summary>
        private void Transparency(float pTarget)
        {
            // Get the current value of the material properties in the renderer.
            var alpha = GSMaterial.GetFloat("_Alpha");

            // Lerp the alpha towards the target.
            var value = Mathf.Lerp(alpha, pTarget, EGCS.TransitionsSpeed * Time.deltaTime);

            if (GSMaterial.GetFloat("_Alpha") <= 0)
            {
                GSMaterial.SetFloat("_Alpha", 0);
            }

            GSMaterial.SetFloat("_Alpha", value);
        }

        private void Exposure(float pTarget)
        {
            // Scaling applies in Dusk, Evening and Night but not in Dawn. Example: target 2 at
            // Night with NightDim gives 0.6; with NightBoost only it gives 3.
            var exposure = GSMaterial.GetFloat("_Exposure");
            // Dim
            if (dayPhase == EGPreset.DayPhases.Dusk || dayPhase == EGPreset.DayPhases.Evening || dayPhase == EGPreset.DayPhases.Night)
            {
                if (NightDim)
                {
                    // from 100 to 30
                    pTarget = pTarget / 100 * 30;
                }
                // Boost
                if (NightBoost)
                {
                    // from 100 to 150
                    pTarget = pTarget / 100 * 150;
                }
            }
            // Lerp the exposure towards the target.
            var value = Mathf.Lerp(exposure, pTarget, EGCS.TransitionsSpeed * Time.deltaTime);

            if (GSMaterial.GetFloat("_Exposure") < 0)
            {
                GSMaterial.SetFloat("_Exposure", 0);
            }

            GSMaterial.SetFloat("_Exposure", value);
            fxStartExposure = exposure;
        }

        /// <summary>
        /// Mathf.PingPong moves between 0 and max - min, and adding min shifts that range to
        /// min..max. Example: t 3, min 1, max 3 gives PingPong(3, 2) = 1, so the result is 2.
        /// </summary>
        private float PingPong(float t, float min, float max)
        {
            return Mathf.PingPong(t, max - min) + min;
        }

        /// <summary>
        /// Scales both the target and the easing speed by day phase. Dusk and Dawn use 70% (dim) or
        /// 120% (boost) of the target at 1.5x speed, and Evening and Night use 50% or 150% at 1.8x
        /// speed. Example: target 1, speed 2, Night, NightDim gives target 0.5 and a fraction of
        /// 3.6 * deltaTime.
        /// </summary>
        private void Brightness(float pTarget)
        {
            // Get the current value of the material properties in the renderer.
            var brightness = GSMaterial.GetFloat("_Brightness");
            // Every branch below assigns this, so the starting 0 is never used in the Lerp.
            var _TransitionsSpeed = 0f;
            // Dim
            if (NightDim)
            {
                if (dayPhase == EGPreset.DayPhases.Dusk || dayPhase == EGPreset.DayPhases.Dawn)
                {
                    // from 100 to 70
                    pTarget = pTarget / 100 * 70;
                    _TransitionsSpeed = EGCS.TransitionsSpeed / 100 * 150;
                }
                else if (dayPhase == EGPreset.DayPhases.Evening || dayPhase == EGPreset.DayPhases.Night)
                {
                    // from 100 to 50
                    pTarget = pTarget / 100 * 50;
                    _TransitionsSpeed = EGCS.TransitionsSpeed / 100 * 180;
                }
                else
                {
                    _TransitionsSpeed = EGCS.TransitionsSpeed;
                }
            }
            // Boost
            else if (NightBoost)
            {
                if (dayPhase == EGPreset.DayPhases.Dusk || dayPhase == EGPreset.DayPhases.Dawn)
                {
                    // from 100 to 120
                    pTarget = pTarget / 100 * 120;
                    _TransitionsSpeed = EGCS.TransitionsSpeed / 100 * 150;
                }
                else if (dayPhase == EGPreset.DayPhases.Evening || dayPhase == EGPreset.DayPhases.Night)
                {
                    // from 100 to 150
                    pTarget = pTarget / 100 * 150;
                    _TransitionsSpeed = EGCS.TransitionsSpeed / 100 * 180;
                }
                else
                {
                    _TransitionsSpeed = EGCS.TransitionsSpeed;
                }
            }
            else
            {
                _TransitionsSpeed = EGCS.TransitionsSpeed;
            }
            // Lerp the brightness towards the target.
            var value = Mathf.Lerp(brightness, pTarget, _TransitionsSpeed * Time.deltaTime);

            if (GSMaterial.GetFloat("_Brightness") < 0)
            {
                GSMaterial.SetFloat("_Brightness", 0);
            }

            GSMaterial.SetFloat("_Brightness", value);
        }

        // Checks if a material has been assigned to the GSMaterial var, if not, it creates a copy.
        private void SetMaterialAndActive()
        {
            // When a material was assigned in the Inspector, that material itself receives every
            // Set call here and in the update methods. Otherwise a new Material copied from the
            // renderer's shared material is used, and UpdateCloudsByType later assigns it back as
            // the shared material.
            if (GSMaterial == null)
            {
                GSMaterial = new Material(GetComponent<Renderer>().sharedMaterial);
            }

            if (type == EGEnumerations.GSphereTypes.Cloud)
            {
                if (subType == EGEnumerations.GSphereSubTypes.Overcast)
                {
                    // Overcast writes only the _Tex texture and no tiling. Horizon and Top write
                    // _MainTex plus tiling, offset and Perlin settings.
                    GSMaterial.SetTexture("_Tex", EGCS.GS1Texture);

                    if (_colorMode == EGEnumerations.GSColorModes.Fix)
                        GSMaterial.SetColor("_Tint", EGCS.GS1Color);

                    IsActive = EGCS.GS1IsActive;
                }
                else if (subType == EGEnumerations.GSphereSubTypes.Horizon)
                {
                    GSMaterial.SetTexture("_MainTex", EGCS.GS2Texture);
                    GSMaterial.mainTextureScale = new Vector2(EGCS.GS2Tile_X, EGCS.GS2Tile_Y);
                    GSMaterial.mainTextureOffset = new Vector2(EGCS.GS2Offset_X, EGCS.GS2Offset_Y);
                    // The Perlin noise texture gets the same tiling as the main texture, so the
                    // noise lines up with the cloud texture.
                    GSMaterial.SetTextureScale("_PerlinTex", new Vector2(EGCS.GS2Tile_X, EGCS.GS2Tile_Y));
                    GSMaterial.SetFloat("_Speed", EGCS.GS2PerlinSpeed);
                    GSMaterial.SetFloat("_Scale", EGCS.GS2PerlinScale);
                    GSMaterial.SetFloat("_Brightness", EGCS.GS2MaxBrightness);
                    GSMaterial.SetColor("_Tint", EGCS.GS2Color);

                    // set new shader
                    if (EGCS.GS2ShaderType == EGEnumerations.GSShaderTypes.Default)
                    {
                        // Shader.Find finds only shaders available in the build. A GS2ShaderType
                        // other than these three leaves the current shader in place.
                        GSMaterial.shader = Shader.Find("EnvironmentGator/Clouds/GSphere_Perlin");
                    }
                    // set new shader, Lighter version
                    if (EGCS.GS2ShaderType == EGEnumerations.GSShaderTypes.Lighter)
                    {
                        GSMaterial.shader = Shader.Find("EnvironmentGator/Clouds/GSphere_Perlin_Lighter");
                    }
                    // set new shader, Darker version
                    if (EGCS.GS2ShaderType == EGEnumerations.GSShaderTypes.Darker)
                    {
                        GSMaterial.shader = Shader.Find("EnvironmentGator/Clouds/GSphere_Perlin_Darker");
                    }

                    if (_colorMode == EGEnumerations.GSColorModes.Fix)
                        GSMaterial.SetColor("_Tint", EGCS.GS2Color);

                    // IsActive changes only for the three Cloud sub types handled here; in every
                    // other case it keeps its serialized value.
                    IsActive = EGCS.GS2IsActive;
                }
                else if (subType == EGEnumerations.GSphereSubTypes.Top)
                {
                    GSMaterial.SetTexture("_MainTex", EGCS.GS3Texture);
                    GSMaterial.mainTextureScale = new Vector2(EGCS.GS3Tile_X, EGCS.GS3Tile_Y);
                    GSMaterial.mainTextureOffset = new Vector2(EGCS.GS3Offset_X, EGCS.GS3Offset_Y);
                    GSMaterial.SetTextureScale("_PerlinTex", new Vector2(EGCS.GS3Tile_X, EGCS.GS3Tile_Y));
                    GSMaterial.SetFloat("_Speed", EGCS.GS3PerlinSpeed);
                    GSMaterial.SetFloat("_Scale", EGCS.GS3PerlinScale);
                    GSMaterial.SetFloat("_Brightness", EGCS.GS3MaxBrightness);
                    GSMaterial.SetColor("_Tint", EGCS.GS3Color);

                    if (_colorMode == EGEnumerations.GSColorModes.Fix)
                        GSMaterial.SetColor("_Tint", EGCS.GS3Color);


                    IsActive = EGCS.GS3IsActive;
                }
            }
        }

        private void RotateGS()
        {
            // When the shader has a _Rotation property, it advances by 0.2 per second; otherwise
            // the transform turns about world up by 0.12 degrees per second.
            if (GSMaterial.HasProperty("_Rotation"))
            {
                var rotation = GSMaterial.GetFloat("_Rotation");
                rotation += 2f / 10 * Time.deltaTime;
                GSMaterial.SetFloat("_Rotation", rotation);
            }
            else
            {
                // Rotate around itself
                myTransform.Rotate(Vector3.up, 1.2f / 10 * Time.deltaTime);
            }
        }
        #endregion

        #region GETTERS & SETTERS
        /// <summary>
        /// Reads and writes the material property directly, so GSMaterial must exist, as it does
        /// once Init has run.
        /// </summary>
        public float FadeDistance
        {
            get
            {
                return GSMaterial.GetFloat("_FadeDistance");
            }
            set
            {
                GSMaterial.SetFloat("_FadeDistance", value);
            }
        }

        public EGEnumerations.GSColorModes ColorMode
        {
            get
            {
                return _colorMode;
            }
            set
            {
                _colorMode = value;
            }
        }
        #endregion
    }
}
#endregion
