/*
 * Drives the sky dome. It scales the sky object to the scene module's sky radius, rotates the
 * skybox material, and keeps three GSphere components updated with the day phase and the weather.
 * OnEnable subscribes to the weather-change event and OnDisable removes the handler. InitLogics
 * looks up the spheres and runs their first update with the init flag; after that, MUpdate rotates
 * the skybox and updates the spheres each frame.
 */
using DalvoDor.EGSystem.Enumerations;
using UnityEngine;

namespace DalvoDor.EGSystem
{
    #region SkyModule
    [System.Serializable]
    public class EGSkyModule : EGModule
    {

        private EGSky _egSky;
        /// <summary>
        /// Taken, in order, from the first three entries of the sky's GSpheres list.
        /// </summary>
        private GSphere gs1, gs2, gs3;

        public EGSkyModule ()
        {
        }

        public void OnEnable ()
        {
            InitModuleInfos ( "Sky",
                              5,
                              null,
                              "The EG can handle 6(+2) types of SkyBoxes.\nPlease refer to the doc for more infos.",
                              ModuleType.Primary,
                              0.8f);

            EGEvents.OnWexChanged+= UpdateGSpheresWexCondition;
        }

        public override void InitModuleInfos ( string pName , int pID , Sprite pIcon , string pDescription , ModuleType mType ,
                                              float ScriptRevisionNumber )
        {
            base.InitModuleInfos ( pName , pID , pIcon , pDescription , mType , ScriptRevisionNumber );
        }

        public override void InitLogics ( EGEngine pOwner )
        {
            base.InitLogics ( pOwner );

            IsActive = true;

            _egSky = Owner.EGSky.GetComponent<EGSky> ();

            // Only an unscaled sky (scale one or zero) is rescaled, so a hand-set scale is kept.
            // The scene module's SkyRadius must already be computed at this point.
            if ( _egSky.transform.localScale == Vector3.one || _egSky.transform.localScale == Vector3.zero )
            {
                ScaleEGSky ();
            }

            InitGSpheres ();
            UpdateGSpheres ( true );
        }

        public void MUpdate ()
        {
            SkyBoxRotation ();
            UpdateGSpheres ( false );
        }

        public void ScaleEGSky ()
        {
            // Sets a uniform scale equal to the sky radius, for example 4400 on each axis. Child 0
            // then spans 0.96 × 4400 = 4224.
            _egSky.transform.localScale = Vector3.one*Owner.SceneModule.SkyRadius;

            _egSky.transform.GetChild ( 0 ).transform.localScale = new Vector3 ( 0.96f , 0.96f , 0.96f );
            _egSky.transform.GetChild ( 1 ).transform.localScale = new Vector3 ( 0.98f , 0.94f , 0.98f );
            _egSky.transform.GetChild ( 2 ).transform.localScale = new Vector3 ( 0.99f , 0.99f , 0.99f );

            // Local position is in the parent's scaled space, so 0.1 lifts child 2 by about 440
            // units at a scale of 4400.
            _egSky.transform.GetChild ( 2 ).transform.localPosition = new Vector3 ( 0f , 0.1f , 0f );
        }

        private void SkyBoxRotation()
        {
            // Skipped when no skybox material is set, in Procedural and Experimental sky modes, or
            // when the preset turns rotation off.
            if ( RenderSettings.skybox != null && MLoadedPreset.SkyBoxMode != EGPreset.SkyBoxModes.Procedural && MLoadedPreset.SkyBoxMode != EGPreset.SkyBoxModes.Experimental && MLoadedPreset.RotateSkyBox)
            {
                var rot = RenderSettings.skybox.GetFloat ( "_Rotation" );
                // The speed is per second: 2 at a 0.02-second frame adds 0.04 to the material's
                // rotation.
                rot += MLoadedPreset.SkyBoxRotationSpeed * Time.deltaTime;

                RenderSettings.skybox.SetFloat ( "_Rotation" , rot );
            }
        }

        void InitGSpheres ()
        {
            // Needs at least three entries; entries past index 2 are ignored.
            for ( int i = 0 ; i < _egSky.GSpheres.Count ; i++ )
            {
                if ( i == 0 )
                {
                    gs1 = _egSky.GSpheres [ i ].GetComponent<GSphere> ();
                }
                else if ( i == 1 )
                {
                    gs2 = _egSky.GSpheres [ i ].GetComponent<GSphere> ();
                }
                else if ( i == 2 ) gs3 = _egSky.GSpheres [ i ].GetComponent<GSphere> ();
            }

            // All three spheres share the current weather and cloud set and differ only in
            // subtype: Overcast, Horizon and Top.
            gs1.Init ( MLoadedPreset.WeatherNow , EGEnumerations.GSphereTypes.Cloud , EGEnumerations.GSphereSubTypes.Overcast , MLoadedPreset.EGCloudsSet );
            gs2.Init ( MLoadedPreset.WeatherNow , EGEnumerations.GSphereTypes.Cloud , EGEnumerations.GSphereSubTypes.Horizon , MLoadedPreset.EGCloudsSet );
            gs3.Init ( MLoadedPreset.WeatherNow , EGEnumerations.GSphereTypes.Cloud , EGEnumerations.GSphereSubTypes.Top , MLoadedPreset.EGCloudsSet );
        }

        void UpdateGSpheres ( bool pInit )
        {
            gs1.MUpdate ( pInit , MLoadedPreset.currentDayPhase );
            gs2.MUpdate ( pInit , MLoadedPreset.currentDayPhase );
            gs3.MUpdate ( pInit , MLoadedPreset.currentDayPhase );
        }

        void UpdateGSpheresWexCondition()
        {
            // The event can arrive before InitLogics has looked up the spheres, so nothing happens
            // until all three exist.
            if ( gs1 != null && gs2 != null && gs3 != null )
            {
                gs1.SetWexCondition ( MLoadedPreset.WeatherNow );
                gs2.SetWexCondition ( MLoadedPreset.WeatherNow );
                gs3.SetWexCondition ( MLoadedPreset.WeatherNow );
            }
        }

        void OnDisable ()
        {
            EGEvents.OnWexChanged -= UpdateGSpheresWexCondition;
        }

        public GSphere GS1
        {
            get { return gs1; }
        }

        public GSphere GS2
        {
            get { return gs2; }
        }

        public GSphere GS3
        {
            get { return gs3; }
        }
    }
    #endregion
}
