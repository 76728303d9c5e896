/*
 * Streams one scene in and out additively, with flags and coroutines that subclasses drive. Load
 * pauses the game while it waits for the scene and its sub-scenes. It then enables the scene's
 * objects through the checkpoint manager, turns off the blocking colliders and restarts the
 * minimum-loaded timer. UnloadScene disables those objects, waits unloadTimer seconds, unloads the
 * scene and turns the blocking colliders back on. While the component is enabled, a matching
 * sceneLoaded event unpauses the game and hides the HUD loading display after 30 frames.
 */
using SaveMe = SaveSystem.SaveMe;
using MeshCombiner;
using GoldDiggerS;
using SaveSystem;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GoldDigger
{
    public class AreaStreamerBase: MonoBehaviour, ISerializationCallbackReceiver
    {
        [HideInInspector]
        public string sceneName;
        [HideInInspector]
        public string scenePath;
        public string bundleName;


        /// <summary>
        /// Seconds UnloadScene waits after disabling the scene's objects and before unloading;
        /// unloadingwait is true for exactly this window.
        /// </summary>
        public float unloadTimer = 1f;
        public bool loaded;
        /// <summary>
        /// Load copies this into timeloaded when it finishes, so subclasses can count down a
        /// minimum time the scene stays loaded.
        /// </summary>
        public float MinTimeLoaded = 10;
        protected float timeloaded = 10;
        public bool loading;

        public bool unloading;

        public bool unloadingwait;

        /// <summary>
        /// Holds the handle a caller gets from StartCoroutine(UnloadScene()) so the coroutine can
        /// be stopped; UnloadScene sets it to null when it completes.
        /// </summary>
        protected Coroutine UnloadCor;

        [SerializeField]
        public List<UnityEngine.Object> OtherScenes;

        /// <summary>
        /// Rebuilt from the names of OtherScenes each time Unity serializes this component.
        /// </summary>
        [HideInInspector]
        public string[] OtherScenesNames;

        public Transform GameplayObjects;
        public Transform StaticGameplayObjects;

        public Collider[] BlockingCollidersDuringLoading;
        /// <summary>
        /// Load will not finish while this is above zero, and IsAnySubsceneLoading reads it across
        /// instances.
        /// </summary>
        public int LoadingSubScenes;

        protected virtual void Awake()
        {
        }

        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += SceneUnloaded;
        }

        private void SceneUnloaded(Scene scene)
        {
        }

        /// <summary>
        /// Returns true at the first instance with a positive count; an empty Instances collection
        /// gives false.
        /// </summary>
        public static bool IsAnySubsceneLoading() {
            foreach (var item in AreaStreamer.Instances)
            {
                if (item.LoadingSubScenes > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Matches by scene name only, so any scene loaded under the same name triggers the
            // unpause.
            if (scene.name == sceneName)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("On Scene Loaded " + sceneName + Time.realtimeSinceStartup);
                StartCoroutine(Unpause());
            }
        }

        IEnumerator Unpause()
        {
            // Thirty end-of-frame waits, meaning thirty rendered frames pass before the game is
            // unpaused.
            for (int i = 0; i < 30; i++)
            {
                yield return new WaitForEndOfFrame();
            }
            PauseManager.Instance.SetGamePaused(false, sceneName);
            HUD.Instance.ShowLoading(sceneName, false);
            if (Debug.isDebugBuild)
                Debug.Log("Scene upnapuse " + sceneName + Time.realtimeSinceStartup);
        }

        void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= SceneUnloaded;
        }

        // Use this for initialization
        protected virtual void Start()
        {
            if (GameplayObjects)
            {
                // The gameplay root is active only if a scene with this name is already open, and
                // only direct children get their SaveMe scene name set.
                loaded = IsLoaded();
                GameplayObjects.gameObject.SetActive(loaded);
                foreach (Transform item in GameplayObjects)
                {
                    var m = item.GetComponent<SaveMe>();
                    if (m)
                    {
                        m.MySceneName = sceneName;
                    }
                }
            }
        }
        public void OnBeforeSerialize()
        {
            if (OtherScenes != null)
            {

                OtherScenesNames = OtherScenes.Select(d => d.name).ToArray();
            }
        }

        bool IsLoaded()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).name == sceneName)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool IsLevelManagerLoading()
        {
            // True while LevelLoadingManager has either a sub-scene queued to load or one loading.
            return !string.IsNullOrEmpty(Singleton<LevelLoadingManager>.Instance.SubSceneNameToLoad) || !string.IsNullOrEmpty(Singleton<LevelLoadingManager>.Instance.SubSceneNameLoading);
        }

        public IEnumerator Load()
        {

            // Pauses up front only when fewer than two scenes are open.
            if (SceneManager.sceneCount < 2)
            {
                PauseManager.Instance.SetGamePaused(true, sceneName);
            }
            loading = true;
            // Already-open scene: no async load, just enable its objects and unpause one frame
            // later.
            if (IsLoaded())
            {
                loaded = true;
                loading = false;
                (SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).EnableObjectsOnScene(sceneName);
                yield return new WaitForEndOfFrame();
                PauseManager.Instance.SetGamePaused(false, sceneName);
            }
            else
            {
                HUD.Instance.ShowLoading(sceneName, true);
                var loading_op = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                // Unity reports 0.9 once loading is done and only activation remains, so the pause
                // lands just before the scene activates.
                while (loading_op.progress < 0.9f)
                {
                    yield return null;
                }
                PauseManager.Instance.SetGamePaused(true, sceneName);
                yield return loading_op;
                if (Debug.isDebugBuild)
                    Debug.Log("On Scene wait yield " + sceneName + Time.realtimeSinceStartup);
                yield return new WaitForEndOfFrame();
                // The checkpoint manager enables objects only after every sub-scene counted in
                // LoadingSubScenes has finished.
                yield return new WaitUntil(() => LoadingSubScenes == 0);
                (SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).EnableObjectsOnScene(sceneName);

                loading = false;
                loaded = true;
            }
            // Blocking colliders stay off while the scene is in; UnloadScene re-enables them.
            foreach (var item in BlockingCollidersDuringLoading)
            {
                item.enabled = false;
            }
            timeloaded = MinTimeLoaded;
        }


        protected IEnumerator UnloadScene()
        {
            unloadingwait = true;
            unloading = true;
            (SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).DisableObjectsOnScene(sceneName);
            yield return new WaitForSeconds(unloadTimer);
            unloadingwait = false;
            // The flags clear only after the unload completes, so loaded stays true until the
            // scene is actually gone.
            yield return SceneManager.UnloadSceneAsync(sceneName);
            System.GC.Collect();
            unloading = false;
            UnloadCor = null;
            loaded = false;
            foreach (var item in BlockingCollidersDuringLoading)
            {
                item.enabled = true;
            }
        }

        public void OnAfterDeserialize()
        {
           
        }
    }
}
