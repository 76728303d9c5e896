/*
 * This is the central scene component. It holds the loaded preset, the settings, the camera list
 * and the module objects, and it drives those modules. CheckSetModsAndPre creates any missing
 * module, gives each one the loaded preset and rebuilds ModulesList. Start then calls InitLogics,
 * which hands this engine to each module, and Update ticks the modules in a fixed order every
 * frame. The static Instance points to the most recently awakened engine. Other components reach
 * the time module, cameras and preset through this object, for example CelestialBody via
 * EGSpace.Owner.
 */
using System.Collections.Generic;
using UnityEngine;
using DalvoDor.EGSystem.Enumerations;
using System;

namespace DalvoDor.EGSystem
{
    /// <summary>
    /// This is the MAIN ENGIN APP Singularity.
    /// </summary>
    [Serializable]
    public class EGEngine : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so when several engines exist the last one to wake wins. OnDestroy sets it
        /// back to null.
        /// </summary>
        public static EGEngine Instance;

        /// <summary>
        /// Copied into EngineVersion by OnValidate and GetEGVersion, so the serialized field shows
        /// this value.
        /// </summary>
        private const string vers = "6.0.3.0";

        public string EngineVersion;

        #region AUX VARS
        
        /// <summary>
        /// CelestialBody uses Cameras[0] as the player look-at target. InitComponents empties this
        /// list.
        /// </summary>
        [Header("CAMERAS")]
        public List<Camera> Cameras;

        public Transform TransformToFollow;

        /// <summary>
        /// The preset that supplies all module content. CheckSetModsAndPre reads it for every
        /// module and expects it to be non-null.
        /// </summary>
        [Header("PRESET")]
        [SerializeField]
        private EGPreset _loadedPreset;

        /// <summary>
        /// Supplies DebugEngine, which Awake, OnEnable, Start and OnValidate read, and
        /// PresetsInFolder, which LoadPreset uses. It must be assigned before Awake.
        /// </summary>
        [Header("SETTINGS")]
        [SerializeField]
        private EGSettings _settings;

        /// <summary>
        /// Rebuilt by CheckSetModsAndPre in its registration order.
        /// </summary>
        [Header("MODULES")]
        [SerializeField]
        public List<EGModule> ModulesList;

        // Modules
        [SerializeField]
        private EGTimeModule _timeModule;
        [SerializeField]
        private EGEventsModule _eventsModule;
        [SerializeField]
        private EGCurvesModule _curvesModule;
        [SerializeField]
        private EGGradientsModule _gradientsModule;
        [SerializeField]
        private EGCelestialBodiesModule _celestialBodiesModule;
        [SerializeField]
        private EGSceneModule _sceneModule;
        [SerializeField]
        private EGSkyModule _skyModule;
        [SerializeField]
        private EGIlluminationModule _illuminationModule;
        [SerializeField]
        private EGWeatherModule _weatherModule;
        /// <summary>
        /// Set only through serialization. This class never creates, initialises or ticks it.
        /// </summary>
        [SerializeField]
        private EGTestModule _testModule;

        [Header("GAME OBJECTS")]
        public GameObject EGSpace;

        public GameObject EGSky;

        public GameObject EGGeo;

        #endregion
        
        #region GETTERS/SETTERS

        public EGPreset LoadedPreset
        {
            get
            {
                return _loadedPreset;
            }
            set
            {
                _loadedPreset = value;
            }
        }
        #endregion

        #region UNITY METHODS        

        void Awake()
        {
            if (Settings.DebugEngine)
            {
                Debug.Log("EGEngine Awake");
            }
            //Singleton Instance
            Instance = this;            
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        private void OnEnable()
        {
            if (Settings.DebugEngine)
            {
                Debug.Log("EGEngine OnEnable");  
            }              
        }

        private void Start()
        {
            if (Settings.DebugEngine)
            {
                Debug.Log("EGEngine Start. InitLogics().");
            }
            InitLogics();
        }

        void OnValidate()
        {
            if (Settings.DebugEngine)
            {
                Debug.Log("EGEngine.OnValidate()");
            }
            // The editor calls this when inspector values load or change, which keeps
            // EngineVersion in sync with vers.
            EngineVersion = vers;
        }
        #endregion


        #region EGMETHODS


        /// <summary>
        /// This method check if both settings and presets are loaded in EGMain object
        /// </summary>
        public void ModsAndPresetCheckAndSet(bool inEditor)
        {
            // The inEditor argument is not read. Both editor and runtime callers get the same
            // work.
            CheckSetModsAndPre();
        }

        public void CheckSetModsAndPre()
        {
            //Do NOT delete this is a safeguard
            if (this.ModulesList != null)
            {
                // The list is cleared before modules are registered again, so repeated calls don't
                // pile up entries.
                ModulesList.Clear();
            }
            else
            {
                ModulesList = new List<EGModule>();
            }
            // Each module is either reused or created in memory with CreateInstance. In both cases
            // it is then initialised from the current LoadedPreset.
            if (_timeModule != null)
            {
                _timeModule.InitContent(this.LoadedPreset);
            }
            else
            {
                _timeModule = ScriptableObject.CreateInstance<EGTimeModule>();
                _timeModule.InitContent(this.LoadedPreset);
            }

            if (_eventsModule != null)
            {
                _eventsModule.InitContent(this.LoadedPreset);
            }
            else
            {
                _eventsModule = ScriptableObject.CreateInstance<EGEventsModule>();
                _eventsModule.InitContent(this.LoadedPreset);                
            }

            if (_curvesModule != null)
            {
                _curvesModule.InitContent(this.LoadedPreset);                
            }
            else
            {
                _curvesModule = ScriptableObject.CreateInstance<EGCurvesModule>();
                _curvesModule.InitContent(this.LoadedPreset);
            }

            if (_gradientsModule != null)
            {
                _gradientsModule.InitContent(this.LoadedPreset);                
            }
            else
            {
                _gradientsModule = ScriptableObject.CreateInstance<EGGradientsModule>();
                _gradientsModule.InitContent(this.LoadedPreset);
            }

            if (_celestialBodiesModule != null)
            {
                _celestialBodiesModule.InitContent(this.LoadedPreset);
            }
            else
            {
                _celestialBodiesModule = ScriptableObject.CreateInstance<EGCelestialBodiesModule>();
                _celestialBodiesModule.InitContent(this.LoadedPreset);
            }

            if (_sceneModule != null)
            {
                _sceneModule.InitContent(this.LoadedPreset);
            }
            else
            {
                _sceneModule = ScriptableObject.CreateInstance<EGSceneModule>();
                _sceneModule.InitContent(this.LoadedPreset);
            }

            if (_skyModule != null)
            {
                _skyModule.InitContent(this.LoadedPreset);
            }
            else
            {
                _skyModule = ScriptableObject.CreateInstance<EGSkyModule>();
                _skyModule.InitContent(this.LoadedPreset);
            }

            if (_illuminationModule != null)
            {
                _illuminationModule.InitContent(this.LoadedPreset);
            }
            else
            {
                _illuminationModule = ScriptableObject.CreateInstance<EGIlluminationModule>();
                _illuminationModule.InitContent(this.LoadedPreset);
            }

            if (_weatherModule != null)
            {
                _weatherModule.InitContent(this.LoadedPreset);
            }
            else
            {
                _weatherModule = ScriptableObject.CreateInstance<EGWeatherModule>();
                _weatherModule.InitContent(this.LoadedPreset);
            }
            if (this.ModulesList != null)
            {

                // Registration order is time, events, curves, gradients, celestial bodies, scene,
                // sky, illumination, weather. The Contains check keeps a module from being listed
                // twice.
                if (!this.ModulesList.Contains(_timeModule))
                {
                    this.ModulesList.Add(_timeModule);
                }
                if (!this.ModulesList.Contains(_eventsModule))
                {
                    this.ModulesList.Add(_eventsModule);
                }
                if (!this.ModulesList.Contains(_curvesModule))
                {
                    this.ModulesList.Add(_curvesModule);
                }
                if (!this.ModulesList.Contains(_gradientsModule))
                {
                    this.ModulesList.Add(_gradientsModule);
                }
                if (!this.ModulesList.Contains(_celestialBodiesModule))
                {
                    this.ModulesList.Add(_celestialBodiesModule);
                }
                if (!this.ModulesList.Contains(_sceneModule))
                {
                    this.ModulesList.Add(_sceneModule);
                }
                if (!this.ModulesList.Contains(_skyModule))
                {
                    this.ModulesList.Add(_skyModule);
                }
                if (!this.ModulesList.Contains(_illuminationModule))
                {
                    this.ModulesList.Add(_illuminationModule);
                }
                if (!this.ModulesList.Contains(_weatherModule))
                {
                    this.ModulesList.Add(_weatherModule);
                }
            }

            // A new preset gets all of its curves and gradients initialised once. Clearing isNew
            // afterwards stops later calls from resetting them.
            if (this.LoadedPreset.isNew)
            {
                if (Settings.DebugEngine)
                {
                    Debug.Log("Preset isNew : " + LoadedPreset.isNew.ToString());
                }
                _curvesModule.InitializeCurves("All");
                _gradientsModule.InitializeGradients("All");

                LoadedPreset.isNew = false;

                if (Settings.DebugEngine)
                {
                    Debug.Log("Preset isNew : " + LoadedPreset.isNew.ToString());
                }
            }
            
        }

        public void InitLogics()
        {
            // This order differs from registration: time, events, scene, celestial bodies, curves,
            // gradients, sky, weather, illumination. Every module must already exist, either from
            // serialization or from an earlier CheckSetModsAndPre call.
            _timeModule.InitLogics(this);
            _eventsModule.InitLogics(this);
            _sceneModule.InitLogics(this);
            _celestialBodiesModule.InitLogics(this);
            _curvesModule.InitLogics(this);
            _gradientsModule.InitLogics(this);
            _skyModule.InitLogics(this);
            _weatherModule.InitLogics(this);
            _illuminationModule.InitLogics(this);
        }

        public void InitComponents()
        {
            // Either branch leaves Cameras as an empty, non-null list.
            if (Cameras == null)
            {
                Cameras = new List<Camera>();
            }
            else
            {
                Cameras.Clear();
            }
        }

        public void LoadPreset(int pId)
        {
            // List.Find returns the first preset with this ID, or null when none matches. That
            // result replaces the loaded preset in either case.
            _loadedPreset = _settings.PresetsInFolder.Find((EGPreset a) => a.ID == pId);
        }


        public string GetEGVersion()
        {
            // Refreshes the serialized field before returning it, so the field and the constant
            // always match here.
            EngineVersion = vers;
            return EngineVersion;
        }

        public void Update()
        {
            // Ticks time, events, scene, celestial bodies, curves, gradients, weather and then
            // sky. The illumination module is initialised in InitLogics but gets no MUpdate call
            // here.
            _timeModule.MUpdate();
            _eventsModule.MUpdate();
            _sceneModule.MUpdate();
            _celestialBodiesModule.MUpdate();
            _curvesModule.MUpdate();
            _gradientsModule.MUpdate();
            _weatherModule.MUpdate();
            _skyModule.MUpdate();

        }
        #endregion


        #region MODULES ACCESORS

        /// <summary>
        /// This is the path to the current EGSettings Object
        /// </summary>
        /// <returns>EGSettings</returns>
        public EGSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        /// <summary>
        /// This is the path to the EGTimeModule
        /// </summary>
        /// <returns>EGTimeModule</returns>
        public EGTimeModule TimeModule
        {
            // Read-only from outside. The module behind it is replaced only inside
            // CheckSetModsAndPre, and the other module accessors follow the same rule.
            get
            {
                return _timeModule;
            }            
        }

        /// <summary>
        /// This is the path to the EGEventsModule
        /// </summary>
        /// <returns>EGEventsModule</returns>
        public EGEventsModule EventsModule
        {
            get
            {
                return _eventsModule;
            }
        }

        /// <summary>
        /// This is the path to the EGCurvesModule
        /// </summary>
        /// <returns>EGCurvesModule</returns>
        public EGCurvesModule CurvesModule
        {
            get
            {
                return _curvesModule;
            }
        }

        /// <summary>
        /// This is the path to the EGGradientsModule
        /// </summary>
        /// <returns>EGGradientsModule</returns>
        public EGGradientsModule GradientsModule
        {
            get
            {
                return _gradientsModule;
            }
        }

        /// <summary>
        /// This is the path to the EGCelestialBodiesModule
        /// </summary>
        /// <returns>EGCelestialBodiesModule</returns>
        public EGCelestialBodiesModule CelestialBodiesModule
        {
            get
            {
                return _celestialBodiesModule;
            }
        }

        /// <summary>
        /// This is the path to the EGSceneModule
        /// </summary>
        /// <returns>EGSceneModule</returns>
        public EGSceneModule SceneModule
        {
            get
            {
                return _sceneModule;
            }
        }

        /// <summary>
        /// This is the path to the EGSkyModule
        /// </summary>
        /// <returns>EGSkyModule</returns>
        public EGSkyModule SkyModule
        {
            get
            {
                return _skyModule;
            }
        }

        /// <summary>
        /// This is the path to the EGIlluminationModule
        /// </summary>
        /// <returns>EGIlluminationModule</returns>
        public EGIlluminationModule IlluminationModule
        {
            get
            {
                return _illuminationModule;
            }
        }

        /// <summary>
        /// This is the path to the EGWeatherModule
        /// </summary>
        /// <returns>EGWeatherModule</returns>
        public EGWeatherModule WeatherModule
        {
            get
            {
                return _weatherModule;
            }
        }

        /// <summary>
        /// This is the path to the EGTestModule
        /// </summary>
        /// <returns>EGTestModule</returns>
        public EGTestModule TestModule
        {
            get
            {
                return _testModule;
            }
        }
        #endregion


    }
}
