/*
 * Drives day-cycle visuals from the loaded preset's AnimationCurves and lets an editor tool
 * rewrite those curves' keys. InitLogics rebuilds the sun/moon rotation curve and, outside
 * EditMode, snaps sun, moon, star field, ambient, skybox and camera image-effect values to each
 * curve's value at Owner.TimeModule.TimeRampModifierUniversal. MUpdate evaluates the same curves
 * but eases toward the targets with lerps scaled by Time.deltaTime. Most light values are cut by
 * the current weather's LightsModifier, read as a percentage. The non-runtime image-effect pass
 * fetches the effect components from the first camera into the serialized holders that the runtime
 * pass then writes to without fetching again. The editing half keeps a fixed-order list of 22
 * preset curves, inserts or replaces keys near a given time, sets constant or ranged values,
 * regenerates default keys from the dawn and dusk times, and forces curve ends to times 0 and 1
 * with matching values.
 */
using System.Collections.Generic;
using System.Text;
using DalvoDor.EGSystem.Enumerations;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
namespace DalvoDor.EGSystem
{
    /// <summary>
    /// Serializable so the image-effect holders marked SerializeField below are stored with the
    /// module; the curves themselves live on the preset (MLoadedPreset), not on this class.
    /// </summary>
    [System.Serializable]
    public class EGCurvesModule : EGModule
    {
        /// <summary>
        /// Stays null until FillCurvesList runs; after that it holds references to the preset's own
        /// curve objects, so edits through the list change the preset directly.
        /// </summary>
        private List<AnimationCurve> _curvesList;
        /// <summary>
        /// Exposes the list in the fixed order FillCurvesList builds, so any caller that picks a
        /// curve by index depends on that order.
        /// </summary>
        public List<AnimationCurve> CurvesList {
            get {
                return _curvesList;
            }
        }
        /// <summary>
        /// Scratch minimum distance used by the key search in EditCurve and EditCurveSetRange; it
        /// starts at 1.0, the full span of normalized curve time, and both methods put it back to
        /// 1.0 after an edit so the next search starts fresh.
        /// </summary>
        private float curveKeyMinorDiff = 1.0F;
        /// <summary>
        /// Index of the key closest in time to the new key, found by the last search; it is only
        /// read right after the search that sets it.
        /// </summary>
        private int curveSelectedKeyIndex;

        #region ImageEffects Holders
        /// <summary>
        /// Filled by the non-runtime pass of CameraImageFxs from Owner.Cameras[0]; the runtime pass
        /// writes to these holders without checking or fetching them again.
        /// </summary>
        [SerializeField] SunShafts sunShafts;
        [SerializeField] Tonemapping toneMapping;
        [SerializeField] PGlobalFog globalFog;
        [SerializeField] Bloom m_Bloom;
        #endregion

        #region Editor
        /// <summary>
        /// Registers the module's name, id, description, type and revision each time Unity enables
        /// the object; the icon is passed as null.
        /// </summary>
        public void OnEnable() {

            
            // The description text comes from BuildDescription, so changing the help text only
            // needs edits there.
            InitModuleInfos ("Curves", 2, null, BuildDescription(), ModuleType.Advanced, 1.1F);

        }

        /// <summary>
        /// Adds nothing to the base behaviour; it forwards every argument unchanged to
        /// EGModule.InitModuleInfos.
        /// </summary>
        public override void InitModuleInfos(string pName, int pID, Sprite pIcon, string pDescription, ModuleType mType,float ScriptRevisionNumber)
        {
            base.InitModuleInfos(pName, pID, pIcon, pDescription, mType,ScriptRevisionNumber);

        }
        #endregion

        #region OverRides

        /// <summary>
        /// Builds the multi-line help text that OnEnable passes as the module description; it sets
        /// out the edit workflow that EditCurve, EditCurveSetConstant, EditCurveSetRange and
        /// ValidateAllCurves carry out.
        /// </summary>
        string BuildDescription() {

            StringBuilder SB = new StringBuilder();

            SB.AppendLine("This module allows to edit all the parameters/values that are set using Curves.\n");
            SB.AppendLine("Workflow ( standard ):\n");

            SB.AppendLine("- Select a spot-in-time using the DayPhase toggles or the TimeBar");
            SB.AppendLine("- Select the curve to Edit");
            SB.AppendLine("- Edit the value using the slider or directly by clicking the curve display and\n  entering the values manually ( this option doesn´t need the next \"store\" step ).");
            SB.AppendLine("- Store the value as Key, Constant or Range.\n ( Just click the \"Done\" btn if you don´t want to apply the changes ).");
            SB.AppendLine("- Exit edit mode by clicking the \"Done\" button.");
            // This step matches ValidateAllCurves, which moves each curve's first key to time 0
            // and its last key to time 1.
            SB.AppendLine("- Click Validate All Curves button.\n ( only needed if you have edited the first or last key of the Curve ).");

            return SB.ToString ();

        }

        #endregion
        /// <summary>
        /// Runs after the base module has received its owner, because every curve evaluation below
        /// reads Owner.TimeModule and Owner.CelestialBodiesModule.
        /// </summary>
        public override void InitLogics(EGEngine pOwner)
        {
            base.InitLogics(pOwner);

            // Rebuilt on every initialization so the rotation curve follows the current dawn and
            // dusk key times instead of whatever the preset stored.
            GenerateSunMoonRotCurves();
            
            // Outside EditMode each subsystem is called with false, which assigns the curve values
            // at once instead of lerping, so the scene starts at the right look for the current
            // time rather than fading in from old values.
            if(!EditMode) {

                CelestialBodies(false);
                Illumination(false);
                Sky();
                Weather(false);
                // Must run at least once with false before MUpdate drives the runtime pass, since
                // only this pass fetches the camera effect components into the holders.
                CameraImageFxs(false);

            }
            
        }
		
        /// <summary>
        /// Per-call update: outside EditMode it evaluates all curves again and moves the live
        /// values toward them with lerp factors scaled by Time.deltaTime, so the transitions do not
        /// depend on frame rate. In EditMode it changes nothing, which leaves the scene values free
        /// for the editor.
        /// </summary>
        public void MUpdate () {

            if(!EditMode) {

                CelestialBodies(true);
                Illumination(true);
                Sky();
                Weather(true);
                CameraImageFxs(true);

            }

        }

        /// <summary>
        /// Last computed sun target after the weather reduction; shared by both passes of
        /// CelestialBodies.
        /// </summary>
        float _sunLightIntensityNow;
        /// <summary>
        /// Lerp speed per second for sun, moon and ambient intensity; at 60 fps (deltaTime about
        /// 0.0167) the factor is about 0.00167, so each call closes only about 0.17% of the
        /// remaining gap.
        /// </summary>
        float LightsLerpSpeed = 0.1f;
        /// <summary>
        /// Sets sun light, moon light and star-field material intensity from the preset curves at
        /// the current time ramp value. With modeRuntime true it eases toward the targets and
        /// clamps the lights to 0..8; with false it assigns the targets directly.
        /// </summary>
        void CelestialBodies(bool modeRuntime) {

            if (modeRuntime == true) { 

                // The time ramp value is the normalized day position that every curve in this
                // class is sampled at.
                _sunLightIntensityNow = MLoadedPreset.SunLightIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                // LightsModifier is taken as a percentage cut: a curve value of 1.2 with a
                // modifier of 25 gives 1.2 - 0.012 * 25 = 0.9.
                _sunLightIntensityNow -= ((_sunLightIntensityNow / 100) * MLoadedPreset.WeatherNow.LightsModifier);
                // Lerps from the light's current intensity, so a sudden weather or curve change
                // fades in over time instead of jumping.
                Owner.CelestialBodiesModule.SunLight.intensity = Mathf.Lerp(Owner.CelestialBodiesModule.SunLight.intensity, _sunLightIntensityNow, LightsLerpSpeed * Time.deltaTime);

                // The two checks keep the runtime intensity inside 0..8 even when the curve or a
                // modifier over 100 pushes the target out of range.
                if (Owner.CelestialBodiesModule.SunLight.intensity <= 0) {

                    Owner.CelestialBodiesModule.SunLight.intensity = 0;

                }

                if(Owner.CelestialBodiesModule.SunLight.intensity >= 8) {

                    Owner.CelestialBodiesModule.SunLight.intensity = 8;

                }

                // The moon uses the preset's SatLightIntensity curve with the same percentage cut,
                // lerp and clamp as the sun.
                _moonLightIntensityNow = MLoadedPreset.SatLightIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                _moonLightIntensityNow -= ((_moonLightIntensityNow / 100) * MLoadedPreset.WeatherNow.LightsModifier);
                Owner.CelestialBodiesModule.MoonLight.intensity = Mathf.Lerp(Owner.CelestialBodiesModule.MoonLight.intensity, _moonLightIntensityNow, LightsLerpSpeed * Time.deltaTime);

                if (Owner.CelestialBodiesModule.MoonLight.intensity <= 0)
                {
                    Owner.CelestialBodiesModule.MoonLight.intensity = 0;
                }

                if (Owner.CelestialBodiesModule.MoonLight.intensity >= 8)
                {

                    Owner.CelestialBodiesModule.MoonLight.intensity = 8;

                }

                // The star field reads its current value back from the material's _Multiplier, so
                // the material is the only store of the live value between calls.
                _starsFieldMultiplierNow = MLoadedPreset.StarsFieldMultiplier.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                // Weather is matched by name: "Clear" keeps the full curve value, "PartlyCloudy"
                // uses 50% of it, and any other name uses 5%.
                if (Owner.WeatherModule.MLoadedPreset.WeatherNow.Name == "Clear")
                {

                    // The lerp factor here is 1 * Time.deltaTime, ten times faster than the
                    // lights; at 60 fps it moves about 1.7% of the gap per call.
                    _starsFieldMultiplierNow = Mathf.Lerp(Owner.CelestialBodiesModule.StarsFieldMat.GetFloat("_Multiplier"), _starsFieldMultiplierNow, 1 * Time.deltaTime);

                } else if (Owner.WeatherModule.MLoadedPreset.WeatherNow.Name == "PartlyCloudy")
                {

                    // Example: a curve value of 2 gives a target of (2 / 100) * 50 = 1 under
                    // partly cloudy weather.
                    _starsFieldMultiplierNow = Mathf.Lerp(Owner.CelestialBodiesModule.StarsFieldMat.GetFloat("_Multiplier"), (_starsFieldMultiplierNow / 100) * 50, 1 * Time.deltaTime);

                } else
                {

                    // Example: a curve value of 2 gives a target of (2 / 100) * 5 = 0.1 for any
                    // weather name other than the two above.
                    _starsFieldMultiplierNow = Mathf.Lerp(Owner.CelestialBodiesModule.StarsFieldMat.GetFloat("_Multiplier"), (_starsFieldMultiplierNow / 100) * 5, 1 * Time.deltaTime);

                }

                // Only a lower bound is applied to the star field; unlike the lights there is no
                // upper clamp.
                if (_starsFieldMultiplierNow <= 0)
                {

                    _starsFieldMultiplierNow = 0;

                }

                // Written back every call, which is also what the next call reads as its lerp
                // start.
                Owner.CelestialBodiesModule.StarsFieldMat.SetFloat("_Multiplier", _starsFieldMultiplierNow);

            } else if (modeRuntime == false)
            {

                // Immediate pass: same curve sampling and weather cut as the runtime path, but the
                // result is assigned straight to the light with no lerp and no 0..8 clamp.
                _sunLightIntensityNow = MLoadedPreset.SunLightIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                _sunLightIntensityNow -= ((_sunLightIntensityNow / 100) * MLoadedPreset.WeatherNow.LightsModifier);
                Owner.CelestialBodiesModule.SunLight.intensity = _sunLightIntensityNow;

                _moonLightIntensityNow = MLoadedPreset.SatLightIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                _moonLightIntensityNow -= ((_moonLightIntensityNow / 100) * MLoadedPreset.WeatherNow.LightsModifier);
                Owner.CelestialBodiesModule.MoonLight.intensity = _moonLightIntensityNow;

                // Uses the same weather-name rule as the runtime pass (100%, 50% or 5% of the
                // curve) but applies the target directly.
                if (Owner.WeatherModule.MLoadedPreset.WeatherNow.Name == "Clear")
                {

                    _starsFieldMultiplierNow = MLoadedPreset.StarsFieldMultiplier.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                }
                else if (Owner.WeatherModule.MLoadedPreset.WeatherNow.Name == "PartlyCloudy")
                {

                    _starsFieldMultiplierNow = (MLoadedPreset.StarsFieldMultiplier.Evaluate(Owner.TimeModule.TimeRampModifierUniversal) / 100) * 50;

                }
                else
                {

                    _starsFieldMultiplierNow = (MLoadedPreset.StarsFieldMultiplier.Evaluate(Owner.TimeModule.TimeRampModifierUniversal) / 100) * 5;

                }

                if (_starsFieldMultiplierNow <= 0)
                {

                    _starsFieldMultiplierNow = 0;

                }

                Owner.CelestialBodiesModule.StarsFieldMat.SetFloat("_Multiplier", _starsFieldMultiplierNow);

            }

        }
        /// <summary>
        /// Last computed ambient target after the weather reduction.
        /// </summary>
        float _ambientLightIntensityNow;
        /// <summary>
        /// Drives RenderSettings.ambientIntensity from the AmbientLightIntensity curve, lerped in
        /// runtime mode and assigned directly otherwise; both passes clamp the result to 0..8.
        /// </summary>
        void Illumination(bool modeRuntime) {

            if (modeRuntime == true) {

                // Only the Skybox ambient mode is driven; in any other ambient mode this method
                // leaves RenderSettings untouched.
                if (RenderSettings.ambientMode == UnityEngine.Rendering.AmbientMode.Skybox)
                {
                    
                    _ambientLightIntensityNow = MLoadedPreset.AmbientLightIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                    _ambientLightIntensityNow -= ((_ambientLightIntensityNow / 100) * MLoadedPreset.WeatherNow.LightsModifier);
                    // Uses the same LightsLerpSpeed as the sun and moon, so all three fade at the
                    // same rate.
                    RenderSettings.ambientIntensity = Mathf.Lerp(RenderSettings.ambientIntensity, _ambientLightIntensityNow, LightsLerpSpeed * Time.deltaTime);

                    if (RenderSettings.ambientIntensity >= 8) {

                        RenderSettings.ambientIntensity = 8;

                    }

                    if (RenderSettings.ambientIntensity <= 0) {

                        RenderSettings.ambientIntensity = 0;

                    }

                }

            } else if(modeRuntime == false) {

                if (RenderSettings.ambientMode == UnityEngine.Rendering.AmbientMode.Skybox)
                {

                    _ambientLightIntensityNow = MLoadedPreset.AmbientLightIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                    _ambientLightIntensityNow -= ((_ambientLightIntensityNow / 100) * MLoadedPreset.WeatherNow.LightsModifier);
                    RenderSettings.ambientIntensity = _ambientLightIntensityNow;

                    if (RenderSettings.ambientIntensity >= 8)
                    {

                        RenderSettings.ambientIntensity = 8;

                    }

                    if (RenderSettings.ambientIntensity <= 0)
                    {

                        RenderSettings.ambientIntensity = 0;

                    }

                }

            }

        }

        /// <summary>
        /// Pushes curve values into the current skybox material by the property names each skybox
        /// mode uses; it has no runtime or immediate split, so values are always set directly.
        /// Nothing happens when RenderSettings.skybox is null.
        /// </summary>
        void Sky() {

            if (RenderSettings.skybox != null ) {

                // The non-experimental modes share _Exposure, and each adds its own blend or
                // thickness property on top.
                if(MLoadedPreset.SkyBoxMode != EGPreset.SkyBoxModes.Experimental) {

                    // Procedural mode drives only _AtmosphereThickness from the AtmosThickness
                    // curve.
                    if (MLoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Procedural)
                    {

                        RenderSettings.skybox.SetFloat("_AtmosphereThickness", MLoadedPreset.AtmosThickness.Evaluate(Owner.TimeModule.TimeRampModifierUniversal));

                    }

                    // Two-cubemap blending drives _Blend from SkyboxBlendAB; the three-cubemap
                    // mode below also drives _BlendC from SkyboxBlendC.
                    if (MLoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Blend2CubeMaps)
                    {

                        RenderSettings.skybox.SetFloat("_Blend", MLoadedPreset.SkyboxBlendAB.Evaluate(Owner.TimeModule.TimeRampModifierUniversal));

                    }

                    if (MLoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Blend3CubeMaps)
                    {

                        RenderSettings.skybox.SetFloat("_Blend", MLoadedPreset.SkyboxBlendAB.Evaluate(Owner.TimeModule.TimeRampModifierUniversal));
                        RenderSettings.skybox.SetFloat("_BlendC", MLoadedPreset.SkyboxBlendC.Evaluate(Owner.TimeModule.TimeRampModifierUniversal));

                    }

                    RenderSettings.skybox.SetFloat("_Exposure", MLoadedPreset.SkyExposure.Evaluate(Owner.TimeModule.TimeRampModifierUniversal));

                }

                // Experimental mode uses a separate set of shader properties and does not set
                // _Exposure.
                if (MLoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Experimental)
                {

                    RenderSettings.skybox.SetFloat("_SkyIntensity", MLoadedPreset._SkyIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal));
                    RenderSettings.skybox.SetFloat("_SkyExponent1", MLoadedPreset._SkyExponent1.Evaluate(Owner.TimeModule.TimeRampModifierUniversal));

                    // The sun intensity here is the preset's plain SunIntensity float, not a
                    // curve, reduced by the weather percentage: 2 with a modifier of 40 gives 1.2.
                    _sunIntensityNow = MLoadedPreset.SunIntensity;
                    _sunIntensityNow -= ((_sunIntensityNow / 100)* MLoadedPreset.WeatherNow.LightsModifier);


                    // Only a lower bound of 0 is applied, so a modifier above 100 yields 0 rather
                    // than a negative intensity.
                    if(_sunIntensityNow <= 0) {

                        _sunIntensityNow = 0;

                    }

                    RenderSettings.skybox.SetFloat("_SunIntensity", _sunIntensityNow);

                    if (MLoadedPreset.EGSkyBoxType == EGEnumerations.EGSkyBoxTypes.Advanced) {



                    }

                }

            }

        }

        /// <summary>
        /// Applies the preset's image-effect curves to sun shafts, tonemapping, global fog and
        /// bloom, each only when its preset flag is on. The immediate pass fetches each component
        /// from Owner.Cameras[0] into the holder fields and sets values directly; the runtime pass
        /// reuses those holders, sets the shaft, tonemapping and bloom values directly and lerps
        /// only the fog values.
        /// </summary>
        void CameraImageFxs(bool modeRuntime) {

            if (modeRuntime == true) {

                // Height and density hold the fog's current values as the lerp starts.
                float Height;
                float density;

                //sunShafts fxs dinamic range
                if (MLoadedPreset.SunShaftsOn == true)
                {

                    // Sun shaft values are set straight from the curves even in runtime mode; only
                    // the fog parameters are smoothed.
                    sunShafts.sunShaftIntensity = MLoadedPreset.SunShaftIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                    sunShafts.sunShaftBlurRadius = MLoadedPreset.SunShaftBlurRadius.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                    sunShafts.maxRadius = MLoadedPreset.MaxRadius.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                }

                if (MLoadedPreset.ToneMappingOn == true)
                {

                    toneMapping.middleGrey = MLoadedPreset.MiddleGrey.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                }

                // The fog height target is the curve value times the weather's GFogHeight factor,
                // while density comes only from the weather with no curve.
                if (MLoadedPreset.GlobalFogOn == true)
                {

                    Height = globalFog.GFogHeight;
                    density = globalFog.heightDensity;

                    // The factor 0.04 * deltaTime is slow: about 0.067% of the gap per call at 60
                    // fps, so fog height and density drift gradually after a weather change.
                    globalFog.GFogHeight = Mathf.Lerp(Height, MLoadedPreset.GFogHeight.Evaluate(Owner.TimeModule.TimeRampModifierUniversal) * MLoadedPreset.WeatherNow.GFogHeight, 0.04F * Time.deltaTime);
                    globalFog.heightDensity = Mathf.Lerp(density, MLoadedPreset.WeatherNow.GFogDensity, 0.04F * Time.deltaTime);

                    if (globalFog.Advanced != null)
                    {

                        // The fog world scale follows the scene's WorldRadius or the first
                        // camera's far clip plane depending on the scale mode; any other mode
                        // leaves WorldScale as it is.
                        if (Owner.LoadedPreset.GlobalFogScaleMode == EGEnumerations.GlobalFogScaleMode.ToWorldScale)
                        {

                            globalFog.Advanced.WorldScale = Owner.SceneModule.WorldRadius;

                        }
                        else
                        {
                        
                            if (Owner.LoadedPreset.GlobalFogScaleMode == EGEnumerations.GlobalFogScaleMode.ToCamera)
                            {

                                globalFog.Advanced.WorldScale = Owner.Cameras[0].farClipPlane;

                            }

                        }

                        // Scattering size comes only from the weather and uses the same slow 0.04
                        // factor as height and density.
                        float _gfogScattSize = globalFog.Advanced.ScatteringSize;
                        globalFog.Advanced.ScatteringSize = Mathf.Lerp(_gfogScattSize, MLoadedPreset.WeatherNow.GFogScattSize, 0.04F * Time.deltaTime);

                        float _gfogContrast = globalFog.Advanced.contrast;
                        // Contrast is the curve value times the weather's contrast factor; it and
                        // turbidity use 0.5 * deltaTime, which is about 12 times faster than the
                        // other fog values.
                        globalFog.Advanced.contrast = Mathf.Lerp(_gfogContrast, MLoadedPreset.GFogContrast.Evaluate(Owner.TimeModule.TimeRampModifierUniversal) * MLoadedPreset.WeatherNow.GFogContrast, 0.5F * Time.deltaTime);

                        float _gfogTurbidity = globalFog.Advanced.Turbidity;
                        globalFog.Advanced.Turbidity = Mathf.Lerp(_gfogTurbidity, MLoadedPreset.GFogTurbidity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal), 0.5F * Time.deltaTime);

                    }

                }

                // Bloom values follow the curves directly with no lerp, like the shafts and
                // tonemapping.
                if(MLoadedPreset.BloomOn == true) {

                    m_Bloom.bloomIntensity = MLoadedPreset.BloomIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                    m_Bloom.sepBlurSpread = MLoadedPreset.SepBlurSpread.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                }

            } else if (modeRuntime == false) {

                // Without a first camera the immediate pass stops here, so no holder is filled and
                // no effect is set.
                if (Owner.Cameras.Count == 0)
                {

                    return;

                }

                // A destroyed or missing first camera is also a reason to stop before any
                // GetComponent call.
                if (Owner.Cameras[0] == null)
                {

                    return;

                }

                //sunShafts fxs dinamic range
                if (MLoadedPreset.SunShaftsOn == true && Owner.Cameras[0].GetComponent<SunShafts>())
                {

                    // Storing the fetched component is what lets the runtime pass use the holder
                    // without its own lookup.
                    sunShafts = Owner.Cameras[0].GetComponent<SunShafts>();
                    sunShafts.sunShaftIntensity = MLoadedPreset.SunShaftIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                    sunShafts.sunShaftBlurRadius = MLoadedPreset.SunShaftBlurRadius.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                    sunShafts.maxRadius = MLoadedPreset.MaxRadius.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                }

                if (MLoadedPreset.ToneMappingOn == true && Owner.Cameras[0].GetComponent<Tonemapping>())
                {

                    toneMapping = Owner.Cameras[0].GetComponent<Tonemapping>();
                    toneMapping.middleGrey = MLoadedPreset.MiddleGrey.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                }

                if (MLoadedPreset.GlobalFogOn == true && Owner.Cameras[0].GetComponent<PGlobalFog>())
                {

                    globalFog = Owner.Cameras[0].GetComponent<PGlobalFog>();

                    // Same targets as the runtime fog branch, assigned at once so the first frame
                    // already shows the fog for the current time and weather.
                    globalFog.GFogHeight = MLoadedPreset.GFogHeight.Evaluate(Owner.TimeModule.TimeRampModifierUniversal) * MLoadedPreset.WeatherNow.GFogHeight;
                    globalFog.heightDensity = MLoadedPreset.WeatherNow.GFogDensity;

                    if (globalFog.Advanced != null)
                    {

                        if (Owner.LoadedPreset.GlobalFogScaleMode == EGEnumerations.GlobalFogScaleMode.ToWorldScale)
                        {

                            globalFog.Advanced.WorldScale = Owner.SceneModule.WorldRadius;

                        }
                        else
                        {
                        
                            if (Owner.LoadedPreset.GlobalFogScaleMode == EGEnumerations.GlobalFogScaleMode.ToCamera)
                            {

                                globalFog.Advanced.WorldScale = Owner.Cameras[0].farClipPlane;

                            }

                        }

                        // Scatter size, contrast and turbidity are taken directly here, giving the
                        // runtime lerps their starting values.
                        globalFog.Advanced.ScatteringSize = MLoadedPreset.WeatherNow.GFogScattSize;

                        globalFog.Advanced.contrast = MLoadedPreset.GFogContrast.Evaluate(Owner.TimeModule.TimeRampModifierUniversal) * MLoadedPreset.WeatherNow.GFogContrast;
                        globalFog.Advanced.Turbidity = MLoadedPreset.GFogTurbidity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                    }

                }

                if (MLoadedPreset.BloomOn == true && Owner.Cameras[0].GetComponent<Bloom>())
                {

                    m_Bloom = Owner.Cameras[0].GetComponent<Bloom>();
                    m_Bloom.bloomIntensity = MLoadedPreset.BloomIntensity.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);
                    m_Bloom.sepBlurSpread = MLoadedPreset.SepBlurSpread.Evaluate(Owner.TimeModule.TimeRampModifierUniversal);

                }

            }

        }
        #region Universal

        float _starsFieldMultiplierNow;

        float _starsFieldAttenPercentage;
        float _sunIntensityNow;
        float _moonLightIntensityNow;

        void Weather(bool modeRuntime) {

            if (modeRuntime == true) {

            } else if (modeRuntime == false) {



            }

        }
        #endregion

        #region Curves Functionality
        /// <summary>
        /// Regenerates default keys for a group of preset curves chosen by pFilter ("All", "Sky",
        /// "SunMoon", "StarsFieldMulti", "ImageFXs" or "GlobalFog"), then refreshes the curve list.
        /// An unmatched filter changes no curve but still refreshes the list.
        /// </summary>
        public void InitializeCurves(string pFilter) {

            // "All" also rebuilds the sun rotation curve and resets the three free curves and the
            // second skybox blend to the "Default" shape.
            if (pFilter == "All")
            {

                GenerateSunMoonRotCurves();

                // The second argument to GenerateKeyFrames must match the key count of that
                // filter's branch, which is 7 for most curves, 2 for SatLight, 3 for
                // AtmosThickness, 4 for the star field and 5 for the sky and bloom curves.
                MLoadedPreset.SunLightIntensity.keys = GenerateKeyFrames("SunLight", 7);
                MLoadedPreset.SatLightIntensity.keys = GenerateKeyFrames("SatLight", 2);

                MLoadedPreset.AmbientLightIntensity.keys = GenerateKeyFrames("AmbientLightIntensity", 7);

                MLoadedPreset.SkyExposure.keys = GenerateKeyFrames("SkyExposure", 7);

                MLoadedPreset.AtmosThickness.keys = GenerateKeyFrames("AtmosThickness", 3);

                MLoadedPreset._SkyIntensity.keys = GenerateKeyFrames("SkyIntensity", 5);
                MLoadedPreset._SkyExponent1.keys = GenerateKeyFrames("SkyExponent1", 5);

                MLoadedPreset.StarsFieldMultiplier.keys = GenerateKeyFrames("StarsFieldMulti", 4);

                MLoadedPreset.SkyboxBlendAB.keys = GenerateKeyFrames("BlendAB", 7);
                MLoadedPreset.SkyboxBlendC.keys = GenerateKeyFrames("Default", 7);

                MLoadedPreset.GFogHeight.keys = GenerateKeyFrames("Height", 7);

                MLoadedPreset.GFogContrast.keys = GenerateKeyFrames("Contrast", 7);

                MLoadedPreset.GFogTurbidity.keys = GenerateKeyFrames("Turbidity", 7);

                MLoadedPreset.FreeCurve_3.keys = GenerateKeyFrames("Default", 7);
                MLoadedPreset.FreeCurve_1.keys = GenerateKeyFrames("Default", 7);
                MLoadedPreset.FreeCurve_2.keys = GenerateKeyFrames("Default", 7);

                MLoadedPreset.BloomIntensity.keys = GenerateKeyFrames("BloomIntensity", 5);

                MLoadedPreset.SepBlurSpread.keys = GenerateKeyFrames("SepBlurSpread", 5);

                MLoadedPreset.SunShaftIntensity.keys = GenerateKeyFrames("SunShaftIntensity", 7);
                MLoadedPreset.SunShaftBlurRadius.keys = GenerateKeyFrames("SunShaftBlurRadius", 7);
                MLoadedPreset.MaxRadius.keys = GenerateKeyFrames("MaxRadius", 7);
                MLoadedPreset.MiddleGrey.keys = GenerateKeyFrames("MiddleGrey", 7);

            }

            // The subset filters rewrite only the curves they name; for example "Sky" leaves
            // SkyboxBlendC, _SkyIntensity and _SkyExponent1 unchanged.
            if (pFilter == "Sky")
            {

                MLoadedPreset.SkyExposure.keys = GenerateKeyFrames("SkyExposure", 7);

                MLoadedPreset.AtmosThickness.keys = GenerateKeyFrames("AtmosThickness", 3);

                MLoadedPreset.SkyboxBlendAB.keys = GenerateKeyFrames("BlendAB", 7);

            }

            if (pFilter == "SunMoon")
            {

                MLoadedPreset.SunLightIntensity.keys = GenerateKeyFrames("SunLight", 7);
                MLoadedPreset.SatLightIntensity.keys = GenerateKeyFrames("SatLight", 2);

                MLoadedPreset.StarsFieldMultiplier.keys = GenerateKeyFrames("StarsFieldMulti", 4);

            }

            if (pFilter == "StarsFieldMulti")
            {

                MLoadedPreset.StarsFieldMultiplier.keys = GenerateKeyFrames("StarsFieldMulti", 4);

            }

            if (pFilter == "ImageFXs")
            {

                MLoadedPreset.SunShaftIntensity.keys = GenerateKeyFrames("SunShaftIntensity", 7);
                MLoadedPreset.SunShaftBlurRadius.keys = GenerateKeyFrames("SunShaftBlurRadius", 7);
                MLoadedPreset.BloomIntensity.keys = GenerateKeyFrames("BloomIntensity", 5);
                MLoadedPreset.SepBlurSpread.keys = GenerateKeyFrames("SepBlurSpread", 5);

                MLoadedPreset.MaxRadius.keys = GenerateKeyFrames("MaxRadius", 7);
                MLoadedPreset.MiddleGrey.keys = GenerateKeyFrames("MiddleGrey", 7);

            }

            if (pFilter == "GlobalFog") {

                MLoadedPreset.GFogHeight.keys = GenerateKeyFrames("Height", 7);
                MLoadedPreset.GFogContrast.keys = GenerateKeyFrames("Contrast", 7);
                MLoadedPreset.GFogTurbidity.keys = GenerateKeyFrames("Turbidity", 7);

            }

            // Run after every filter so CurvesList always points at the preset's current curve
            // objects.
            FillCurvesList();

        }

        /// <summary>
        /// Rebuilds the list of 22 editable curves from the loaded preset in a fixed order. The
        /// list holds references, not copies of keys, so the edit methods below change the preset's
        /// curves through it.
        /// </summary>
        public void FillCurvesList()
        {

            // Created on first use; later calls reuse the same list object so existing references
            // to CurvesList stay valid.
            if (_curvesList == null)
            {

                _curvesList = new List<AnimationCurve>();

            }
            // Cleared before refilling so repeated calls never add the same curve twice.
            _curvesList.Clear();

            // Order: sun, moon, ambient, sky exposure, atmosphere, star field, two skybox blends,
            // three fog curves, two experimental sky curves, three free curves, two bloom curves,
            // then three sun shaft values and middle grey; SunRotationCurve is not part of the
            // list.
            _curvesList.Add(MLoadedPreset.SunLightIntensity);
            _curvesList.Add(MLoadedPreset.SatLightIntensity);

            _curvesList.Add(MLoadedPreset.AmbientLightIntensity);

            _curvesList.Add(MLoadedPreset.SkyExposure);

            _curvesList.Add(MLoadedPreset.AtmosThickness);

            _curvesList.Add(MLoadedPreset.StarsFieldMultiplier);

            _curvesList.Add(MLoadedPreset.SkyboxBlendAB);
            _curvesList.Add(MLoadedPreset.SkyboxBlendC);

            _curvesList.Add(MLoadedPreset.GFogHeight);

            _curvesList.Add(MLoadedPreset.GFogContrast);

            _curvesList.Add(MLoadedPreset.GFogTurbidity);

            _curvesList.Add(MLoadedPreset._SkyIntensity);
            _curvesList.Add(MLoadedPreset._SkyExponent1);
            _curvesList.Add(MLoadedPreset.FreeCurve_1);
            _curvesList.Add(MLoadedPreset.FreeCurve_2);
            _curvesList.Add(MLoadedPreset.FreeCurve_3);

            _curvesList.Add(MLoadedPreset.BloomIntensity);

            _curvesList.Add(MLoadedPreset.SepBlurSpread);

            _curvesList.Add(MLoadedPreset.SunShaftIntensity);
            _curvesList.Add(MLoadedPreset.SunShaftBlurRadius);
            _curvesList.Add(MLoadedPreset.MaxRadius);
            _curvesList.Add(MLoadedPreset.MiddleGrey);

            // Logs the count (22 with the additions above) only when module debugging is enabled.
            if (Owner.Settings.DebugModules == true)
            {

                Debug.Log("EGCurvesModule -> Curves List Count : " + _curvesList.Count);

            }

        }

        /// <summary>
        /// Puts a key at pKTime with value pKValue into the listed curve that is the same object as
        /// pCurve. If an existing key lies within 0.01 in time, that key is replaced; otherwise a
        /// new key is added. If pCurve is not one of the listed preset curves, nothing is changed.
        /// </summary>
        public void EditCurve(AnimationCurve pCurve, float pKTime, float pKValue)
        {

            
            // Refreshed first so the reference comparison below is made against the preset's
            // current curve objects.
            FillCurvesList();

            // Tangents of 0 make the new key flat where it sits.
            Keyframe newKF = new Keyframe(pKTime, pKValue, 0, 0);
            // Keys closer than this in normalized time count as the same spot and are replaced
            // instead of duplicated.
            float CurveKeyTotalDiff = 0.01F;
            float auxDiff = 0;

            foreach (AnimationCurve cv in _curvesList)
            {
                if (Owner.Settings.DebugModules == true)
                {

                    Debug.Log("EGCurvesModule -> Checking Curves ...");

                }
                // Matching is by object identity, so a copy of a curve with identical keys is not
                // treated as a match.
                if (System.Object.ReferenceEquals(cv, pCurve) == true)
                {
                    if (Owner.Settings.DebugModules == true)
                    {

                        Debug.Log("EGCurvesModule -> Curves Match Found!!");

                    }

                    // Linear scan for the key nearest in time. Example with keys at 0, 0.25 and
                    // 0.5 and a new key at 0.255: the distances are 0.255, 0.005 and 0.245, so
                    // index 1 is selected with a distance of 0.005.
                    for (int i = 0; i < cv.keys.Length; i++)
                    {

                        // A key at exactly the new time matches neither branch below and keeps a
                        // distance of 0, so it is always selected.
                        auxDiff = 0;
                        if (cv.keys[i].time > newKF.time)
                        {

                            auxDiff = cv.keys[i].time - newKF.time;
                            if(Owner.Settings.DebugModules == true) {

                                Debug.Log("EGCurvesModule -> cv.keys[" + i + "].time = " + cv.keys[i].time + "KF Time = " + newKF.time + ". DiffRelative : " + auxDiff);

                            }

                        }
                        else if (cv.keys[i].time < newKF.time)
                        {

                            auxDiff = newKF.time - cv.keys[i].time;
                            if(Owner.Settings.DebugModules == true) {

                                Debug.Log("EGCurvesModule -> cv.keys[" + i + "].time = " + cv.keys[i].time + "KF Time = " + newKF.time + ". DiffRelative : " + auxDiff);
                            
                            }

                        }

                        // Strict less-than keeps the earlier index when two keys are equally far
                        // from the new time.
                        if (auxDiff < curveKeyMinorDiff)
                        {

                            curveKeyMinorDiff = auxDiff;
                            curveSelectedKeyIndex = i;
                            if(Owner.Settings.DebugModules == true) {

                                Debug.Log("EGCurvesModule -> Selected Curve Key Index : " + curveSelectedKeyIndex + ". CurveKeyMinorDiff = " + curveKeyMinorDiff);

                            }

                        }

                    }

                    // Continuing the example, 0.005 < 0.01 replaces key 1; a new key at 0.3 would
                    // be nearest at 0.05 and be added as a fourth key instead.
                    if (curveKeyMinorDiff < CurveKeyTotalDiff)
                    {

                        // MoveKey replaces both the time and the value of the selected key with
                        // those of the new key.
                        cv.MoveKey(curveSelectedKeyIndex, newKF);

                        if(Owner.Settings.DebugModules == true) {

                            Debug.Log("EGCurvesModule -> Key.Replaced.");

                        }

                    }
                    else
                    {

                        cv.AddKey(newKF);

                        if(Owner.Settings.DebugModules == true) {

                            Debug.Log("EGCurvesModule -> Key.Added.");

                        }

                    }

                    // Put back to the full span so the next edit's search is not limited by this
                    // one's minimum.
                    curveKeyMinorDiff = 1.0F;

                }
                else
                {

                    if(Owner.Settings.DebugModules == true) {

                        Debug.Log("EGCurvesModule -> Curves Match Not Found!!");

                    }

                }

            }

        }

        /// <summary>
        /// Makes a flat segment of length rangeLength at value pKValue: the start key is placed
        /// like in EditCurve (replace within 0.01, else add) and an end key is always added at
        /// start + rangeLength. Example: start 0.3, length 0.1, value 2 gives keys (0.3, 2) and
        /// (0.4, 2).
        /// </summary>
        public void EditCurveSetRange(AnimationCurve pCurve, float pKTimeStart, float rangeLength, float pKValue)
        {

            FillCurvesList();
            float CurveKeyTotalDiff = 0.01F;
            float auxDiff = 0;
            // Zero tangents on both ends keep the value at pKValue between the two keys.
            Keyframe newKF = new Keyframe(pKTimeStart, pKValue, 0, 0);

            foreach (AnimationCurve cv in _curvesList)
            {
                if (Owner.Settings.DebugModules == true)
                {

                    Debug.Log("Checking Curves ...");

                }
                // Unlike EditCurve, the match here uses Equals rather than ReferenceEquals.
                if (cv.Equals(pCurve) == true)
                {
                    Debug.Log("Curves Match Found!!");
                    for (int i = 0; i < cv.keys.Length; i++)
                    {

                        auxDiff = 0;
                        if (cv.keys[i].time > newKF.time)
                        {

                            auxDiff = cv.keys[i].time - newKF.time;
                            if (Owner.Settings.DebugModules == true)
                            {
                                Debug.Log("cv.keys[" + i + "].time = " + cv.keys[i].time + "KF Time = " + newKF.time + ". DiffRelative : " + auxDiff);
                            }

                        }
                        else if (cv.keys[i].time < newKF.time)
                        {

                            auxDiff = newKF.time - cv.keys[i].time;
                            if(Owner.Settings.DebugModules == true) {

                                Debug.Log("cv.keys[" + i + "].time = " + cv.keys[i].time + "KF Time = " + newKF.time + ". DiffRelative : " + auxDiff);

                            }

                        }

                        if (auxDiff < curveKeyMinorDiff)
                        {

                            curveKeyMinorDiff = auxDiff;
                            curveSelectedKeyIndex = i;
                            if(Owner.Settings.DebugModules == true) {

                                Debug.Log("Selected Curve Key Index : " + curveSelectedKeyIndex + ". CurveKeyMinorDiff = " + curveKeyMinorDiff);

                            }

                        }

                    }

                    // The nearest-key search and the 0.01 threshold are the same as in EditCurve.
                    if (curveKeyMinorDiff < CurveKeyTotalDiff)
                    {

                        cv.MoveKey(curveSelectedKeyIndex, newKF);

                        // The end key is added, never merged, so a key already near start +
                        // rangeLength is left in place.
                        Keyframe newKFEnd = new Keyframe(newKF.time + rangeLength, pKValue, 0, 0);
                        cv.AddKey(newKFEnd);

                        // Logged through EGLogger every time, whatever the DebugModules setting.
                        EGLogger.Instance.LogMessage("EditCurveSetRange: 1xKeys Replaced->Start: " + newKF.time + " 1xKey Added->End: " + newKFEnd.time + " Value: " + pKValue);

                    }
                    else
                    {

                        cv.AddKey(newKF);

                        Keyframe newKFEnd = new Keyframe(newKF.time + rangeLength, pKValue, 0, 0);
                        cv.AddKey(newKFEnd);

                        EGLogger.Instance.LogMessage("EditCurveSetRange: 2xKeys Added Start: " + newKF.time + " End: " + newKFEnd.time + " Value: " + pKValue);

                    }

                    curveKeyMinorDiff = 1.0F;

                }
                else
                {

                    if(Owner.Settings.DebugModules == true) {

                        Debug.Log("Curves Match Not Found!!");

                    }

                }
            }
            // Reset again after the loop so the next search starts from 1.0.
            curveKeyMinorDiff = 1.0F;
        }

        /// <summary>
        /// Replaces the keys of the preset curve that Equals pCurve with two flat keys at times 0
        /// and 1, so the curve returns pKValue at every time. It finds the curve by reflection over
        /// the preset's public fields rather than through the curve list.
        /// </summary>
        public void EditCurveSetConstant(AnimationCurve pCurve, float pKValue)
        {

            // GetFields() with no binding flags returns only public fields, so private curve
            // fields of the preset are never seen.
            System.Reflection.FieldInfo[] fields = MLoadedPreset.GetType().GetFields();

            if (fields != null)
            {

                float auxi = 0;
                foreach (System.Reflection.FieldInfo fi in fields)
                {
                    // Matched by the type's simple name, so only fields declared exactly as
                    // AnimationCurve count.
                    if (fi.FieldType.Name == "AnimationCurve")
                    {

                        AnimationCurve crv = (AnimationCurve)fi.GetValue(MLoadedPreset);
                        // auxi counts every AnimationCurve field seen, matched or not, and is only
                        // used by the debug log below.
                        auxi = auxi + 1;
                        if (crv.Equals(pCurve) == true)
                        {

                            crv.keys = null;
                            // Example: pKValue 0.5 gives keys (0, 0.5) and (1, 0.5), a constant
                            // 0.5 across the whole day.
                            crv.keys = new Keyframe[2] {
                                new Keyframe (0, pKValue, 0, 0),
                                new Keyframe (1, pKValue, 0, 0)
                            };

                        }

                    }

                }

                if(Owner.Settings.DebugModules == true) {

                    Debug.Log("EGCurvesModule -> Curve in Preset: " + auxi.ToString().ToUpper());

                }

            } else
            {
                if(Owner.Settings.DebugModules == true) {

                    Debug.Log("EGCurvesModule ->  NoFieldsInfo");

                }
            }
        }

        /// <summary>
        /// For every public AnimationCurve field on the preset, moves the first key to time 0 and
        /// the last key to time 1, giving the last key the first key's value so the curve's ends
        /// meet. Example: keys (0.02, 0.7) ... (0.98, 0.9) become (0, 0.7) ... (1, 0.7).
        /// </summary>
        public void ValidateAllCurves()
        {

            // Uses reflection instead of the curve list, so it also reaches public curves outside
            // the list, such as SunRotationCurve.
            System.Reflection.FieldInfo[] fields = MLoadedPreset.GetType().GetFields();

            if (fields != null)
            {

                float firstKeyValue;
                foreach (System.Reflection.FieldInfo fi in fields)
                {

                    // Matched by the type's simple name, like EditCurveSetConstant.
                    if (fi.FieldType.Name == "AnimationCurve")
                    {

                        AnimationCurve crv = (AnimationCurve)fi.GetValue(MLoadedPreset);

                        // All the work happens in the p == 0 pass; later indexes do nothing, and a
                        // curve with no keys is skipped.
                        for (int p = 0; p < crv.keys.Length; p++)
                        {
                            if (p == 0)
                            {

                                Debug.Log("First Key value: " + crv.keys[p].value);

                                firstKeyValue = crv.keys[p].value;
                                // The first key is moved only when it is not already at 0, keeping
                                // its value.
                                if (crv.keys[p].time != 0)
                                {

                                    crv.MoveKey(p, new Keyframe(0, firstKeyValue, 0, 0));

                                }

                                Debug.Log("Last Key value: " + crv.keys[crv.keys.Length - 1].value);
                                // The last key always moves to time 1 and takes the first key's
                                // value; on a one-key curve the first and last index are the same,
                                // so that single key ends at time 1.
                                crv.MoveKey(crv.keys.Length - 1, new Keyframe(1, firstKeyValue, 0, 0));
                                Debug.Log("Last Key value after : " + crv.keys[crv.keys.Length - 1].value);

                            }
                        }

                        // Writes the curve back to the same field after editing its keys.
                        fi.SetValue(MLoadedPreset, crv);

                    }

                }

                // Refreshes the list so CurvesList matches the preset after the reflection pass.
                FillCurvesList();

            }

        }
        #endregion

        #region Auto Implemented

        /// <summary>
        /// Builds the sun/moon rotation curve from the time module's dawn and dusk key times and
        /// stores it on the preset, replacing any curve already there.
        /// </summary>
        void GenerateSunMoonRotCurves () {

            AnimationCurve crv = new AnimationCurve ();

            // Angles by normalized time: -90 at 0, 0 at dawn, 90 at 0.5, 180 at dusk and 270 at 1,
            // so a full day covers 360 degrees.
            crv.AddKey (0, -90);
            crv.AddKey (0.5F, 90);
            // AddKey takes any order, so the dawn and dusk keys fall into place by time among the
            // fixed keys.
            crv.AddKey (Owner.TimeModule.DawnTimeKeyFrame, 0);
            crv.AddKey (Owner.TimeModule.DuskTimeKeyFrame, 180);
            crv.AddKey (1, 270);

            MLoadedPreset.SunRotationCurve = crv;

        }

        #endregion

        public void ResetKeysTime() {



        }

        /// <summary>
        /// Returns a new array of pKeysCount default keys for the curve named by pFilter, with
        /// times at 0, 0.5, 1 and around the time module's dawn and dusk key times, and all
        /// tangents 0. Each branch fills the exact number of slots that the calls in
        /// InitializeCurves request for that name.
        /// </summary>
        Keyframe[] GenerateKeyFrames(string pFilter, int pKeysCount)
        {

            // Slots that no branch fills keep the default Keyframe value.
            Keyframe[] NewKeys = new Keyframe[pKeysCount];

            // The "Default" shape rises from 0 at time 0 to 0.5 just before dawn, holds 0.5
            // through dawn, peaks at 1 at noon (0.5) and mirrors back down to 0 at time 1.
            if (pFilter == "Default")
            {

                NewKeys[0] = new Keyframe(0, 0, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .1F, 0.5F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.5F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 1F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.5F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 0.5F, 0, 0);
                NewKeys[6] = new Keyframe(1, 0, 0, 0);

            }

            // The offsets from dawn and dusk differ per curve: here 0.05 before dawn and 0.08
            // after dusk.
            if (pFilter == "SkyExposure")
            {

                NewKeys[0] = new Keyframe(0, .75F, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 0.8F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.85F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 0.8F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.85F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .08F, 0.8F, 0, 0);
                NewKeys[6] = new Keyframe(1, .75F, 0, 0);

            }

            // Four keys: maximum star-field intensity at both ends of the day and the minimum from
            // just before dawn until just after dusk, with values taken from the preset's
            // StarsFieldIntensityMax and StarsFieldIntensityMin.
            if (pFilter == "StarsFieldMulti")
            {

                NewKeys[0] = new Keyframe(0, MLoadedPreset.StarsFieldIntensityMax, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, MLoadedPreset.StarsFieldIntensityMin, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .01F, MLoadedPreset.StarsFieldIntensityMin, 0, 0);
                NewKeys[3] = new Keyframe(1, MLoadedPreset.StarsFieldIntensityMax, 0, 0);

            }

            // Only three keys, fixed in time: 0.16 at both ends and 1 at noon, with no dawn or
            // dusk key.
            if (pFilter == "AtmosThickness")
            {

                NewKeys[0] = new Keyframe(0, .16F, 0, 0);
                NewKeys[1] = new Keyframe(0.5F, 1, 0, 0);
                NewKeys[2] = new Keyframe(1, .16F, 0, 0);

            }

            if (pFilter == "BlendAB")
            {

                NewKeys[0] = new Keyframe(0, 0, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 0.5F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.85F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 1F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.85F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .08F, 0.5F, 0, 0);
                NewKeys[6] = new Keyframe(1, 0, 0, 0);

            }

            if (pFilter == "SunLight")
            {

                NewKeys[0] = new Keyframe(0, 0.7F, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 0.8F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.9F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 1F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.9F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .048F, 0.8F, 0, 0);
                NewKeys[6] = new Keyframe(1, 0.7F, 0, 0);

            }

            // Two keys give a constant 0.6 for the whole day.
            if (pFilter == "SatLight")
            {

                NewKeys[0] = new Keyframe(0, 0.6F, 0, 0);
                NewKeys[1] = new Keyframe(1, 0.6F, 0, 0);

            }
            if (pFilter == "AmbientLightIntensity")
            {

                NewKeys[0] = new Keyframe(0, 0.6F, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 0.5F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.35F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 0.4F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.35F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 0.5F, 0, 0);
                NewKeys[6] = new Keyframe(1, 0.6F, 0, 0);

            }

            if (pFilter == "SunShaftIntensity")
            {

                NewKeys[0] = new Keyframe(0, 0.4F, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 0.5F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.6F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 0.6F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.75F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 0.6F, 0, 0);
                NewKeys[6] = new Keyframe(1, 0.4F, 0, 0);

            }

            if (pFilter == "SunShaftBlurRadius")
            {

                NewKeys[0] = new Keyframe(0, 2, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 6.5F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 4, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 2, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 4, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 6.5F, 0, 0);
                NewKeys[6] = new Keyframe(1, 2, 0, 0);

            }

            if (pFilter == "MaxRadius")
            {

                NewKeys[0] = new Keyframe(0, 0.16F, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 0.12F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.33F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 0.3F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.33F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 0.18F, 0, 0);
                NewKeys[6] = new Keyframe(1, 0.16F, 0, 0);

            }

            if (pFilter == "MiddleGrey")
            {

                NewKeys[0] = new Keyframe(0, 0.016F, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 0.012F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.11F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 0.2F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.021F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 0.018F, 0, 0);
                NewKeys[6] = new Keyframe(1, 0.016F, 0, 0);

            }

            // Fog height drops from 70 at the ends to 50 around dawn and dusk and to 0.2 at noon;
            // the result is multiplied by the weather's GFogHeight when applied.
            if(pFilter == "Height") {

                NewKeys[0] = new Keyframe(0, 70, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 50, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 50, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 0.2F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 50, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 50, 0, 0);
                NewKeys[6] = new Keyframe(1, 70, 0, 0);

            }

            if(pFilter == "Contrast") {

                NewKeys[0] = new Keyframe(0, 6, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 5, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 2.2F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 4.5F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 5, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 5.5F, 0, 0);
                NewKeys[6] = new Keyframe(1, 6, 0, 0);

            }

            if(pFilter == "Turbidity") {

                NewKeys[0] = new Keyframe(0, 1, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame - .05F, 1.2F, 0, 0);
                NewKeys[2] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 2.2F, 0, 0);
                NewKeys[3] = new Keyframe(0.5F, 4.5F, 0, 0);
                NewKeys[4] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.12F, 0, 0);
                NewKeys[5] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame + .1F, 0.5F, 0, 0);
                NewKeys[6] = new Keyframe(1, 1, 0, 0);

            }

            // The sky intensity and exponent curves use five keys, placed exactly at dawn and dusk
            // with no offset keys.
            if (pFilter == "SkyIntensity")
            {

                NewKeys[0] = new Keyframe(0, 1, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 1.5F, 0, 0);
                NewKeys[2] = new Keyframe(0.5F, 2, 0, 0);
                NewKeys[3] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 1.5F, 0, 0);
                NewKeys[4] = new Keyframe(1, 1, 0, 0);

            }

            if (pFilter == "SkyExponent1")
            {

                NewKeys[0] = new Keyframe(0, 5, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 13, 0, 0);
                NewKeys[2] = new Keyframe(0.5F, 10, 0, 0);
                NewKeys[3] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 13, 0, 0);
                NewKeys[4] = new Keyframe(1, 5, 0, 0);

            }

            // Bloom is strongest at the ends of the day (1) and weakest at noon (0.1).
            if (pFilter == "BloomIntensity")
            {

                NewKeys[0] = new Keyframe(0, 1F, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.2F, 0, 0);
                NewKeys[2] = new Keyframe(0.5F, 0.1F, 0, 0);
                NewKeys[3] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.2F, 0, 0);
                NewKeys[4] = new Keyframe(1, 1, 0, 0);

            }

            if (pFilter == "SepBlurSpread")
            {

                NewKeys[0] = new Keyframe(0, 2, 0, 0);
                NewKeys[1] = new Keyframe(Owner.TimeModule.DawnTimeKeyFrame, 0.5F, 0, 0);
                NewKeys[2] = new Keyframe(0.5F, 0.2F, 0, 0);
                NewKeys[3] = new Keyframe(Owner.TimeModule.DuskTimeKeyFrame, 0.5F, 0, 0);
                NewKeys[4] = new Keyframe(1, 2, 0, 0);

            }

            // Handed straight to a curve's keys property in InitializeCurves, which replaces the
            // curve's existing keys with these.
            return NewKeys;

        }

    }
}
