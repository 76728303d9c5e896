/*
 * Loads the saved settings once at Start and pushes them into the engine, the audio mixer and the
 * input system. Sound volumes go to FMOD VCAs, graphics options go through ChangeQuality, and
 * controls go to InputManager along with a revision-gated reload of Rewired maps. The graphics
 * data follows one layout. A missing quality level means a hardware-based pick. A non-negative
 * level means a preset that also sets water, foliage and wind. -1 means each option is read from
 * its own key. CopyGraphicsSettingsAndSave writes that same layout into the stored settings and
 * saves it.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.PostProcessing;
using System;
using FMOD.Studio;
using SaveSystem;
using FMODUnity;



namespace GoldDigger
{
    public class QualitySettingsLoader : Singleton<QualitySettingsLoader>
    {

        // Called when lod bias changes.
        public event Action OnBiasChange;

        /// <summary>
        /// Cameras that the camera-based setters (anti-aliasing, SSAO, FOV) act on. Only
        /// Camera.main is added, in Start, so those setters do nothing if called before Start.
        /// </summary>
        List<Camera> _Cams = new List<Camera>();

        /// <summary>
        /// Water shaders whose maximumLOD SetWaterQuality sets, assigned in the inspector.
        /// </summary>
        public Shader[] FluvioWaterShaders;

        void Start ()
    {
            // The camera must be registered before LoadSettings runs, because ChangeQuality
            // reaches the camera-based setters.
            _Cams.Add(Camera.main);

            LoadSoundSettings();
            LoadSettings();
            LoadControlsSettings();
    }

    /// <summary>
    /// Maps 0, 1 and 2 to Disable, Enable and ForceEnable. Any other value leaves anisotropic
    /// filtering unchanged.
    /// </summary>
    public void SetAnisotropicLevel(int level)
    {
        switch (level)
        {
            case 0:
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
                break;
            case 1:
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
                break;
            case 2:
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
                break;
        }
    }

    /// <summary>
    /// Applies FXAA through each camera's post-processing profile and sets hardware MSAA to 0 for
    /// every level. Level 0 turns the effect off, and levels 1 to 4 choose presets from
    /// ExtremePerformance up to ExtremeQuality. Cameras without a PostProcessingBehaviour are
    /// skipped.
    /// </summary>
    public void SetAntiAliasingLevel(int level)
    {
            foreach (Camera ca in _Cams)
            {
                if (ca.GetComponent<PostProcessingBehaviour>())
                {
                    var set = ca.GetComponent<PostProcessingBehaviour>().profile.antialiasing.settings;
                    switch (level)
                    {
                        case 0:
                            QualitySettings.antiAliasing = 0;
                            ca.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = false;
                            break;
                        case 1:
                            QualitySettings.antiAliasing = 0;
                            ca.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
                            set.method = AntialiasingModel.Method.Fxaa;
                            set.fxaaSettings.preset = AntialiasingModel.FxaaPreset.ExtremePerformance;
                            break;
                        case 2:
                            QualitySettings.antiAliasing = 0;
                            ca.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
                            set.method = AntialiasingModel.Method.Fxaa;
                            set.fxaaSettings.preset = AntialiasingModel.FxaaPreset.Performance;
                            break;

                        case 3:
                            QualitySettings.antiAliasing = 0;
                            ca.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
                            set.method = AntialiasingModel.Method.Fxaa;
                            set.fxaaSettings.preset = AntialiasingModel.FxaaPreset.Default;
                            break;

                        case 4:
                            QualitySettings.antiAliasing = 0;
                            ca.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
                            set.method = AntialiasingModel.Method.Fxaa;
                            set.fxaaSettings.preset = AntialiasingModel.FxaaPreset.ExtremeQuality;
                            break;

                    }
                    // Writes the edited settings back into the profile so the changed method and
                    // preset take effect. For a level outside 0 to 4 the values written back are
                    // the ones just read.
                    ca.GetComponent<PostProcessingBehaviour>().profile.antialiasing.settings = set;
                }
             }

        
    }

    /// <summary>
    /// The distance grows by 50 per step: 0 gives 50, 1 gives 100, 2 gives 150 and 3 gives 200.
    /// Other values keep the current distance.
    /// </summary>
    public void SetShadowDistanceLevel(int level)
    {
        switch (level)
        {
            case 0:
                    QualitySettings.shadowDistance = 50f;
                break;
            case 1:
                    QualitySettings.shadowDistance = 100f;
                break;
            case 2:
                    QualitySettings.shadowDistance = 150f;
                break;
            case 3:
                    QualitySettings.shadowDistance = 200f;
                break;
        }
    }

    /// <summary>
    /// Levels 2 and 3 both enable hard and soft shadows, so the options menu can offer four steps
    /// while the engine has three modes.
    /// </summary>
    public void SetShadow(int level)
    {
        switch (level)
        {
            case 0:
                    QualitySettings.shadows = ShadowQuality.Disable;
                break;
            case 1:
                    QualitySettings.shadows = ShadowQuality.HardOnly;
                break;
            case 2:
                    QualitySettings.shadows = ShadowQuality.All;
                break;
            case 3:
                    QualitySettings.shadows = ShadowQuality.All;
                break;
        }
    }

    /// <summary>
    /// Maps 0 to 3 onto Low through VeryHigh. An out-of-range level keeps the current resolution.
    /// </summary>
    public void SetShadowResolution(int level)
    {
        switch (level)
        {
            case 0:
                    QualitySettings.shadowResolution = ShadowResolution.Low;
                break;
            case 1:
                    QualitySettings.shadowResolution = ShadowResolution.Medium;
                break;
            case 2:
                    QualitySettings.shadowResolution = ShadowResolution.High;
                break;
            case 3:
                    QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
                break;

        }
    }

    /// <summary>
    /// Maps 0, 1 and 2 to 0, 2 and 4 cascades. Level 3 or higher leaves the count unchanged.
    /// </summary>
    public void SetShadowCascadesLevel(int level)
    {
        switch (level)
        {
            case 0:
                    QualitySettings.shadowCascades = 0;
                break;
            case 1:
                    QualitySettings.shadowCascades = 2;
                break;
            case 2:
                    QualitySettings.shadowCascades = 4;
                break;
        }
    }

    /// <summary>
    /// Higher lodBias keeps detailed LODs at greater distances. Level 0 uses 0.3, so models drop
    /// detail sooner than at the default bias of 1.
    /// </summary>
    public void SetModelQualityLevel(int level)
    {
        switch (level)
        {
            case 0:
                    QualitySettings.lodBias = 0.3f;
                break;
            case 1:
                    QualitySettings.lodBias = 1f;
                break;
            case 2:
                    QualitySettings.lodBias = 1.5f;
                break;
            case 3:
                    QualitySettings.lodBias = 2f;
                break;
        }

        if (OnBiasChange != null)
            OnBiasChange();
    }

    /// <summary>
    /// Sets the particle collision raycast budget: 4, 256, 1024 or 4096 for levels 0 to 3. SetOther
    /// also calls this with its own value.
    /// </summary>
    public void SetParticleRaycast(int level)
    {
        switch (level)
        {
            case 0:
                    QualitySettings.particleRaycastBudget = 4;
                break;
            case 1:
                    QualitySettings.particleRaycastBudget = 256;
                break;
            case 2:
                    QualitySettings.particleRaycastBudget = 1024;
                break;
            case 3:
                    QualitySettings.particleRaycastBudget = 4096;
                break;
        }
    }

    /// <summary>
    /// The value is the engine's mip limit, where 0 means full resolution and each step halves
    /// textures. ChangeQuality passes 3 minus the stored option, so a stored 3 gives 0 (full size)
    /// and a stored 0 gives 3 (one eighth).
    /// </summary>
    public void SetTextureQualityLevel(int level)
    {
        if (QualitySettings.masterTextureLimit != level)
        {
            QualitySettings.masterTextureLimit = level;
        }
    }

    /// <summary>
    /// Toggles ambient occlusion in each registered camera's post-processing profile. Cameras
    /// without the behaviour are skipped.
    /// </summary>
    public void SetSSAOEnabled(bool enabled)
    {
        foreach (Camera ca in _Cams)
            if (ca.GetComponent<PostProcessingBehaviour>())
            {
                ca.GetComponent<PostProcessingBehaviour>().profile.ambientOcclusion.enabled = enabled;
            }
    }

    /// <summary>
    /// The field of view is 60 degrees plus 5 per step. For example, a value of 2 gives 70 and a
    /// value of 0 gives 60.
    /// </summary>
    public void SetFOV(int value)
    {
        foreach (Camera ca in _Cams)
            ca.fieldOfView = value * 5f + 60f;
    }

    public void SetVSync(int value)
    {
        QualitySettings.vSyncCount = 0;
    }

    /// <summary>
    /// Any nonzero value turns soft particles on.
    /// </summary>
    public void SetSoftParticles(int value)
    {
        QualitySettings.softParticles = value == 0 ? false : true;
    }
    
    public void SetRealtimeReflectionProbes(int value)
    {
         QualitySettings.realtimeReflectionProbes = true;
    }
    
    public void SetPixelLightCount(int value)
    {
        QualitySettings.pixelLightCount = value;
    }

    /// <summary>
    /// Bundles several options behind one level. Level 0 gives a raycast budget of 4, soft
    /// particles off and 1 pixel light. Level 3 gives 4096, soft particles on and 4 pixel lights.
    /// The pixel light count is always the level plus one.
    /// </summary>
    public void SetOther(int value)
    {
        SetParticleRaycast(value);
        SetRealtimeReflectionProbes(value < 1 ? 0 : 1);
        SetSoftParticles( value < 1 ? 0 : 1);
        SetPixelLightCount(value + 1);
    }

    /// <summary>
    /// Picks a quality tier from 0 to 3 from RAM, CPU cores and video memory, converting megabytes
    /// to gigabytes. A tier needs all three thresholds at once. For example, 16384 MB RAM (16 &gt;
    /// 15.9), 8 cores and 2048 MB VRAM give 3. The same machine with 1536 MB VRAM fails the 1.8 GB
    /// check and gets 2. The slightly-under thresholds such as 15.9 let reported sizes a little
    /// below a round number still qualify.
    /// </summary>
    int GetSetttingBasedOnHardware()
    {
            if (SystemInfo.systemMemorySize / 1024f > 15.9f && SystemInfo.processorCount >= 8 && SystemInfo.graphicsMemorySize / 1024f > 1.8)
            {
                return 3;
            }
            else if (SystemInfo.systemMemorySize / 1024f > 7.9f && SystemInfo.processorCount >= 4 && SystemInfo.graphicsMemorySize / 1024f > 0.9)
            {
                return 2;
            }
            else if (SystemInfo.systemMemorySize / 1024f > 3.9f && SystemInfo.processorCount >= 2 && SystemInfo.graphicsMemorySize / 1024f > 0.5)
            {
                return 1;
            }
            else
            {
                return 0;
            }
    }


    /// <summary>
    /// Shows or hides the text of every active FPS counter. Only a value of 1 shows it, and any
    /// other value hides it.
    /// </summary>
    public void ShowFPSChange(int show)
    {
        foreach (FPS fps in FindObjectsOfType<FPS>())
            if (fps && fps.FPSText)
            {
                fps.FPSText.enabled = show == 1;
            }
    }

    /// <summary>
    /// Applies stored graphics options. The value under OPTIONS_QualityLevel chooses one of three
    /// paths. After any of them, SSAO, FOV, VSync, resolution and the FPS display are applied from
    /// their own keys when present.
    /// </summary>
    public void ChangeQuality(SaveData data)
    {
        // First run with no stored level: the hardware tier becomes the engine quality level and
        // the water, foliage and wind level. The tier is written back into data so later loads
        // take the preset path.
        if (!data.HasKey("OPTIONS_QualityLevel"))
        {
            int level = GetSetttingBasedOnHardware();

            // The second argument applies expensive changes such as anti-aliasing at once instead
            // of deferring them.
            QualitySettings.SetQualityLevel(level, true);

            SetWaterQuality(level);
            SetFoliage(level);
            SetWindQuality(level);


            data.SetInt("OPTIONS_QualityLevel", level);
        }
        else if (data.GetInt("OPTIONS_QualityLevel") != -1)
        {
            // Preset path: the stored level drives the engine quality level and the three custom
            // systems alike, and the per-option keys are ignored.
            QualitySettings.SetQualityLevel(data.GetInt("OPTIONS_QualityLevel"), true);

            SetWaterQuality(data.GetInt("OPTIONS_QualityLevel"));
            SetFoliage(data.GetInt("OPTIONS_QualityLevel"));
            SetWindQuality(data.GetInt("OPTIONS_QualityLevel"));
        }
        else
        {
            // Custom path (-1): starts from engine quality level 4, then overrides each option
            // that has a stored key. Options without a key keep level 4's values.
            QualitySettings.SetQualityLevel(4, true);

            if (data.HasKey("OPTIONS_TextureQuality"))
                SetTextureQualityLevel(3 - data.GetInt("OPTIONS_TextureQuality"));

            if (data.HasKey("OPTIONS_AnisotropicFilterning"))
                SetAnisotropicLevel(data.GetInt("OPTIONS_AnisotropicFilterning"));

            if (data.HasKey("OPTIONS_AntiAliasing"))
                SetAntiAliasingLevel(data.GetInt("OPTIONS_AntiAliasing"));

            if (data.HasKey("OPTIONS_Shadows"))
                SetShadow(data.GetInt("OPTIONS_Shadows"));

            if (data.HasKey("OPTIONS_DrawShadowsDistance"))
                SetShadowDistanceLevel(data.GetInt("OPTIONS_DrawShadowsDistance"));

            if (data.HasKey("OPTIONS_ShadowsResolution"))
                SetShadowResolution(data.GetInt("OPTIONS_ShadowsResolution"));

            if (data.HasKey("OPTIONS_ShadowCascades"))
                SetShadowCascadesLevel(data.GetInt("OPTIONS_ShadowCascades"));

            if (data.HasKey("OPTIONS_ModelQuality"))
                SetModelQualityLevel(data.GetInt("OPTIONS_ModelQuality"));

            if (data.HasKey("OPTIONS_Other"))
                SetOther(data.GetInt("OPTIONS_Other"));
             
            if (data.HasKey("OPTIONS_Water"))
                SetWaterQuality(data.GetInt("OPTIONS_Water"));

            if (data.HasKey("OPTIONS_Foliage"))
                SetFoliage(data.GetInt("OPTIONS_Foliage"));

            if (data.HasKey("OPTIONS_WIND_QUALITY"))
                SetWindQuality(data.GetInt("OPTIONS_WIND_QUALITY"));
            else
                SetWindQuality(3);
        }
        

        if (data.HasKey("OPTIONS_SSAO"))
            SetSSAOEnabled(data.GetInt("OPTIONS_SSAO") == 1 ? true : false);

        if (data.HasKey("OPTIONS_FOV"))
            SetFOV(data.GetInt("OPTIONS_FOV"));

        if (data.HasKey("OPTIONS_Vsync"))
            SetVSync(data.GetInt("OPTIONS_Vsync"));

        // The resolution is only changed when width, height and the fullscreen flag are all
        // stored, so a partial set never reaches Screen.SetResolution.
        if (data.HasKey("OPTIONS_ScreenWidth") && data.HasKey("OPTIONS_ScreenHeight") && data.HasKey("OPTIONS_Fullscreen"))
        {
            // The current cursor lock mode is saved here and restored after the resolution change.
            CursorLockMode lastToggleValue =
                Cursor.lockState;

            Screen.SetResolution(data.GetInt("OPTIONS_ScreenWidth"), data.GetInt("OPTIONS_ScreenHeight"), data.GetInt("OPTIONS_Fullscreen") == 1 ? true : false);

            // Steps the cursor through every lock mode and ends on the saved one, so the cursor
            // ends up in the same mode it had before the resolution change.
            Cursor.lockState = CursorLockMode.None;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.lockState = lastToggleValue;
        }

        if (data.HasKey("SHOW_FPS"))
            ShowFPSChange(data.GetInt("SHOW_FPS"));
    }

    /// <summary>
    /// Each channel volume is its own slider times the master slider. For example, SFX 0.5 with
    /// master 0.8 sets the Machines VCA to 0.4. The SFX and voice VCAs are only updated outside the
    /// in-game menu, or while that menu is hidden. Music is updated in every case.
    /// </summary>
    public void LoadSoundSettings()
    {
        SaveData set = SaveManager.GetSettingsData();

        if (set.HasKey("OPTIONS_VOLUME_SFX"))
        {
                if (!Singleton<MenuManager>.Instance.InGameMenu || (!Singleton<MenuManager>.Instance.IsShowed && Singleton<MenuManager>.Instance.InGameMenu))
                    FMODUnity.RuntimeManager.GetVCA("vca:/Machines").setVolume(set.GetFloat("OPTIONS_VOLUME_SFX") * set.GetFloat("OPTIONS_VOLUME_MASTER"));
        }

        if (set.HasKey("OPTIONS_VOLUME_VO"))
        {
                if (!Singleton<MenuManager>.Instance.InGameMenu || (!Singleton<MenuManager>.Instance.IsShowed && Singleton<MenuManager>.Instance.InGameMenu))
                    FMODUnity.RuntimeManager.GetVCA("vca:/Enviro").setVolume(set.GetFloat("OPTIONS_VOLUME_VO") * set.GetFloat("OPTIONS_VOLUME_MASTER"));
        }

            if (set.HasKey("OPTIONS_VOLUME_MUSIC"))
        {
                VCA _masterVCA = RuntimeManager.GetVCA("vca:/" + "Music");

                // Music is set only when the VCA lookup returned a valid handle.
                if (_masterVCA.isValid())
                {
                    _masterVCA.setVolume(set.GetFloat("OPTIONS_VOLUME_MUSIC") * set.GetFloat("OPTIONS_VOLUME_MASTER"));
                }                
            }

        }

    /// <summary>
    /// Reads the settings data and applies it through ChangeQuality. Start calls this after the
    /// main camera is registered.
    /// </summary>
    public void LoadSettings()
    {
        ChangeQuality(SaveManager.GetSettingsData());
    }

        /// <summary>
        /// Copies graphics options from a working copy into the stored settings and saves them, in
        /// the layout ChangeQuality reads.
        /// </summary>
        public void CopyGraphicsSettingsAndSave(SaveData from)
    {
        SaveData to = SaveManager.GetSettingsData();

        // Preset path: the level is also written to the water, foliage and wind keys so they agree
        // with it. Per-option keys already in the stored data are left as they were.
        if (from.HasKey("OPTIONS_QualityLevel") && from.GetInt("OPTIONS_QualityLevel") != -1)
        {
            to.SetInt("OPTIONS_QualityLevel", from.GetInt("OPTIONS_QualityLevel"));
            to.SetInt("OPTIONS_Water", from.GetInt("OPTIONS_QualityLevel"));
            to.SetInt("OPTIONS_Foliage", from.GetInt("OPTIONS_QualityLevel"));
            to.SetInt("OPTIONS_WIND_QUALITY", from.GetInt("OPTIONS_QualityLevel"));

        }
        else
        {
                // Custom path: -1 marks the settings as custom for ChangeQuality, and only keys
                // present in from are copied. Keys absent from from keep their earlier stored
                // values.
                to.SetInt("OPTIONS_QualityLevel", -1);

                if (from.HasKey("OPTIONS_TextureQuality"))
                    to.SetInt("OPTIONS_TextureQuality", from.GetInt("OPTIONS_TextureQuality"));

                if (from.HasKey("OPTIONS_AnisotropicFilterning"))
                    to.SetInt("OPTIONS_AnisotropicFilterning", from.GetInt("OPTIONS_AnisotropicFilterning"));

                if (from.HasKey("OPTIONS_AntiAliasing"))
                    to.SetInt("OPTIONS_AntiAliasing", from.GetInt("OPTIONS_AntiAliasing"));

                if (from.HasKey("OPTIONS_DrawShadowsDistance"))
                    to.SetInt("OPTIONS_DrawShadowsDistance", from.GetInt("OPTIONS_DrawShadowsDistance"));

                if (from.HasKey("OPTIONS_ShadowsResolution"))
                    to.SetInt("OPTIONS_ShadowsResolution", from.GetInt("OPTIONS_ShadowsResolution"));

                if (from.HasKey("OPTIONS_Shadows"))
                    to.SetInt("OPTIONS_Shadows", from.GetInt("OPTIONS_Shadows"));

                if (from.HasKey("OPTIONS_ShadowCascades"))
                    to.SetInt("OPTIONS_ShadowCascades", from.GetInt("OPTIONS_ShadowCascades"));

                if (from.HasKey("OPTIONS_ModelQuality"))
                    to.SetInt("OPTIONS_ModelQuality", from.GetInt("OPTIONS_ModelQuality"));

                if (from.HasKey("OPTIONS_Other"))
                    to.SetInt("OPTIONS_Other", from.GetInt("OPTIONS_Other"));

                if (from.HasKey("OPTIONS_Water"))
                    to.SetInt("OPTIONS_Water", from.GetInt("OPTIONS_Water"));

                if (from.HasKey("OPTIONS_Foliage"))
                    to.SetInt("OPTIONS_Foliage", from.GetInt("OPTIONS_Foliage"));

                if (from.HasKey("OPTIONS_WIND_QUALITY"))
                    to.SetInt("OPTIONS_WIND_QUALITY", from.GetInt("OPTIONS_WIND_QUALITY"));
            }

        if (from.HasKey("OPTIONS_SSAO"))
                to.SetInt("OPTIONS_SSAO", from.GetInt("OPTIONS_SSAO"));

            if (from.HasKey("OPTIONS_Vsync"))
        {
                to.SetInt("OPTIONS_Vsync", from.HasKey("OPTIONS_Vsync") ? from.GetInt("OPTIONS_Vsync") : 0);
        }

        if (from.HasKey("OPTIONS_Fullscreen"))
                to.SetInt("OPTIONS_Fullscreen", from.GetInt("OPTIONS_Fullscreen"));

        if (from.HasKey("OPTIONS_ScreenWidth"))
                to.SetInt("OPTIONS_ScreenWidth", from.GetInt("OPTIONS_ScreenWidth"));

        if (from.HasKey("OPTIONS_ScreenHeight"))
                to.SetInt("OPTIONS_ScreenHeight", from.GetInt("OPTIONS_ScreenHeight"));

        if (from.HasKey("OPTIONS_FOV"))
                to.SetInt("OPTIONS_FOV", from.GetInt("OPTIONS_FOV"));

            if (from.HasKey("SHOW_FPS"))
                to.SetInt("SHOW_FPS", from.GetInt("SHOW_FPS"));

            // Persists the merged data. Nothing is applied here; LoadSettings or ChangeQuality
            // must run for the values to take effect.
            to.Save();
    }

    /// <summary>
    /// Maps option levels 0 to 3 onto wind quality values 0, 2, 4 and 5 for tree systems and
    /// instanced terrain objects. Any other level gives 0. Only objects active in the scene when
    /// this runs are updated, so objects spawned later keep their own setting.
    /// </summary>
    public void SetWindQuality(int level)
    {
        int level2 = 0;

        switch (level)
        {
            case 0:
                level2 = 0;
                break;
            case 1:
                level2 = 2;
                break;
            case 2:
                level2 = 4;
                break;
            case 3:
                level2 = 5;
                break;
        }


            TreeSystem[] treeSystems = FindObjectsOfType<TreeSystem>();
            foreach (TreeSystem ts in treeSystems)
            {
                ts.SetTreeWindQuality(level2);
            }

            TerrainUtils.DrawInstancedObjects[] drawInsObjs = FindObjectsOfType<TerrainUtils.DrawInstancedObjects>();
            foreach (TerrainUtils.DrawInstancedObjects dio in drawInsObjs)
            {
                dio.SetTreeWindQuality(level2);
            }

    }

    /// <summary>
    /// Sets the static share of instanced foliage that is drawn: 25, 50, 75 or 100 percent for
    /// levels 0 to 3. Because it is static, the value applies to every DrawInstancedObjects
    /// instance. An out-of-range level leaves the share unchanged.
    /// </summary>
    public void SetFoliage(int level)
    {
        switch (level)
        {
            case 0:
                    TerrainUtils.DrawInstancedObjects.TakePercent = 0.25f;
                break;
            case 1:
                    TerrainUtils.DrawInstancedObjects.TakePercent = 0.50f;
                break;
            case 2:
                    TerrainUtils.DrawInstancedObjects.TakePercent = 0.75f;
                break;
            case 3:
                    TerrainUtils.DrawInstancedObjects.TakePercent = 1f;
                break;
        }
    }

    public void SetWaterQuality(int level)
    {

        int lod = 501;

        switch (level)
        {
            case 0:
                lod = 201;
                break;
            case 1:
                lod = 301;
                break;
            case 2:
                lod = 501;
                break;
            case 3:
                lod = 501;
                break;
        }

        lod = 501;

        // Sets maximumLOD on every listed water shader. Subshaders whose LOD is above this value
        // are not used.
        foreach (Shader sh in FluvioWaterShaders)
        {
            sh.maximumLOD = lod;
        }
    }

    /// <summary>
    /// Applies stored control options to InputManager, but only when an instance exists. After
    /// that, every run brings the input maps up to date through UpdateFromRev. It then stores 6682
    /// under SVN_REV and saves.
    /// </summary>
    public void LoadControlsSettings()
    {
        SaveData set = SaveManager.GetSettingsData();

        if (InputManager.IsInstanced())
        {
            if (set.HasKey("OPTIONS_INVERT_X"))
                InputManager.InvertX = set.GetInt("OPTIONS_INVERT_X") == 1;

            if (set.HasKey("OPTIONS_INVERT_Y"))
                InputManager.InvertY = set.GetInt("OPTIONS_INVERT_Y") == 1;

            if (set.HasKey("OPTIONS_MOUSE_SENSIVITY"))
                InputManager.MouseSensivity = set.GetFloat("OPTIONS_MOUSE_SENSIVITY");

            if (set.HasKey("OPTIONS_PAD_SENSIVITY"))
                InputManager.PadSensivity = set.GetFloat("OPTIONS_PAD_SENSIVITY");

            if (set.HasKey("OPTIONS_PAD_SENSIVITY"))
                InputManager.PadSensivity = set.GetFloat("OPTIONS_PAD_SENSIVITY");

            if (set.HasKey("WALK_RUN"))
                InputManager.WalkRun = set.GetInt("WALK_RUN") == 1;
        }

            bool hasKeyRev = set.HasKey("SVN_REV");
            if (!hasKeyRev)
            {
               
                    // With no stored revision the value 0 is passed, so every map reload in
                    // UpdateFromRev runs.
                    UpdateFromRev(0);
                    set.SetInt("SVN_REV", 6682);
                    set.Save();
                
                    
            }
            else
            {
                int rev = 0;

                    // A stored revision limits UpdateFromRev to the map reloads added after it.
                    rev = set.GetInt("SVN_REV");

                    UpdateFromRev(rev);

                    set.SetInt("SVN_REV", 6682);
                    set.Save();

            }
        


    }
    /// <summary>
    /// Reloads Rewired maps for the first player whose stored revision predates each threshold.
    /// Revision 0 runs both blocks, 5600 runs only the second, and 5800 or higher runs neither.
    /// Joystick maps target the controller id in InputManager.LastID.
    /// </summary>
    public void UpdateFromRev(int rev)
    {
        if (rev< 5500)
        {

            // Joystick maps from the MoxyRide category are reloaded in the Default, A and B
            // layouts, followed by the keyboard and mouse Default maps.
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, "MoxyRide", "Default");
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, "MoxyRide", "A");
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, "MoxyRide", "B");

            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Keyboard, 0, "MoxyRide", "Default");
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Mouse, 0, "MoxyRide", "Default");
          
        }

        if (rev < 5800)
        {

            // Reloads the MoxyRide joystick layouts again and adds the Walk category's Default and
            // A joystick layouts.
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, "MoxyRide", "Default");
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, "MoxyRide", "A");
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, "MoxyRide", "B");
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, "Walk", "Default");
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, "Walk", "A");

        }


    }
}
}
