/*
 * Blends four per-season sky and weather presets into one destination preset that the weather
 * engine uses. SeasonPresents is indexed by the Season enum value. Each blend mixes the
 * CurrentSeason preset toward the NextSeason preset by SeasonBlend, covering curves, gradients,
 * scalar and colour fields, custom weather conditions and the cloud set. SetNextSeason moves
 * CurrentSeason round the cycle, and SwitchSeason then derives NextSeason and restarts SeasonBlend
 * at zero. DestinationPresent changes only when BlendSeason runs. Awake also ties
 * DestinationPresent's day length and start hour to the game clock and follows the debug-options
 * flag that freezes time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DalvoDor.EGSystem;

namespace GoldDigger
{
    public class SeasonController: MonoBehaviour
    {
        /// <summary>
        /// GetSeasonID reads this by (int)CurrentSeason, so it needs one entry per season in enum
        /// order.
        /// </summary>
        public List<int> SeasonPresentID;
        public Season CurrentSeason;
        /// <summary>
        /// The values double as list indices into SeasonPresents and SeasonPresentID, so those
        /// lists must follow the order Winter, Spring, Summer, Autumn.
        /// </summary>
        public enum Season { Winter = 0, Spring = 1, Summer = 2, Autumn =3 };
        /// <summary>
        /// Target of the blend. SwitchSeason keeps it one season after CurrentSeason and wraps
        /// Autumn to Winter.
        /// </summary>
        public Season NextSeason = Season.Spring;

        /// <summary>
        /// Mix weight, where 0 is the CurrentSeason preset and 1 is the NextSeason preset. Range
        /// limits only the inspector, so values set from code are not clamped here. Mathf.Lerp,
        /// Color.Lerp and Vector2.Lerp clamp their factor to 0..1 anyway.
        /// </summary>
        [Range(0f,1f)]
        public float SeasonBlend;
        /// <summary>
        /// Spacing of the sample points that BlendAnimationCurve writes on 0..1. It must be
        /// positive or the sampling loop never ends; 0.02 gives about 50 keys.
        /// </summary>
        public float CurveBlendStep = 0.02f;

        /// <summary>
        /// One preset per season, read by index. Every blend reads from these and writes into
        /// DestinationPresent.
        /// </summary>
        public List<EGPreset> SeasonPresents;
        /// <summary>
        /// Preset whose curves, gradients and fields are overwritten in place by each BlendSeason
        /// call.
        /// </summary>
        public EGPreset DestinationPresent;

        /// <summary>
        /// WeatherManager.UpdateSeason reads this flag and does not advance SeasonBlend from the
        /// day clock while it is false.
        /// </summary>
        public bool UpdateTime = true;
        /// <summary>
        /// Copy of the weather module's current temperature, refreshed in Update.
        /// </summary>
        public float Temperature = 0f;
        EGEngine Engine;

        public void Awake()
        {
            // Disables this component, so Update, and with it the Temperature copy, does not run
            // until something enables it again.
            enabled = false;
            Engine = FindObjectOfType<EGEngine>();


            // 1440 minutes in a day divided by the game's time scale; for example, TimeScale 60
            // gives a 24-minute day cycle.
            DestinationPresent.DayCycleInMinutes = (float)1440 / Singleton<GameStateManager>.Instance.TimeScale;
            // Hour of day from the running game clock; for example, GameTime 30.5 starts the cycle
            // at 6.5.
            DestinationPresent.CycleStartTime = Singleton<GameStateManager>.Instance.GameTime % 24;
            DestinationPresent.DayNightCycle = true;
            DestinationPresent.WeatherSimulationType = EGPreset.WeatherSimulationTypes.Dynamic;

            // Overrides the inspector value so that season blending starts switched off.
            UpdateTime = false;

            // Freezing time in the debug options also switches the destination preset's weather to
            // static.
            SROptions.Current.OnTimeMoveChange += TimeStaticChange;

        }

        /// <summary>
        /// isStatic true stops the day-night cycle and freezes the weather simulation; false
        /// restores both.
        /// </summary>
        public void TimeStaticChange(bool isStatic)
        {
            DestinationPresent.DayNightCycle = !isStatic;
            if (isStatic)
                DestinationPresent.WeatherSimulationType = EGPreset.WeatherSimulationTypes.Static;
            else
                DestinationPresent.WeatherSimulationType = EGPreset.WeatherSimulationTypes.Dynamic;
        }


        public void Update()
        {
            // Engine comes from FindObjectOfType in Awake, which returns null when there is no
            // EGEngine in the scene.
            Temperature = Engine.WeatherModule._temperatureNow;

        }




        /// <summary>
        /// All three steps read the CurrentSeason and NextSeason presets at the same SeasonBlend,
        /// so DestinationPresent ends up at one consistent point between the two seasons.
        /// </summary>
        public void BlendSeason()
        {
            BlendCurves();
            BlendGradients();
            BlendOtherValues();
        }



        #region season changes
        /// <summary>
        /// Advances the season with no further check. WeatherManager.UpdateSeason calls it when the
        /// season's minute count runs out.
        /// </summary>
        public void CheckCanNextSeason()
        {
            SetNextSeason();
        }


        /// <summary>
        /// Autumn wraps back to Winter, because incrementing Autumn would give 4, which is outside
        /// the enum and the preset lists. SwitchSeason then updates NextSeason and the blend; for
        /// example, Summer becomes Autumn, with NextSeason Winter and SeasonBlend 0.
        /// </summary>
        public void SetNextSeason()
        {
            if (CurrentSeason == Season.Autumn)
                CurrentSeason = Season.Winter;
            else
                CurrentSeason++;
            SwitchSeason();
        }

        private int GetSeasonID()
        {
            return SeasonPresentID[(int)CurrentSeason];
        }




        #endregion



        private void BlendOtherValues()
        {
            BlendOtherValues(SeasonPresents[(int)CurrentSeason], SeasonPresents[(int)NextSeason], DestinationPresent, SeasonBlend);
        }

        private void BlendGradients()
        {
            GetBlendedGradients(SeasonPresents[(int)CurrentSeason], SeasonPresents[(int)NextSeason], DestinationPresent, SeasonBlend);
        }

        /// <summary>
        /// Gradients are paired by position. GetGradientList returns the same eight fields in the
        /// same order for every preset, so index i is the same property in all three.
        /// </summary>
        private void GetBlendedGradients(EGPreset p1, EGPreset p2, EGPreset dstPres, float blendFactor)
        {
            List<Gradient> g1 = GetGradientList(p1);
            List<Gradient> g2 = GetGradientList(p2);
            List<Gradient> g3 = GetGradientList(dstPres);

            for (int i = 0; i < g1.Count; i++)
                BlendGradient(g1[i], g2[i], g3[i], blendFactor);
        }

        private void BlendCurves()
        {
            GetBlendedCurves(SeasonPresents[(int)CurrentSeason], SeasonPresents[(int)NextSeason], DestinationPresent, SeasonBlend);
        }

        /// <summary>
        /// Uses the same index pairing as the gradients, over the 20 curves from
        /// GetPresentAnimationList. The destination's existing curve objects are rebuilt in place
        /// rather than replaced.
        /// </summary>
        private void GetBlendedCurves(EGPreset p1, EGPreset p2, EGPreset dstPres, float blendFactor)
        {
            List<AnimationCurve> a1 = GetPresentAnimationList(p1);
            List<AnimationCurve> a2 = GetPresentAnimationList(p2);
            List<AnimationCurve> a3 = GetPresentAnimationList(dstPres);

            for (int i = 0; i < a1.Count; i++)
                BlendAnimationCurve(a1[i], a2[i], a3[i], blendFactor);
        }

        /// <summary>
        /// Replaces dst's keys with samples of the two source curves mixed by blendFactor, so the
        /// sources may have different key counts and key times.
        /// </summary>
        private void BlendAnimationCurve(AnimationCurve a1, AnimationCurve a2, AnimationCurve dst, float blendFactor)
        {
            // There is no increment here. Each pass removes key 0 and rereads dst.keys, so the
            // loop empties the curve.
            for (int i = 0; i < dst.keys.Length; )
                dst.RemoveKey(i);
            // Samples run from 0 to just below 1, so time 1 itself gets no key, and float
            // accumulation can shift the last sample slightly. For example, if the sources give 0
            // and 1 at k=0.5 and blendFactor is 0.25, the key there is 0.25.
            for (float k = 0f; k < 1.0f; k += CurveBlendStep)
            {
                dst.AddKey(k, Mathf.Lerp(a1.Evaluate(k), a2.Evaluate(k), blendFactor));
            }
        }

        /// <summary>
        /// Handles two cases. When all key counts match, keys are blended one-to-one. Otherwise the
        /// longer colour-key list supplies the sample times and the alpha keys of both sources are
        /// combined.
        /// </summary>
        private void BlendGradient(Gradient g1, Gradient g2, Gradient dst, float blendFactor)
        {
            dst.mode = g1.mode;
            List<GradientColorKey> c1 = new List<GradientColorKey>(g1.colorKeys);
            List<GradientColorKey> c2 = new List<GradientColorKey>(g2.colorKeys);

            List<GradientAlphaKey> a1 = new List<GradientAlphaKey>(g1.alphaKeys);
            List<GradientAlphaKey> a2 = new List<GradientAlphaKey>(g2.alphaKeys);


            // All four key lists must be the same length, because keys are matched by index.
            if (a1.Count == a2.Count && a1.Count == c1.Count && a2.Count == c2.Count)
            {

                for (int i = 0; i < a1.Count; i++)
                {
                    // Key times are lerped too, so matching keys slide toward the next season's
                    // positions; for example, times 0.2 and 0.4 at blend 0.5 give 0.3.
                    float time = Mathf.Lerp(a1[i].time, a2[i].time, blendFactor);
                    GradientColorKey key = new GradientColorKey(Color.Lerp(c1[i].color, c2[i].color, blendFactor), time);
                    // In this branch every alpha key is written fully opaque, whatever the source
                    // alphas are.
                    GradientAlphaKey aKey = new GradientAlphaKey(1, time);

                    a1[i] = aKey;
                    c1[i] = key;


                    dst.alphaKeys = a1.ToArray();
                    dst.colorKeys = c1.ToArray();
                }
            }
            else
            {
                List<GradientColorKey> c3 = new List<GradientColorKey>();
                // Sample times come from whichever gradient has more colour keys, with ties going
                // to g1. Each time samples both whole gradients through Evaluate, so the two
                // gradients' keys need not line up.
                foreach (GradientColorKey k in (c1.Count >= c2.Count ? c1 : c2))
                    c3.Add(new GradientColorKey(Color.Lerp(g1.Evaluate(k.time), g2.Evaluate(k.time), blendFactor), k.time));
                dst.colorKeys = c3.ToArray();

                // The second gradient's alpha keys keep their times but take blendFactor as their
                // alpha.
                for (int i = 0; i < a2.Count; i++)
                    a2[i] = new GradientAlphaKey(blendFactor, a2[i].time);

                // Holds g1's alpha keys unchanged followed by g2's reweighted keys, so its length
                // is the sum of both counts.
                List<GradientAlphaKey> al3 = new List<GradientAlphaKey>();
                al3.AddRange(a1);
                al3.AddRange(a2);

                dst.alphaKeys = al3.ToArray();

            }
        }

        /// <summary>
        /// Fixed order of 20 curve fields. The blend relies on every preset producing this list
        /// identically, so a new curve only needs adding here.
        /// </summary>
        private List<AnimationCurve> GetPresentAnimationList(EGPreset present)
        {
            List<AnimationCurve> result = new List<AnimationCurve>();
            result.Add(present.SunRotationCurve);
            result.Add(present.SunLightIntensity);
            result.Add(present.SatLightIntensity);
            result.Add(present.AmbientLightIntensity);
            result.Add(present.SkyExposure);
            result.Add(present.AtmosThickness);
            result.Add(present._SkyIntensity);
            result.Add(present._SkyExponent1);
            result.Add(present.StarsFieldMultiplier);
            result.Add(present.SkyboxBlendAB);
            result.Add(present.SkyboxBlendC);

            result.Add(present.GFogHeight);
            result.Add(present.GFogContrast);
            result.Add(present.GFogTurbidity);

            result.Add(present.BloomIntensity);
            result.Add(present.SepBlurSpread);
            result.Add(present.SunShaftIntensity);
            result.Add(present.SunShaftBlurRadius);
            result.Add(present.MaxRadius);
            result.Add(present.MiddleGrey);
            return result;
        }

        /// <summary>
        /// Fixed order of eight gradient fields, matched by index in GetBlendedGradients.
        /// </summary>
        private List<Gradient> GetGradientList(EGPreset present)
        {
            List<Gradient> result = new List<Gradient>();
            result.Add(present.FogColor);
            result.Add(present.SunLightColor);
            result.Add(present.SunColor);
            result.Add(present.SkyTint);
            result.Add(present.SkyTopColor);
            result.Add(present.HorizonColor);
            result.Add(present.GroundTint);
            result.Add(present.AmbientSkyColor);

            return result;
        }

        /// <summary>
        /// Plain interpolation of scalar, colour, weather-condition and cloud settings; for
        /// example, SunScale 1 and 3 at blend 0.5 give 2.
        /// </summary>
        private void BlendOtherValues(EGPreset p1, EGPreset p2, EGPreset dstPres, float blendFactor)
        {
            dstPres.DawnOffsetBySeason = Mathf.Lerp(p1.DawnOffsetBySeason, p2.DawnOffsetBySeason, blendFactor);
            dstPres.DuskOffsetBySeason = Mathf.Lerp(p1.DuskOffsetBySeason, p2.DuskOffsetBySeason, blendFactor);
            dstPres.SunMaxHeight = Mathf.Lerp(p1.SunMaxHeight, p2.SunMaxHeight, blendFactor);
            dstPres.SunScale = Mathf.Lerp(p1.SunScale, p2.SunScale, blendFactor);
            dstPres.MoonScale = Mathf.Lerp(p1.MoonScale, p2.MoonScale, blendFactor);

            dstPres.StarsFieldIntensityMax = Mathf.Lerp(p1.StarsFieldIntensityMax, p2.StarsFieldIntensityMax, blendFactor);
            dstPres.StarsFieldIntensityMin = Mathf.Lerp(p1.StarsFieldIntensityMin, p2.StarsFieldIntensityMin, blendFactor);

            dstPres.SunBounceIntensity = Mathf.Lerp(p1.SunBounceIntensity, p2.SunBounceIntensity, blendFactor);

            #region Shadows
            dstPres.SunShadowBias = Mathf.Lerp(p1.SunShadowBias, p2.SunShadowBias, blendFactor);
            dstPres.SunShadowNormalBias = Mathf.Lerp(p1.SunShadowNormalBias, p2.SunShadowNormalBias, blendFactor);
            dstPres.SunShadowStrength = Mathf.Lerp(p1.SunShadowStrength, p2.SunShadowStrength, blendFactor);
            dstPres.SunShadowNearPlane = Mathf.Lerp(p1.SunShadowNearPlane, p2.SunShadowNearPlane, blendFactor);

            dstPres.MoonShadowBias = Mathf.Lerp(p1.MoonShadowBias, p2.MoonShadowBias, blendFactor);
            dstPres.MoonShadowNormalBias = Mathf.Lerp(p1.MoonShadowNormalBias, p2.MoonShadowNormalBias, blendFactor);
            dstPres.MoonShadowStrength = Mathf.Lerp(p1.MoonShadowStrength, p2.MoonShadowStrength, blendFactor);
            dstPres.MoonShadowNearPlane = Mathf.Lerp(p1.MoonShadowNearPlane, p2.MoonShadowNearPlane, blendFactor);
            #endregion

            dstPres.SkyBoxRotationSpeed =  Mathf.Lerp(p1.SkyBoxRotationSpeed, p2.SkyBoxRotationSpeed, blendFactor);
            dstPres.SunIntensity = Mathf.Lerp(p1.SunIntensity, p2.SunIntensity, blendFactor);

            dstPres.UnityFogDensity = Mathf.Lerp(p1.UnityFogDensity, p2.UnityFogDensity, blendFactor);
            dstPres.FogColorV = Mathf.Lerp(p1.FogColorV, p2.FogColorV, blendFactor);
            dstPres.FogColorS = Mathf.Lerp(p1.FogColorS, p2.FogColorS, blendFactor);

            dstPres.CameraFarClipPlane = Mathf.Lerp(p1.CameraFarClipPlane, p2.CameraFarClipPlane, blendFactor);

            dstPres.StarsFieldColor = Color.Lerp(p1.StarsFieldColor, p2.StarsFieldColor, blendFactor);
            dstPres.MoonLightColor = Color.Lerp(p1.MoonLightColor, p2.MoonLightColor, blendFactor);
            dstPres.MoonMeshColor = Color.Lerp(p1.MoonMeshColor, p2.MoonMeshColor, blendFactor);
            dstPres.SunMeshColor = Color.Lerp(p1.SunMeshColor, p2.SunMeshColor, blendFactor);

            // Loops over the destination's count, so both source presets need at least that many
            // custom conditions, paired by index.
            for (int i = 0; i < dstPres.CustomWeatherConditions.Count; i++)
            {
                BlendWexCondition(p1.CustomWeatherConditions[i], p2.CustomWeatherConditions[i], dstPres.CustomWeatherConditions[i], blendFactor);
            }

            BlednCloudSet(p1.EGCloudsSet, p2.EGCloudsSet, dstPres.EGCloudsSet, blendFactor);

            // Discrete settings cannot be interpolated, so they switch to the next season's values
            // once the blend passes the midpoint. At or below 0.5 they are left as they are rather
            // than reset to p1's values.
            if (blendFactor > 0.5)
            {
                // Copies element by element into dst's existing array, so p2's sequence must be at
                // least as long as dst's.
                for (int i = 0; i < dstPres.WeatherSequence.Length; i++)
                {
                    dstPres.WeatherSequence[i] = p2.WeatherSequence[i];
                }

                dstPres.UseThunderSystem = p2.UseThunderSystem;
            }
        }

        /// <summary>
        /// Sets NextSeason to the season after CurrentSeason: Winter, Spring and Summer step up by
        /// one, and Autumn wraps to Winter.
        /// </summary>
        private void SwitchSeason()
        {
            if ((int)CurrentSeason == 0 || CurrentSeason == Season.Spring || CurrentSeason == Season.Summer)
                NextSeason = CurrentSeason + 1;
            else
                NextSeason = Season.Winter;

            // Restarts the mix at the new CurrentSeason's own preset.
            SeasonBlend = 0;                        
        }

        /// <summary>
        /// Blends one pair of weather conditions field by field; ConditionLength is a Vector2 and
        /// is lerped per component.
        /// </summary>
        private void BlendWexCondition(EGWexCondition c1,EGWexCondition c2, EGWexCondition dst, float blendFactor)
        {
            dst.ConditionLength =  Vector2.Lerp(c1.ConditionLength, c2.ConditionLength ,blendFactor);
            dst.Probability = Mathf.Lerp(c1.Probability, c2.Probability, blendFactor);

            dst.Overcast = Mathf.Lerp(c1.Overcast, c2.Overcast, blendFactor);
            dst.OvcExposure = Mathf.Lerp(c1.OvcExposure, c2.OvcExposure, blendFactor);
            dst.Horizon = Mathf.Lerp(c1.Horizon, c2.Horizon, blendFactor);
            dst.Top = Mathf.Lerp(c1.Top, c2.Top, blendFactor);

            dst.PrecipitationProbability = Mathf.Lerp(c1.PrecipitationProbability, c2.PrecipitationProbability, blendFactor);
            dst.PrecipitationIntensity = Mathf.Lerp(c1.PrecipitationIntensity, c2.PrecipitationIntensity, blendFactor);

            dst.Temperature = Mathf.Lerp(c1.Temperature, c2.Temperature, blendFactor);

            dst.GFogHeight = Mathf.Lerp(c1.GFogHeight, c2.GFogHeight, blendFactor);
            dst.GFogDensity = Mathf.Lerp(c1.GFogDensity, c2.GFogDensity, blendFactor);
            dst.GFogScattSize = Mathf.Lerp(c1.GFogScattSize, c2.GFogScattSize, blendFactor);
            dst.GFogContrast = Mathf.Lerp(c1.GFogContrast, c2.GFogContrast, blendFactor);

            dst.ParticleCloudsAlpha = Mathf.Lerp(c1.ParticleCloudsAlpha, c2.ParticleCloudsAlpha, blendFactor);
            dst.ParticleMistAlpha = Mathf.Lerp(c1.ParticleMistAlpha, c2.ParticleMistAlpha, blendFactor);

            dst.MainWind = Mathf.Lerp(c1.MainWind, c2.MainWind, blendFactor);

            dst.LightsModifier = Mathf.Lerp(c1.LightsModifier, c2.LightsModifier, blendFactor);

        }

        /// <summary>
        /// Blends the cloud layer colours, tiling, offsets, noise speed and scale, brightness and
        /// transition speed between two cloud sets.
        /// </summary>
        private void BlednCloudSet(EGCloudsSet c1, EGCloudsSet c2, EGCloudsSet dst, float blendFactor)
        {
            dst.GS1Color = Color.Lerp(c1.GS1Color, c2.GS1Color, blendFactor);
            dst.GS2Color = Color.Lerp(c1.GS2Color, c2.GS2Color, blendFactor);
            dst.GS3Color = Color.Lerp(c1.GS3Color, c2.GS3Color, blendFactor);

            dst.GS2Tile_X = Mathf.Lerp(c1.GS2Tile_X, c2.GS2Tile_X, blendFactor);
            dst.GS2Tile_Y = Mathf.Lerp(c1.GS2Tile_Y, c2.GS2Tile_Y, blendFactor);
            dst.GS2Offset_X = Mathf.Lerp(c1.GS2Offset_X, c2.GS2Offset_X, blendFactor);
            dst.GS2Offset_Y = Mathf.Lerp(c1.GS2Offset_Y, c2.GS2Offset_Y, blendFactor);

            dst.GS3Tile_X = Mathf.Lerp(c1.GS3Tile_X, c2.GS3Tile_X, blendFactor);
            dst.GS3Tile_Y = Mathf.Lerp(c1.GS3Tile_Y, c2.GS3Tile_Y, blendFactor);
            dst.GS3Offset_X = Mathf.Lerp(c1.GS3Offset_X, c2.GS3Offset_X, blendFactor);
            dst.GS3Offset_Y = Mathf.Lerp(c1.GS3Offset_Y, c2.GS3Offset_Y, blendFactor);

            dst.GS2PerlinSpeed = Mathf.Lerp(c1.GS2PerlinSpeed, c2.GS2PerlinSpeed, blendFactor);
            dst.GS2PerlinScale = Mathf.Lerp(c1.GS2PerlinScale, c2.GS2PerlinScale, blendFactor);
            dst.GS2MaxBrightness = Mathf.Lerp(c1.GS2MaxBrightness, c2.GS2MaxBrightness, blendFactor);

            dst.GS3PerlinSpeed = Mathf.Lerp(c1.GS3PerlinSpeed, c2.GS3PerlinSpeed, blendFactor);
            dst.GS3PerlinScale = Mathf.Lerp(c1.GS3PerlinScale, c2.GS3PerlinScale, blendFactor);
            dst.GS3MaxBrightness = Mathf.Lerp(c1.GS3MaxBrightness, c2.GS3MaxBrightness, blendFactor);

            dst.TransitionsSpeed = Mathf.Lerp(c1.TransitionsSpeed, c2.TransitionsSpeed, blendFactor);
        }

    }
}
