// Builder of Build_Stream_Main's weather (helper "env"): Environment Gator v6 (EG with its preset, settings, space, sky,
// elements), WeatherManager, SeasonController, SunHeightSound, a pond and the in-game EG editor GUI.
using DalvoDor.EGSystem;
using DalvoDor.EGSystem.Enumerations;
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static Material Mat() { return new Material(Shader.Find("Standard")); }

        static GameObject Rendered(string name, Transform parent)
        {
            var go = Obj(name, parent);
            go.AddComponent<MeshRenderer>().sharedMaterial = Mat();
            return go;
        }

        // The preset asset: the four weather conditions with their inspector values.
        static EGPreset WeatherPreset()
        {
            var p = ScriptableObject.CreateInstance<EGPreset>();
            p.Init("GoldDigger", 0, "Gold Digger day and weather", false, false);
            p.DayNightCycle = true; p.SunMaxHeight = 1f; p.CycleStartTime = 8f; p.WeekCount = 1;
            p.AmbientLightSource = EGPreset.AmbientLightSources.Gradient;
            p.UseElementsGator = true;
            p.WeatherSimulationType = EGPreset.WeatherSimulationTypes.Dynamic;
            //                         prob overcast horizon top  precProb precInt temp  light
            float[,] w = { { 50, 0f, 0.2f, 0.2f, 0, 0, 24, 0 }, { 30, 0.3f, 0.5f, 0.5f, 0, 0, 20, 20 },
                           { 15, 0.8f, 0.8f, 0.8f, 40, 10, 15, 50 }, { 5, 1f, 1f, 1f, 100, 60, 12, 70 } };
            for (int i = 0; i < 4; i++)
            {
                var c = p.CustomWeatherConditions[i];
                c.Probability = w[i, 0]; c.Overcast = w[i, 1]; c.OvcExposure = 1f; c.Horizon = w[i, 2]; c.Top = w[i, 3];
                c.PrecipitationProbability = w[i, 4]; c.PrecipitationIntensity = w[i, 5]; c.Temperature = w[i, 6];
                c.LightsModifier = w[i, 7]; c.ConditionLength = new Vector2(0.25f, 0.5f); c.ParticleCloudsAlpha = 0.5f;
            }
            p.WeatherNow = p.CustomWeatherConditions[0];
            p.WeatherForecast = p.CustomWeatherConditions[1];
            p.EGCloudsSet = new EGCloudsSet { TransitionsSpeed = 0.5f, GS1IsActive = true, GS2IsActive = true, GS3IsActive = true };
            return p;
        }

        static partial void WorldWeather()
        {
            var preset = WeatherPreset();
            var eg = Obj("EG");
            eg.SetActive(false);
            var engine = eg.AddComponent<EGEngine>();
            engine.Settings = ScriptableObject.CreateInstance<EGSettings>();
            engine.Settings.DefaultPreset = preset;
            engine.Settings.DevMode = true; // the EG editor's dev mode: its GUI below is the developer overlay
            engine.Settings.PresetsInFolder.Add(preset);
            engine.LoadedPreset = preset;
            engine.Cameras = new System.Collections.Generic.List<Camera> { Camera.main };

            engine.EGSpace = Obj("EGSpace", eg.transform);
            var space = engine.EGSpace.AddComponent<EGSpace>();
            space.SunHeightCurve = new AnimationCurve();
            foreach (var name in new[] { "Sun", "Moon" })
            {
                var cb = Obj(name, space.transform);
                var body = cb.AddComponent<CelestialBody>();
                body.cType = name == "Sun" ? CelestialBody.CelestialTypes.Sun : CelestialBody.CelestialTypes.Moon2D;
                body.HasLight = true;
                cb.AddComponent<Light>().type = LightType.Directional;
                cb.AddComponent<LensFlare>();
                Rendered(name == "Sun" ? "SunCircle" : "MoonMesh", cb.transform);
                space.CelestialBodies.Add(cb);
            }
            space.CelestialBodies.Add(Rendered("StarsField", space.transform));

            engine.EGSky = Obj("EGSky", eg.transform);
            var sky = engine.EGSky.AddComponent<EGSky>();
            for (int i = 1; i <= 3; i++)
            {
                var gs = Rendered("GSphere" + i, sky.transform);
                gs.AddComponent<GSphere>();
                sky.GSpheres.Add(gs);
            }
            engine.EGGeo = Obj("EGGeo", eg.transform);

            // The EG editor saved its module assets into the scene; new presets get their default curves and gradients.
            engine.ModsAndPresetCheckAndSet(true);
            engine.InitLogics();
            preset.isNew = true;
            engine.ModsAndPresetCheckAndSet(true);
            eg.SetActive(true);

            var elements = Obj("ElementsGator");
            elements.SetActive(false);
            elements.AddComponent<DalvoDor.EGSystem.ElementsGator>().TransformToFollow = Camera.main != null ? Camera.main.transform : null;
            foreach (var type in new[] { EGEnumerations.GElementType.Rain, EGEnumerations.GElementType.Snow })
            {
                var ps = Obj("PS_" + type, elements.transform);
                ps.AddComponent<ParticleSystem>();
                ps.AddComponent<ParticleSystemRenderer>().sharedMaterial = Mat();
                var ge = ps.AddComponent<GElement>();
                ge.Type = type; ge.Activated = true; ge.EmissionRange = new Vector2(100f, 500f);
            }
            elements.SetActive(true);

            var weather = Obj("WeatherManager");
            var seasons = weather.AddComponent<SeasonController>();
            seasons.DestinationPresent = preset;
            for (int i = 0; i < 4; i++) seasons.SeasonPresents.Add(preset);
            weather.AddComponent<WeatherManager>().SeasonsController = seasons;
            weather.AddComponent<WeatherCheater>();

            var sound = Obj("SunHeightSound");
            sound.AddComponent<SunHeightSound>().SunHeightSounds.Add(sound.AddComponent<FMODUnity.StudioEventEmitter>());

            var pond = Obj("Pond");
            pond.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 2f);
            pond.AddComponent<Pond>();

            EGGuiPanels(engine);
        }

        // The in-game EG editor: overview texts, time bar, play/pause, category buttons opening the editor panel; colour picker and camera panels closed.
        static void EGGuiPanels(EGEngine engine)
        {
            var canvas = Obj("EGGUI");
            canvas.AddComponent<Canvas>();
            var gui = canvas.AddComponent<EGGui>();
            CoreFill(gui, canvas.transform);
            gui.EGEngine = engine;
            var fill = new GameObject("Fill", typeof(RectTransform));
            fill.transform.SetParent(gui.TimeBarReadOnly.transform, false);
            fill.AddComponent<Image>();
            gui.TimeBarReadOnly.fillRect = fill.transform as RectTransform;
            gui.PlayPause.image = gui.PlayPause.gameObject.AddComponent<Image>();
            gui.PlayPause.onClick.AddListener(gui.PlayPauseDNC);
            gui.TimeBar.maxValue = 24f;
            gui.TimeBar.onValueChanged.AddListener(v => gui.UpdateEGEngine());
            var editor = Obj("Editor Panel", canvas.transform);
            editor.SetActive(false);
            var ed = editor.AddComponent<EGGuiPanelEditor>();
            ed.SelectableItemPrefab = Engine.CreatePrefab("Item");
            ed.SelectableItemPrefab.AddComponent<Text>();
            ed.SelectableItemPrefab.AddComponent<Button>().onClick.AddListener(ed.SelectableItemPrefab.AddComponent<EGGuiItem>().Select);
            CoreFill(ed, editor.transform);
            Obj("Label", ed.ContainerBottomContent.transform).AddComponent<Text>();
            Obj("Label", ed.EditButton.transform).AddComponent<Text>();
            ed.EditButton.AddComponent<Image>();
            ed.EditButton.AddComponent<Button>().onClick.AddListener(ed.SwitchLayoutMode);
            ed.InputField.placeholder = Obj("Placeholder", ed.InputField.transform).AddComponent<Text>();
            for (int i = 0; i < 3; i++)
            {
                var filter = Obj("Filter" + i, ed.ItemsFiltersPanel.transform);
                Obj("Label", filter.transform).AddComponent<Text>();
                int k = i;
                filter.AddComponent<Button>().onClick.AddListener(() => ed.SetItemFilter(k));
                filter.GetComponent<Button>().onClick.AddListener(ed.RefreshBrowser);
            }
            var main = Obj("Main Panel", canvas.transform);
            main.AddComponent<ScrollRect>();
            var mainPanel = main.AddComponent<EGGuiMainPanel>();
            foreach (var name in new[] { "Overview", "Curves", "Colors", "Sky", "Space", "Camera" })
            {
                var button = Obj(name, main.transform).AddComponent<Button>();
                if (name != "Overview") { button.onClick.AddListener(() => gui.SetBrowserFilter(name)); button.onClick.AddListener(() => gui.OpenPanelDirect(editor)); }
                mainPanel.Buttons.Add(button.gameObject);
            }
            var picker = Obj("ColorPicker Panel", canvas.transform);
            picker.SetActive(false);
            var palette = picker.AddComponent<EGGuiColorPicker>();
            CoreFill(palette, picker.transform);
            palette.ColorPaletteTexture = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), Vector2.zero);
            var cam = Obj("Camera Panel", canvas.transform);
            cam.SetActive(false);
            cam.AddComponent<EGGuiCameraPanel>();
            gui.Panels.AddRange(new[] { main, editor, picker, cam });
        }
    }
}
