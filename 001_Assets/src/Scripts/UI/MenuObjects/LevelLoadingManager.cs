/*
 * Runs scene loads for missions and new seasons. LoadMission or NewSeason, run as coroutines,
 * pause the game, start an asynchronous load and fade FadeGroup in. Update then polls that load
 * every frame, chains an additive load of any pending sub-scene, waits AfterLoadDelay unscaled
 * seconds, applies carried-over season data, tells the checkpoint manager the scene is ready and
 * unpauses. AsyncLoading and SubSceneNameToLoad are the state the coroutines and Update share.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SaveSystem;
using System.Collections.Generic;

namespace GoldDigger
{
  public class LevelLoadingManager : Singleton<LevelLoadingManager>
  {
    [Header("Canvases:")]
    public CanvasGroup LoadingScreenGroup;
    public CanvasGroup FadeGroup;
    public Text LoadingProgress;
    public Button LoadButton;

    /// <summary>
    /// Sub-scene still to load additively once the current load is done; null or empty means none
    /// is pending.
    /// </summary>
    public string SubSceneNameToLoad = null;
    public string SubSceneNameLoading;

    AsyncOperation AsyncLoading;
    public float AfterLoadDelay = 0.5f;
    float _afterLoadDelay = 0.5f;
    bool PreloadTime;
    public MenuObject LoadingScreen;
    /// <summary>
    /// Previous season's statistics, stored by NewSeason and applied only after its load completes;
    /// LoadMission clears it.
    /// </summary>
    List<XmlKey> OldSeasonData;
    public override void Awake()
    {
      base.Awake();
      // Keeps the manager alive through the single-mode loads it starts, so its Update can finish
      // the sequence in the new scene.
      DontDestroyOnLoad(this);
    }

    void Start()
    {
      // The answer arrives through fileExistDelegate, which disables LoadButton unless it is
      // FILE_EXIST.
      SaveManager.FileExist(SaveSystem.Singleton<CheckPointManagerBase>.Instance.FileName, fileExistDelegate);
    }

    void fileExistDelegate(SaveManager.EXISTRETURN ret)
    {
      if (ret != SaveManager.EXISTRETURN.FILE_EXIST)
        if (LoadButton)
          LoadButton.interactable = false;
    }

    public bool IsLoading()
    {
      // Turns false once the operation reports done, before Update's after-load delay and
      // completion notice have run.
      return AsyncLoading != null && !AsyncLoading.isDone;
    }

    // Update is called once per frame
    void Update()
    {
      // While a load is in flight, reopen the loading menu if it was closed and keep LoadingScreen
      // shown.
      if (AsyncLoading != null && Singleton<MenuManager>.IsInstanced() && Singleton<MenuManager>.Instance.MyMenuLoading && !Singleton<MenuManager>.Instance.MyMenuLoading.IsOpen)
        Singleton<MenuManager>.Instance.MyMenuLoading.Show(false);

      if (AsyncLoading != null && LoadingScreen)
        LoadingScreen.Show(false);

      if (AsyncLoading != null && AsyncLoading.isDone)
      {
        // If a sub-scene is queued, start it and keep polling the new operation instead of
        // completing.
        if (!string.IsNullOrEmpty(SubSceneNameToLoad))
        {
          if (Singleton<PauseManager>.IsInstanced())
            Singleton<PauseManager>.Instance.SetGamePaused(true,"LevelLoadingManager");
          AsyncLoading = SceneManager.LoadSceneAsync(SubSceneNameToLoad, LoadSceneMode.Additive);
          SubSceneNameLoading = SubSceneNameToLoad;
          SubSceneNameToLoad = null;
        }
        else
        {
          // Completion waits AfterLoadDelay unscaled seconds: the default 0.5 at 60 fps returns
          // early for about 30 frames.
          if (_afterLoadDelay > 0)
          {
            _afterLoadDelay -= Time.unscaledDeltaTime;
            return;
          }
          //Esperar render
          if (OldSeasonData != null) {
            Singleton<GameStatistics>.Instance.Deserialize(OldSeasonData);
            Singleton<GameStateManager>.Instance.Season = 2;
          }
          (SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).NotifySceneLoaded();
          // Clearing AsyncLoading ends the sequence, so this block runs once per load.
          AsyncLoading = null;
          SubSceneNameLoading = null;
          if (Singleton<PauseManager>.IsInstanced())
            Singleton<PauseManager>.Instance.SetGamePaused(false,"LevelLoadingManager");
        }
      }
      else if (AsyncLoading != null && !AsyncLoading.isDone && LoadingProgress)
      {
        LoadingProgress.text = AsyncLoading.progress.ToString();
      }
    }

    

    /// <summary>
    /// When levelName is already active, nothing reloads: the checkpoint manager is notified at
    /// once if no sub-scene is wanted or it is already open among the loaded scenes; otherwise only
    /// the sub-scene loads additively and Update finishes.
    /// </summary>
    public IEnumerator LoadMission(string levelName, float duration, string subSceneName = "")
    {
      OldSeasonData = null;
      SubSceneNameToLoad = subSceneName;
      Scene activescene = SceneManager.GetActiveScene();
      _afterLoadDelay = AfterLoadDelay;

      if (activescene.name == levelName)
      {
        if (string.IsNullOrEmpty(SubSceneNameToLoad))
          (SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).NotifySceneLoaded();
        else
        {
          bool found = false;
          for (int i = 0; i < SceneManager.sceneCount; i++)
          {
            var scene = SceneManager.GetSceneAt(i);
            if (scene.name == SubSceneNameToLoad)
            {
              found = true;
              SubSceneNameToLoad = null;
              break;
            }
          }
          if (found)
            (SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).NotifySceneLoaded();
          else
          {
            if (Singleton<PauseManager>.IsInstanced())
              Singleton<PauseManager>.Instance.SetGamePaused(true, "LevelLoadingManager");
            AsyncLoading = SceneManager.LoadSceneAsync(SubSceneNameToLoad, LoadSceneMode.Additive);
            SubSceneNameToLoad = null;
          }
        }
      }
      else
      {
        if (Singleton<PauseManager>.IsInstanced())
          Singleton<PauseManager>.Instance.SetGamePaused(true, "LevelLoadingManager");
        // SubSceneNameToLoad stays set here, so Update chains the sub-scene after this single-mode
        // load.
        AsyncLoading = SceneManager.LoadSceneAsync(levelName);
        AsyncLoading.allowSceneActivation = true;

        if (LoadingScreenGroup)
          LoadingScreenGroup.gameObject.SetActive(true);

        PreloadTime = true;
        float timer = 0;
        // The timer grows a fixed 0.01 per frame, not by elapsed time, so duration 1 takes 100
        // frames while alpha climbs timer/duration to 1.
        while (timer < duration)
        {
          timer += 0.01f;
          FadeToMission((timer / duration));
          yield return null;
        }

        FadeToMission(1);

        yield return null;
        PreloadTime = false;
      }
    }
    /// <summary>
    /// Always reloads levelName, clears the checkpoint save list first, and keeps oldSeasonData for
    /// Update to apply once loading ends.
    /// </summary>
    public IEnumerator NewSeason(string levelName, float duration, string subSceneName = "", List<XmlKey> oldSeasonData = null)
    {
      OldSeasonData = oldSeasonData;
      SubSceneNameToLoad = subSceneName;
      Scene activescene = SceneManager.GetActiveScene();
      _afterLoadDelay = AfterLoadDelay;

      if (Singleton<PauseManager>.IsInstanced())
        Singleton<PauseManager>.Instance.SetGamePaused(true, "LevelLoadingManager");
      SaveSystem.Singleton<CheckPointManagerBase>.Instance.ClearSaveList();
      AsyncLoading = SceneManager.LoadSceneAsync(levelName);
      AsyncLoading.allowSceneActivation = true;

      if (LoadingScreenGroup)
        LoadingScreenGroup.gameObject.SetActive(true);

      PreloadTime = true;
      float timer = 0;
      while (timer < duration)
      {
        timer += 0.01f;
        FadeToMission((timer / duration));
        yield return null;
      }

      FadeToMission(1);

      yield return null;
      PreloadTime = false;
    }
    void FadeToMission(float pct)
    {
      if (FadeGroup)
        FadeGroup.alpha = pct;
    }
    
  }
}
