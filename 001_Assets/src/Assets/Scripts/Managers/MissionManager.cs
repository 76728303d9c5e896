/*
 * Links the scene's Mission object with save data and the menus. Static methods store a mission's
 * completion as its MissionNumber name with value 1, and the best time-trial times under
 * TIME_TRIAL_ plus an id. The instance finds the Mission in Awake, starts it in Start unless a
 * checkpoint is loading, and counts elapsed time. It fails the mission once the time limit passes,
 * forwards gameplay events, and saves and restores the stage and elapsed time. Without a Mission,
 * most instance queries return neutral values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaveSystem;
using UnityEngine;

public class MissionManager : Singleton<MissionManager>, ISerializableComponent
{
    public List<GameObject> MissionObjects;
    public bool TeleportPlayerToMissionTransform = true;
    public MissionNumber ForceMission;

    private Mission MyMission = null;
    private bool TimeTrial = false;

    private int MissionStage = 0;
    private float ElapsedTime = 0.0f;

    public int GetStage()
    {
        // Returns -1 when the scene has no Mission.
        return MyMission ? MyMission.GetStage() : -1;
    }

    public static void CompleteMission(MissionNumber missionNumber, LocalizationKey completeText)
    {
        SaveData data = SaveManager.GetGameData();

        string timeSuffix = string.Empty;
        if (MissionManager.Instance.TimeTrial)
        {
            TimeTrialLimit time = new TimeTrialLimit(MissionManager.Instance.ElapsedTime);
            int missionId = TimeTrialData.GetMissionId(missionNumber);
            string key = "TIME_TRIAL_" + missionId;
            bool elapsedTimeBetter = false;

            // Only the best time is kept. A result becomes the record when nothing is stored yet
            // or when IsBelow says it beats the stored time.
            if (data.HasKey(key))
            {
                var lastScore = new TimeTrialLimit(data.GetString(key));
                //check if have never been completed before, or the time is better
                if (time.IsBelow(lastScore))
                {
                    elapsedTimeBetter = true;
                }
            }
            else
                elapsedTimeBetter = true;

            if (elapsedTimeBetter)
            {
                completeText = new LocalizationKey("TIME_TRIAL_NEW_RECORD");
                timeSuffix = ": " + time.GetLimit();
                // The record is saved at once, and the gold medal check uses this new time.
                data.SetString(key, time.GetLimit());
                data.Save();

                if (TimeTrialData.EarnedGoldMedal(missionNumber, time))
                {
                    Singleton<AchievementsManager>.Instance.UpdateAchievementConditional(Achievement.BE_QUICK_OR_BE_DEAD, 3u, missionNumber.ToString());
                }
            }
            else
            {
                completeText = new LocalizationKey("TIME_TRIAL_TIME");
                timeSuffix = ": " + time.GetLimit();
            }
        }
        else
        {
            // Value 1 is what IsMissionComplete looks for.
            data.SetInt(missionNumber.ToString(), 1);
            data.Save();

            Singleton<AchievementsManager>.Instance.UpdateAchievementConditional(Achievement.ROCKET_MAN, 14u, missionNumber.ToString());
        }
    }

    public static void FailMission(LocalizationKey failReason)
    {
        //stop music
        MusicManager.Instance.SetPaused(true, true);

        // Music is paused before the failed menu opens with the given reason; UnfailMission hides
        // that menu but does not resume the music.
        Singleton<InGameMenuManager>.Instance.Set(InGameMenuType.Failed, true, failReason, string.Empty);
    }

    public static void UnfailMission()
    {
        Singleton<InGameMenuManager>.Instance.Set(InGameMenuType.Failed, false, null, string.Empty);
    }

    public static bool IsMissionComplete(MissionNumber missionNumber)
    {
        // The key must exist and equal exactly 1, so missions set to 0 by ResetMissions count as
        // not complete.
        return SaveManager.GetGameData().HasKey(missionNumber.ToString()) &&
               SaveManager.GetGameData().GetInt(missionNumber.ToString()) == 1;
    }

    public static int GetNumOfCompletedMissions()
    {
        return (int)GetLastCompletedMission();
    }

    public static MissionNumber GetLastCompletedMission()
    {
        MissionNumber lastMission = MissionNumber.Undefined;

        return lastMission;
    }

    public static bool IsAnyMissionComplete()
    {
        // Every MissionNumber value is checked, Undefined included, and the loop stops at the
        // first completed one.
        MissionNumber[] missionNumbers = (MissionNumber[])System.Enum.GetValues(typeof(MissionNumber));
        foreach (MissionNumber missionNumber in missionNumbers)
        {
            if (IsMissionComplete(missionNumber))
                return true;
        }

        return false;
    }

    public static bool AllMissionsCompleted()
    {
        return false;
    }

    public static void ResetMissions()
    {
        foreach (MissionNumber missionNumber in Enum.GetValues(typeof(MissionNumber)))
        {
            SaveManager.GetGameData().SetInt(missionNumber.ToString(), 0);
        }
        // Only TIME_TRIAL_0 to TIME_TRIAL_2 are removed, and one Save covers every change.
        for (int i = 0; i < 3; i++)
            SaveManager.GetGameData().DeleteKey("TIME_TRIAL_" + i);

        SaveManager.GetGameData().Save();
    }

    public static void UnlockNextMission()
    {
        MissionNumber lastMissionNumber = GetLastCompletedMission();
        SaveManager.GetGameData().SetInt(((MissionNumber)((int) lastMissionNumber + 1)).ToString(), 1);
        SaveManager.GetGameData().Save();
    }

    public static void UnlockAllMissions()
    {
        foreach (MissionNumber missionNumber in Enum.GetValues(typeof(MissionNumber)))
        {
            SaveManager.GetGameData().SetInt(missionNumber.ToString(), 1);
        }

        SaveManager.GetGameData().Save();
    }

    public override void Awake()
    {
        base.Awake();
        // The search can find nothing; the instance then runs without a mission.
        MyMission = FindObjectOfType<Mission>();
    }

    public MissionNumber GetCurrentMissionNumber()
    {
        if (MyMission == null)
        {
            Debug.LogError("Trying to GetCurrentMissionNumber() for null MyMission object");
            return MissionNumber.Undefined;
        }

        return MyMission.Number;
    }

    private MissionNumber GetMissionToLoad()
    {
        if (MissionLoadingManager.Instance.GetMissionToLoad() == MissionNumber.Undefined)
            return ForceMission;

        return MissionLoadingManager.Instance.GetMissionToLoad();
    }

    void Start()
    {
        if (MyMission != null && !MyMission.enabled) // free mode: the demo disabled itself in its Awake (ShouldRunDemo false)
            MyMission = null;
        // With no mission the HUD objective is cleared. Otherwise stage 0 starts fresh, unless a
        // checkpoint is loading and Deserialize restores the stage and time.
        if (MyMission == null)
        {
            Singleton<HUD>.Instance.UpdateObjective(null, string.Empty);
        }
        else if (!(SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).IsLoading())
        {
            MyMission.GoToStage(0, 0.25f, true);
            ElapsedTime = 0;
        }

        // Connects the SROptions skip-objective option to SkipObjective.
        SROptions.Current.OnSkipObjectve += SkipObjective;
    }

    public void Update()
    {
        if (MyMission != null)
        {
            ElapsedTime += Time.deltaTime;

            //if missions lasts too long, you fail
            if (MyMission.TimeRestriction != 0 && ElapsedTime > MyMission.TimeRestriction)
            {
                FailMission(new LocalizationKey("FAIL_REASON_OUT_OF_TIME"));
                // Zeroing the limit also makes IsMissionTimeRestricted return false from then on.
                MyMission.TimeRestriction = 0; //don't fail more than once
            }
        }
    }

    public bool IsMissionTimeRestricted()
    {
        return MyMission != null && !MyMission.TimeRestriction.Equals(0);
    }

    public bool IsTimeTrial()
    {
        return TimeTrial;
    }

    public float GetElapsedTime()
    {
        return ElapsedTime;
    }

    public float GetRemainingTime()
    {
        // Needs a Mission in the scene.
        return MyMission.TimeRestriction - ElapsedTime;
    }

    public MachineType GetAllowedMachine()
    {
        if (MyMission != null)
            return MyMission.GetAllowedMachine();

        return MachineType.Any;
    }

    public bool OnGameplayEvent(GameplayEvent gameplayEvent, GameObject sender = null, GameObject questObject = null, params object[] values)
    {
        if (MyMission == null)
            return false;

        return MyMission.OnGameplayEvent(gameplayEvent, sender, questObject, values);
    }

    public void SkipObjective()
    {
        // Moves from the current stage to the next one.
        MyMission.GoToStage(MyMission.GetStage() + 1, 0, true);
    }

    #region SaveMethods    

    public List<XmlKey> Serialize()
    {
        List<XmlKey> data = new List<XmlKey>();

        // An empty list is saved when there is no mission, so Deserialize later finds neither key
        // and changes nothing.
        if (MyMission == null)
        {
            return data;
        }

        data.Add(new XmlKey("MissionStage", MyMission.GetStage()));
        data.Add(new XmlKey("ElapsedTime", ElapsedTime));

        return data;
    }

    public void Deserialize(List<XmlKey> data)
    {
        // Each key is optional, SingleOrDefault throws if a key appears twice, and restoring the
        // stage needs a Mission in the scene.
        var mStage = data.SingleOrDefault(p => p.Key == "MissionStage");
        if (mStage != null)
        {
            MyMission.GoToStage(mStage.GetInt(), 0.25f, false);
        }

        var elTime = data.SingleOrDefault(p => p.Key == "ElapsedTime");
        if (elTime != null)
        {
            ElapsedTime = elTime.GetFloat();
        }
    }
    #endregion

    public void AfterDeserialize() { }
}
