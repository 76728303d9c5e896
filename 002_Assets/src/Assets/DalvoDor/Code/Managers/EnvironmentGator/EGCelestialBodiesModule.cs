using UnityEngine;


namespace DalvoDor.EGSystem
{
    /// <summary>
    /// Drives the sun, moon and stars field from the loaded preset and the time module, and rotates
    /// EGSpace to match the time of day.
    /// </summary>
    [System.Serializable]
    public class EGCelestialBodiesModule : EGModule
    {
        #region --- FIELDS ---

        private EGSpace         _egSpace;   // Link to the big Sphere that will be EGSpace default structure

        private CelestialBody   _sun;       // This Sun is only for display
        private CelestialBody   _moon;      // This Moon is only for display
        private Transform       _sunTransform;
        private Transform       _moonTransform;
        private Transform       _starsFieldTransform;

        private Light           _sunLight;          // Sun Light
        private Light           _moonLight;         // Moon Light

        // STARS FIELD
        private Material        _starsFieldMat;
        private Vector2         _sfTextureOffset    =   Vector2.zero;

        // MOON
        private Material        _moonMat;
        private string          _moonPhase          = "Not Defined";
        private float           _moonDegreesMonthly,
                                _moonOneDayRotDegrees,
                                _moonOneWeekRotDegrees;

        #endregion




        #region --- PROPERTIES ---

        public Light SunLight
        {
            get { return _sunLight; }
            set { _sunLight = value; }
        }

        public Transform SunTransform
        {
            get { return _sunTransform; }
        }
        
        public CelestialBody CBSun
        {
            get { return _sun; }
            set { _sun = value; }
        }

        public CelestialBody CBMoon
        {
            get { return _moon; }
            set { _moon = value; }
        }

        public Light MoonLight
        {
            get { return _moonLight; }
            set { _moonLight = value; }
        }

        public Transform MoonTransform
        {
            get { return _moonTransform; }
        }

        public Material MoonMaterial
        {
            get { return _moonMat; }
            set { _moonMat = value; }
        }

        public Transform StarsFieldTransform
        {
            get { return _starsFieldTransform; }
        }
        
        public Material StarsFieldMat
        {
            get { return _starsFieldMat; }
            set { _starsFieldMat = value; }
        }

        // MOON
        public string MoonPhaseTxt
        {
            get {   return _moonPhase;  }
        }

        #endregion




        public void OnEnable()
        {
            // Registers this module as ID 3, Primary, revision 0.4, with no icon.
            InitModuleInfos("Celestial Bodies", 3, null, "Description: Sun. Moon. Other Orbitals.", ModuleType.Primary, 0.4f);
        }

        public override void InitModuleInfos(string pName, int pID, Sprite pIcon, string pDescription, ModuleType mType, float ScriptRevisionNumber)
        {
            base.InitModuleInfos(pName, pID, pIcon, pDescription, mType, ScriptRevisionNumber);
        }

        /// <summary>
        /// The curve-clearing loop below decrements and increments in the same step, so its index
        /// stays 0 and each pass removes the first key until the curve is empty.
        /// AnimationCurve.keys returns a fresh copy, so Length is re-read after every removal.
        /// </summary>
        public override void InitLogics(EGEngine pOwner)
        {
            base.InitLogics(pOwner);

            // EGSpace must be fetched first because everything after it reads SunHeightCurve or
            // its bodies.
            _egSpace = Owner.EGSpace.GetComponent<EGSpace>();   // Get a much more direct link to EGSpace

            // REMOVE Provisory Keys
            for (int KeysCount = 0; KeysCount < _egSpace.SunHeightCurve.keys.Length; KeysCount--, KeysCount++)
                 _egSpace.SunHeightCurve.RemoveKey(KeysCount); 

            // CREATE Keys
            _egSpace.SunHeightCurve.AddKey(Owner.TimeModule.DawnTimeKeyFrame, 0f); // SUNRISE TIME
            _egSpace.SunHeightCurve.AddKey(Owner.TimeModule.DuskTimeKeyFrame, 0f); // SUNSET TIME
            // Over a normalized day from 0 to 1, the curve is lowest at 0 and 1, peaks at 0.5 and
            // crosses zero at dawn and dusk.
            _egSpace.SunHeightCurve.AddKey(0.5f, MLoadedPreset.SunMaxHeight);     // SUN HIGHER EXTREME
            // Both ends get the same low value, so the curve at midnight is the same whether the
            // day starts or ends.
            _egSpace.SunHeightCurve.AddKey(0f, -MLoadedPreset.SunMaxHeight);      // SUN LOWER EXTREME
            _egSpace.SunHeightCurve.AddKey(1f, -MLoadedPreset.SunMaxHeight);      // SUN LOWER EXTREME

            // GET CBODIES TRANSFORM REFERENCE
            _sunTransform     =    _egSpace.GetCB("Sun").transform;
            // Bodies are looked up by the names Sun, Moon and StarsField, so each must exist in
            // EGSpace.
            _moonTransform    =    _egSpace.GetCB("Moon").transform;
            _starsFieldTransform = _egSpace.GetCB("StarsField").transform;

            // Must run after the moon transform is fetched, since MoonPhase reads its first child.
            // The phase is set from Week only here, and MUpdate does not refresh it.
            MoonPhase(Owner.TimeModule.Week);   // IT'S used to define the Moon's phase

            SunSetup();                             //*** MOVE VALUES
            MoonSetup();                            //*** MOVE VALUES
            // The setups need the transforms above. StarsFieldSetup reads _starsFieldTransform
            // directly.
            StarsFieldSetup();                      // SETUP(CBODY* & OTHER) VALUES ON BASE OF EGPreset'S CURRENT (ACTIVE) PRESET
                                                    // *CELESTIAL BODY

            //  Adjusts the SCENEMODULE's WORLD and SPACE SCALE on BASE of EGPreset
            if (_egSpace.transform.localScale == Vector3.one || _egSpace.transform.localScale == Vector3.zero)
                ScaleEGSpace();

            // The scale step above runs only while the scale is still one or zero, so an EGSpace
            // that is already scaled keeps its scale. Passing false here takes only a deltaTime
            // step toward the target rotation.
            RotateSunMoon(false);
        }

        /// <summary>
        /// Rebuilds the sun height curve every call, so changes to dawn and dusk in TimeModule show
        /// up on the next update. It then snaps EGSpace to the target rotation.
        /// </summary>
        public void MUpdate()
        {
            // REMOVE Provisory Keys
            for (int KeysCount = 0; KeysCount < _egSpace.SunHeightCurve.keys.Length; KeysCount--, KeysCount++)
                _egSpace.SunHeightCurve.RemoveKey(KeysCount);

            // CREATE Keys
            _egSpace.SunHeightCurve.AddKey(Owner.TimeModule.DawnTimeKeyFrame, 0f); // SUNRISE TIME
            _egSpace.SunHeightCurve.AddKey(Owner.TimeModule.DuskTimeKeyFrame, 0f); // SUNSET TIME
            _egSpace.SunHeightCurve.AddKey(0.5f, MLoadedPreset.SunMaxHeight);     // SUN HIGHER EXTREME
            _egSpace.SunHeightCurve.AddKey(00.0f, -MLoadedPreset.SunMaxHeight);   // SUN LOWER EXTREME
            _egSpace.SunHeightCurve.AddKey(1.0f, -MLoadedPreset.SunMaxHeight);    // SUN LOWER EXTREME

            SunSetup();                             //*** MOVE VALUES
            MoonSetup();                            //*** MOVE VALUES
            StarsFieldSetup();                      // SETUP(CBODY* & OTHER) VALUES ON BASE OF EGPreset'S CURRENT (ACTIVE) PRESET
                                                    // *CELESTIAL BODY


            //  ADDED FOR UPDATE PURPOSE. ALSO in INIT
            RotateSunMoon(true);    
        }

        //  Adjusts the SCENEMODULE's WORLD and SPACE SCALE on BASE of EGPreset
        public void ScaleEGSpace()
        {
            if(Owner.EGSpace != null)
            {
                Owner.TimeModule.MidNight();

                // Tilts EGSpace after MidNight so the bodies are placed from a known night
                // orientation.
                _egSpace.transform.rotation                                         =   Quaternion.Euler(-90f, 0f, 0f); // SETS EGSpace's Rotation where Night was, before Layout
                // Uniform scale equal to SpaceRadius. For example, a radius of 1000 gives (1000,
                // 1000, 1000).
                _egSpace.transform.localScale           =   Vector3.one * Owner.SceneModule.SpaceRadius;

                SetSunPosition();  //  Moves away Sun from EGSpace's Center. Goes DOWN as it IS EGSpace's TRANSFORM A POS.
                SetMoonPosition(); //  Moves away Moon from EGSpace's Center. Goes UP as it IS EGSpace's TRANSFORM A POS.
            }
        }


        #region --- SUN ---

        public void SunSetup() //   Setup SUN on BASE of EGPreset
        {
            //----------  Gets SUN component
            if (_sun == null) _sun = _egSpace.CelestialBodies.Find(body => body.name == "Sun").GetComponent<CelestialBody>();

            //----------  Setup CELESTIAL BODY : SCALE
            _sun.MyScale = MLoadedPreset.SunScale;
            _sun.SetMesh();
            _sun.SetScale();


            //----------  Setup LIGHT
            if (_sun.HasLight) _sunLight = _sun.GetComponent<Light>();

            _sunLight.bounceIntensity               = MLoadedPreset.SunBounceIntensity;
            _sunLight.shadows                       = MLoadedPreset.SunShadows;
            _sunLight.shadowBias                    = MLoadedPreset.SunShadowBias;
            _sunLight.shadowNormalBias              = MLoadedPreset.SunShadowNormalBias;
            // Sun shadow strength is clamped to 0..1 before it is assigned.
            _sunLight.shadowStrength                = Mathf.Clamp01(MLoadedPreset.SunShadowStrength);
            _sunLight.shadowNearPlane               = MLoadedPreset.SunShadowNearPlane;


            //----------  Setup CELESTIAL BODY : LENS FLARE
            _sun.UseLensFlare = MLoadedPreset.SunUsesFlare;
            // The flare is replaced only when the preset supplies one. Otherwise the current flare
            // stays.
            if (_sun.UseLensFlare && MLoadedPreset.SunFlare != null) _sun.SetLensFlareFlare(MLoadedPreset.SunFlare);

        }

        #endregion




        #region --- MOON ---

        public void MoonSetup() //   Setup MOON on BASE of EGPreset
        {
            //----------  Gets MOON component
            if (_moon == null) _moon = _egSpace.CelestialBodies.Find(body => body.name == "Moon").GetComponent<CelestialBody>();

            //----------  Setup CELESTIAL BODY : SCALE
            _moon.MyScale = MLoadedPreset.MoonScale;
            _moon.SetMesh();
            _moon.SetScale();


            //----------  Setup LIGHT
            if (_moon.HasLight) _moonLight = _moon.GetComponent<Light>();

            _moonLight.renderMode                   = MLoadedPreset.MoonRenderMode;
            _moonLight.bounceIntensity              = MLoadedPreset.MoonBounceIntensity;
            _moonLight.shadows                      = MLoadedPreset.MoonShadows;
            _moonLight.shadowBias                   = MLoadedPreset.MoonShadowBias;
            _moonLight.shadowNormalBias             = MLoadedPreset.MoonShadowNormalBias;
            _moonLight.shadowStrength               = MLoadedPreset.MoonShadowStrength;
            _moonLight.shadowNearPlane              = MLoadedPreset.MoonShadowNearPlane;
        }

        public void MoonPhase(int phase)
        {
            // sharedMaterial is edited, so every renderer that uses this material sees the phase
            // change.
            _moonMat    =   _moonTransform.GetChild(0).transform.GetComponent<Renderer>().sharedMaterial;
            // A scale of 0.5 shows one quadrant of a 2x2 texture, and the offset picks the
            // quadrant. Cases 1 and 4 and the default all show quadrant (0.5, 0.5).
            _moonMat.mainTextureScale                           = new Vector2(0.5f, 0.5f);

            switch (phase)
            {
                case 1: //    "NEW MOON" SELECTED
                    _moonPhase      = "New Moon";
                    _moonMat.mainTextureOffset                  = new Vector2(0.5f, 0.5f);
                    break;

                case 2: //    "FULL MOON" SELECTED
                    _moonPhase      = "Full Moon";
                    _moonMat.mainTextureOffset                  = new Vector2(0.0f, 0.5f);
                    break;

                case 3: //    "FIRST QUARTER" SELECTED
                    _moonPhase      = "First Quarter";
                    _moonMat.mainTextureOffset                  = new Vector2(0.0f, 0.0f);
                    break;

                case 4: //    "TO DEFINE" SELECTED
                    _moonPhase      = "To Define";
                    _moonMat.mainTextureOffset                  = new Vector2(0.5f, 0.5f);
                    break;

                default:
                    _moonPhase      = "Not Defined";
                    _moonMat.mainTextureOffset                  = new Vector2(0.5f, 0.5f);
                    break;
            }
        }

        #endregion




        #region --- STARS FIELD ---

        public void StarsFieldSetup() //   Setup STARS FIELD on BASE of EGPreset
        {
            //----------  Setup CELESTIAL BODY : RENDERER
            _starsFieldMat  = _starsFieldTransform.GetComponent<Renderer>().sharedMaterial;

            // Without a preset texture, the material keeps its current _MainTex.
            if(MLoadedPreset.StarsFieldTexture   != null)
                _starsFieldMat.SetTexture("_MainTex", MLoadedPreset.StarsFieldTexture);

            _starsFieldMat.SetColor("_Tint", MLoadedPreset.StarsFieldColor);

            _sfTextureOffset.Set(0f, 0f);
        }

        #endregion




        #region --- VARIOUS ---

        public void SetSunPosition()
        {
            if(Owner.EGSpace != null)
            {
                // This sets world position, so with SpaceRadius 1000 the sun ends at (0, -1000, 0)
                // in world space.
                _sunTransform.position      = Vector3.zero;      // RESETS POSITION CENTER OF EGSPACE

                _sunTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);   // RESETS LOCAL ROTATION only


                //  ***IMPORTANT   OFFSET POSITION IS MULTIPLIED BY THE SPACE'S RADIUS INSTEAD OF WORLD'S RADIUS!
                _sunTransform.position =   _sunTransform.position - (Vector3.up * Owner.SceneModule.SpaceRadius);
            }
        }

        public void SetMoonPosition()
        {
            if(Owner.EGSpace != null)
            {
                _moonTransform.position      = Vector3.zero;      // RESETS POSITION CENTER OF EGSPACE
                _moonTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);   // RESETS LOCAL ROTATION only
                

                //  ***IMPORTANT   OFFSET POSITION IS MULTIPLIED BY THE SPACE'S RADIUS INSTEAD OF WORLD'S RADIUS!
                _moonTransform.position =   _moonTransform.position + (Vector3.up * Owner.SceneModule.SpaceRadius);
                
                // Range is one third over the world radius. For example, a WorldRadius of 300
                // gives a range of 400.
                _moonLight.range                            = Owner.SceneModule.WorldRadius + (Owner.SceneModule.WorldRadius / 3);
            }
        }

        private void RotateSunMoon(bool update)
        {
            if(Owner != null)
            {
                // X is the curve value times 90, so a peak of 1 gives 90 degrees. Y turns one full
                // circle per day: with StartRotationY 0 and t = 0.25, Y is 0 + 90 + 180 = 270.
                Quaternion EGSpaceRotation = Quaternion.Euler(   // CALCULATE THE INIT ROTATION TO GET A DESIRED EG SPACE S ROTATION IN THE CURRENT TIME OF THE DAY;
                _egSpace.SunHeightCurve.Evaluate(  Owner.TimeModule.TimeRampModifierUniversal ) * 90f,    // SUN HEIGHT AT THE CURRENT TIME OF THE DAY
                _egSpace.StartRotationY + 360f * Owner.TimeModule.TimeRampModifierUniversal + 180f,   // WHAT THE SPACE SETTINGS ARE PUTTING O SUN, MOON & STARS, RIGHT NOW
                0f
                );

                // SMOOTH SUN AND MOON MOVEMENT THROUGH THE SKY
                _egSpace.transform.rotation = Quaternion.Slerp(_egSpace.transform.rotation, EGSpaceRotation, (!update) ? Time.deltaTime : 1f);
            }
        }

        public void TestMoonRotateAround(float rotation)
        {
            // Rotates around the parent's position about world forward, and only changes the range
            // for spot lights.
            _moonTransform.RotateAround(_moonTransform.transform.parent.position, Vector3.forward, rotation);
            if (Owner.LoadedPreset.MoonLightType == LightType.Spot)
                _moonLight.range = Owner.SceneModule.WorldRadius + (Owner.SceneModule.WorldRadius / 2);
        }

        #endregion
    }
}
