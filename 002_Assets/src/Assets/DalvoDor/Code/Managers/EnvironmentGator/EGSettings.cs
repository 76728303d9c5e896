/*
 * Holds editor and runtime settings as a ScriptableObject asset: debug switches, the default
 * preset and the presets in a folder, a log, editor navigation state, system modes and toggles for
 * third-party packages. OnEnable and Init have empty bodies, so the class sets none of these
 * fields itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalvoDor.EGSystem
{
    [System.Serializable]
    public class EGSettings : ScriptableObject
    {
        public bool ShowEGGui;

        public bool         DebugModules;
        public bool         DebugEngine;
        public bool         DebugEditor;

        [Header("PRESETS")]
        public EGPreset         DefaultPreset;
        public List<EGPreset>   PresetsInFolder;

        [Header("EG LOG")]
        public bool         LogEnabled;
        /// <summary>
        /// Log is a plain string field, and nothing in this class links it to LogEnabled.
        /// </summary>
        public string       Log;

        [Header("EDITOR UTILITIES")]
        public int              LastPageVisited;
        public string           lastSelectedModuleName;
        public Scene            CurrentScene;
        public bool             ShowUtilities;

        [Header("SYSTEM MODE")]
        public bool         SafeMode;
        public bool         DevMode;

        [Header("3rd PARTY PACKAGES")]
        public bool Gaia;
        public bool FrostFx;

        void OnEnable()
        {
        }

        public void Init()
        {
        }
    }
}
