/*
 * Configures the first camera from the loaded preset and derives nested radii for the world, space
 * and sky layers. InitLogics runs SetUpCameras, then CalculateWorldScales, then SetInternalVars.
 * Camera setup must come first, because the auto world radius reads the far clip plane it writes
 * and the _CameraCheckedOk flag it sets. Image-effect components found on the camera are
 * configured once. checkedImgFxs records which ones were applied, so MUpdate can keep pointing the
 * sun-shafts effect at the sun or the moon.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace DalvoDor.EGSystem
{
    #region EGSceneModule
    [System.Serializable]
    public class EGSceneModule : EGModule
    {
        public EGSceneModule ()
        {
        }

        #region Module Data
        /// <summary>
        /// Serialized, so in auto mode without a usable camera the last stored radius carries over.
        /// </summary>
        [SerializeField] private float _worldRadius;
        private float _worldRadiusOffset;
        private float _spaceRadius;
        private float _spaceRadiusOffset;
        private float _skyRadius;
        private float _skyRadiusOffset;
        #endregion

        #region Init Functions
        /// <summary>
        /// True only when Cameras[0] exists. The auto world radius and the image-effect setup
        /// depend on it.
        /// </summary>
        public bool _CameraCheckedOk { get; private set; }

        public void OnEnable ()
        {
            InitModuleInfos ( "Scene" ,
                              4 ,
                              null ,
                              BuildDescription () ,
                              EGModule.ModuleType.Primary ,
                              0.9f );
        }

        public override void InitModuleInfos ( string pName ,
                                               int pID ,
                                               Sprite pIcon ,
                                               string pDescription ,
                                               ModuleType mType ,
                                               float ScriptRevisionNumber )
        {
            base.InitModuleInfos ( pName , pID , pIcon , pDescription , mType , ScriptRevisionNumber );
        }

        private string BuildDescription ()
        {
            var strB = new StringBuilder ();

            strB.AppendLine ( "Camera options and World Scale set-up." );

            return strB.ToString ();
        }

        public override void InitLogics ( EGEngine pOwner )
        {
            base.InitLogics ( pOwner );

            // Nine slots, by index: 0 sun shafts, 5 depth of field, 7 antialiasing, 8 tonemapping.
            // The other slots are only ever cleared.
            if ( checkedImgFxs == null || checkedImgFxs.Length == 0 ) checkedImgFxs = new bool [ 9 ];
            SetUpCameras ();
            
            CalculateWorldScales ();
            SetInternalVars ();
        }
        #endregion

        #region Internal Logics - ImgFX
        /// <summary>
        /// A swap clears this flag and intensity rising above the threshold sets it again, so the
        /// caster swaps at most once per dip to near-zero shaft intensity.
        /// </summary>
        private bool casterSwitchReady;
        /// <summary>
        /// While true, the next frame with visible shafts picks the caster from the day phase.
        /// Either caster method clears it.
        /// </summary>
        private bool casterSwitchInit = true;
        bool [ ] checkedImgFxs;
        public List<PostEffectsBase> imageFXs;
        
        /// <summary>
        /// Runs after SetUpCameras, so it re-arms casterSwitchInit even when SetShaftsCaster has
        /// just cleared it. The first frame with visible shafts then reapplies the phase-based
        /// caster.
        /// </summary>
        private void SetInternalVars ()
        {
            casterSwitchReady = true;
            casterSwitchInit = true;
        }

        private void SetUpCameras ()
        {
            // Asks the owner to build its components when the camera list does not exist yet.
            if ( Owner.Cameras == null ) Owner.InitComponents ();

            // With an empty list, every effect flag is cleared and the module reports no camera.
            // With entries, only slot 0 is examined.
            if ( Owner.Cameras.Count == 0 )
            {
                _CameraCheckedOk = false;

                checkedImgFxs [ 0 ] = false;
                checkedImgFxs [ 1 ] = false;
                checkedImgFxs [ 2 ] = false;
                checkedImgFxs [ 3 ] = false;
                checkedImgFxs [ 4 ] = false;
                checkedImgFxs [ 5 ] = false;
                checkedImgFxs [ 6 ] = false;
                checkedImgFxs [ 7 ] = false;
                checkedImgFxs [ 8 ] = false;

                if ( Owner.Settings.DebugModules )
                {
                    Debug.Log ( "EGSceneneModule.cs : Camera not assigned." );
                    EGLogger.Instance.LogMessage ( "EGSceneneModule.cs :  Camera not assigned." );
                }
            }
            else // EG checks only camera slot[0] !!!
            {
                if ( Owner.Cameras [ 0 ] == null )
                    _CameraCheckedOk = false;
                else
                {
                    _CameraCheckedOk = true;

                    // The far clip is set before CalculateWorldScales reads it. For example, a
                    // preset value of 5000 gives an auto world radius of 5000 − 500 = 4500 with
                    // the default offset.
                    Owner.Cameras [ 0 ].farClipPlane = MLoadedPreset.CameraFarClipPlane;

                    // Each effect is configured only when the preset enables it and the camera
                    // carries the matching component; its flag records whether that happened.
                    if ( MLoadedPreset.SunShaftsOn && Owner.Cameras [ 0 ].GetComponent<SunShafts> () )
                    {
                        SetShaftsCaster ();
                        checkedImgFxs [ 0 ] = true;
                    }
                    else
                        checkedImgFxs [ 0 ] = false;

                    if ( MLoadedPreset.DepthOfFieldOn && Owner.Cameras [ 0 ].GetComponent<DepthOfField> () )
                    {
                        SetDoF ();
                        checkedImgFxs [ 5 ] = true;
                    }
                    else
                        checkedImgFxs [ 5 ] = false;

                    if ( MLoadedPreset.AntialiasingOn && Owner.Cameras [ 0 ].GetComponent<Antialiasing> () )
                    {
                        SetAA ();
                        checkedImgFxs [ 7 ] = true;
                    }
                    else
                        checkedImgFxs [ 7 ] = false;

                    if ( MLoadedPreset.ToneMappingOn && Owner.Cameras [ 0 ].GetComponent<Tonemapping> () )
                    {
                        SetToneMapping ();
                        checkedImgFxs [ 8 ] = true;
                    }
                    else
                        checkedImgFxs [ 8 ] = false;
                }
            }
        }
        #endregion

        #region Internal Logics - WorldScales
        public void CalculateWorldScales ()
        {
            // Non-positive offsets are replaced by defaults of 500, 50 and 50. The defaults are
            // written back to the loaded preset, so later reads see the same values.
            if ( Owner.LoadedPreset.WorldRadiusOffset <= 0f )
                Owner.LoadedPreset.WorldRadiusOffset = _worldRadiusOffset = 500f;
            else
                _worldRadiusOffset = Owner.LoadedPreset.WorldRadiusOffset;

            if ( Owner.LoadedPreset.SpaceRadiusOffset <= 0f )
                Owner.LoadedPreset.SpaceRadiusOffset = _spaceRadiusOffset = 50f;
            else
                _spaceRadiusOffset = Owner.LoadedPreset.SpaceRadiusOffset;

            if ( Owner.LoadedPreset.SkyRadiusOffset <= 0f )
                Owner.LoadedPreset.SkyRadiusOffset = _skyRadiusOffset = 50f;
            else
                _skyRadiusOffset = Owner.LoadedPreset.SkyRadiusOffset;


            // Auto mode derives the radius from the camera's far clip and stores it back into the
            // preset. Without a checked camera it keeps the current _worldRadius.
            if ( Owner.LoadedPreset.WorldRadiusAuto )
            {
                if ( _CameraCheckedOk )
                {
                    _worldRadius = Owner.Cameras [ 0 ].farClipPlane - _worldRadiusOffset;

                    Owner.LoadedPreset.WorldRadius = _worldRadius;
                }
            }
            else
            {
                // Manual mode subtracts the offset from the preset radius, for example 3000 − 500
                // = 2500.
                _worldRadius = MLoadedPreset.WorldRadius - _worldRadiusOffset;
            }

            // Fallback for a non-positive result, for example a manual radius of 400 with an
            // offset of 500. The 2000 is used as is and is not reduced by the offset.
            if ( _worldRadius <= 0f )
            {
                _worldRadius = 2000f;
            }

            // Each layer sits inside the previous one: world 4500 with offsets of 50 and 50 gives
            // space 4450 and sky 4400. The sky module scales its dome by that sky value.
            _spaceRadius = _worldRadius - _spaceRadiusOffset;


            _skyRadius = _spaceRadius - _skyRadiusOffset;
        }
        #endregion

        #region Update Functions
        public void MUpdate ()
        {
            // Runs only when the preset enables shafts and setup configured them. Intensity at or
            // below 0.01 counts as invisible.
            if ( MLoadedPreset.SunShaftsOn && checkedImgFxs [ 0 ] )
                if ( Owner.Cameras [ 0 ].GetComponent<SunShafts> ().sunShaftIntensity <= 0.01f )
                {
                    if ( casterSwitchReady ) SwitchShaftsCaster ();
                }
                else
                {
                    casterSwitchReady = true;
                    if ( casterSwitchInit ) SetShaftsCaster ();
                }
        }

        #region Internal Logics - Functions
        /// <summary>
        /// Toggles the shafts' source between the sun and the moon transforms. Any transform other
        /// than the sun is switched to the sun.
        /// </summary>
        private void SwitchShaftsCaster ()
        {
            if ( Owner.Cameras [ 0 ].GetComponent<SunShafts> ().sunTransform == Owner.CelestialBodiesModule.SunTransform )
            {
                Owner.Cameras [ 0 ].GetComponent<SunShafts> ().sunTransform = Owner.CelestialBodiesModule.MoonTransform;
            }
            else
            {
                Owner.Cameras [ 0 ].GetComponent<SunShafts> ().sunTransform = Owner.CelestialBodiesModule.SunTransform;
            }

            casterSwitchReady = false;
            casterSwitchInit = false;
        }

        /// <summary>
        /// Picks the moon during the Evening and Night phases and the sun in every other phase.
        /// </summary>
        private void SetShaftsCaster ()
        {
            if ( Owner.Cameras [ 0 ].GetComponent<SunShafts> () )
            {
                if ( MLoadedPreset.currentDayPhase == EGPreset.DayPhases.Evening ||
                     MLoadedPreset.currentDayPhase == EGPreset.DayPhases.Night )
                {
                    Owner.Cameras [ 0 ].GetComponent<SunShafts> ().sunTransform = Owner.CelestialBodiesModule.MoonTransform;
                }
                else
                {
                    Owner.Cameras [ 0 ].GetComponent<SunShafts> ().sunTransform = Owner.CelestialBodiesModule.SunTransform;
                }

                casterSwitchInit = false;
            }
        }

        private void SetDoF ()
        {
            Owner.Cameras [ 0 ].GetComponent<DepthOfField> ().focalLength = MLoadedPreset.FocalLength;
            Owner.Cameras [ 0 ].GetComponent<DepthOfField> ().focalSize = MLoadedPreset.FocalSize;
            Owner.Cameras [ 0 ].GetComponent<DepthOfField> ().aperture = MLoadedPreset.Aperture;
        }

        private void SetToneMapping ()
        {
            Owner.Cameras [ 0 ].GetComponent<Tonemapping> ().type = MLoadedPreset.ToneMapperType;
        }

        private void SetAA ()
        {
            Owner.Cameras [ 0 ].GetComponent<Antialiasing> ().mode = MLoadedPreset.AAMode;
        }
        #endregion

        #endregion

        #region Getters Setters
        /// <summary>
        /// Settable from outside, but SpaceRadius and SkyRadius are recomputed only when
        /// CalculateWorldScales runs again.
        /// </summary>
        public float WorldRadius
        {
            get { return _worldRadius; }
            set { _worldRadius = value; }
        }

        public float WorldRadiusOffset
        {
            get { return _worldRadiusOffset; }
        }

        public float SpaceRadius
        {
            get { return _spaceRadius; }
        }

        public float SkyRadius
        {
            get { return _skyRadius; }
        }
        #endregion
    }
    #endregion
}
