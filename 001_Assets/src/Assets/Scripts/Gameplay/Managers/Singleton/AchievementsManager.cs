using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using SaveSystem;

public class AchievementsManager : Singleton<AchievementsManager> {
    private Achievement[] StatAchievements = {
        Achievement.ROCKET_MAN,
        Achievement.DUMB_WAYS_TO_DIE,
        Achievement.CMON_LET_ME_RIDE,
        Achievement.BE_QUICK_OR_BE_DEAD
    };

    private bool StatsRequested;
    private bool StatsValid;
    private Dictionary<Achievement, uint> Stats = new Dictionary<Achievement, uint>();

    private CGameID GameID;
    protected Callback<UserStatsReceived_t> UserStatsReceived;

#if UNITY_EDITOR
    private bool DebugAchievements = true;
#else
    private bool DebugAchievements = false;
#endif

    private void OnEnable() {
        if (!SteamManager.Initialized)
            return;

        GameID = new CGameID(SteamUtils.GetAppID());
        UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

        StatsRequested = false;
        StatsValid = false;

        if (DebugAchievements)
            Debug.Log("AppID: " + GameID.AppID().m_AppId);
    }

    private void Update() {
        if (!SteamManager.Initialized)
            return;

        if (!StatsRequested) {
            if (!SteamManager.Initialized) {
                StatsRequested = true;
                return;
            }

            StatsRequested = SteamUserStats.RequestCurrentStats();
        }

        if (CheatManager.CheatsEnabled) {
            if (Input.GetKeyDown(KeyCode.End))
                ResetAchievements();

            if (Input.GetKeyDown(KeyCode.Home))
                UnlockAchievement(Achievement.BULLS_ON_PARADE);
        }
    }

    private string GetSteamAchievementName(Achievement achievement) {
        return "AC_" + achievement.ToString();
    }

    private string GetSteamStatName(Achievement achievement) {
        return "ST_" + achievement.ToString();
    }

    public void ResetAchievements() {
        if (!SteamUserStats.ResetAllStats(true)) {
            Debug.LogError("ResetAllStats failed");
            return;
        }

        // Delete all achievement related keys from our local save
        foreach (Achievement achievement in Enum.GetValues(typeof(Achievement))) {
            if (SaveManager.GetGameData().HasKey(achievement.ToString()))
                SaveManager.GetGameData().DeleteKey(achievement.ToString());
        }

        StatsRequested = false;

        if (DebugAchievements)
            Debug.Log("ResetAllStats");

        SaveManager.GetGameData().Save();
    }

    public void UnlockAchievement(Achievement achievement) {
        if (!SteamManager.Initialized)
            return;

        if (!SteamUserStats.SetAchievement(GetSteamAchievementName(achievement))) {
            Debug.LogError("SetAchievement failed for " + GetSteamAchievementName(achievement));
            return;
        }

        if (!SteamUserStats.StoreStats()) {
            Debug.LogError("StoreStats failed");
            return;
        }

        if (DebugAchievements)
            Debug.Log("Achievement unlocked: " + GetSteamAchievementName(achievement));
    }

    public bool UpdateAchievement(Achievement achievement, uint maxValue, uint step = 1,
        uint progressNotificationStep = 1) {
        if (!SteamManager.Initialized)
            return false;

        if (!StatsValid) {
            Debug.LogError("Stats not received from Steam");
            return false;
        }

        // Current value + step
        Stats[achievement] += step;
        // Prevent overflow
        if (Stats[achievement] > maxValue)
            Stats[achievement] = maxValue;

        // Update stats in Steam
        if (!SteamUserStats.SetStat(GetSteamStatName(achievement), (int)Stats[achievement])) {
            Debug.LogError("SetStat failed for " + GetSteamStatName(achievement));
            return false;
        }

        if (!SteamUserStats.StoreStats()) {
            Debug.LogError("StoreStats failed");
            return false;
        }

        bool showNotification = false;

        if (Stats[achievement] < maxValue && Stats[achievement] % progressNotificationStep == 0) {
            if (!SteamUserStats.IndicateAchievementProgress(GetSteamAchievementName(achievement), Stats[achievement],
                maxValue)) {
                Debug.LogError("IndicateAchievementProgress failed for " + GetSteamAchievementName(achievement) +
                    ": " + Stats[achievement] + "/" + maxValue);
                return true;
            }

            showNotification = true;
        }

        if (DebugAchievements)
            Debug.Log("Stat updated: " + GetSteamStatName(achievement) + " (" + Stats[achievement] + ")" +
                (showNotification ? "*" : string.Empty));

        return true;
    }

    public void UpdateAchievementConditional(Achievement achievement, uint maxValue, string conditionKey) {
        string newValue = conditionKey;

        if (SaveManager.GetGameData().HasKey(achievement.ToString())) {
            string currentValue = SaveManager.GetGameData().GetString(achievement.ToString());

            if (currentValue.Contains(conditionKey))
                return;

            newValue = currentValue + ", " + conditionKey;
        }

        if (UpdateAchievement(achievement, maxValue)) {
            SaveManager.GetGameData().SetString(achievement.ToString(), newValue);
            SaveManager.GetGameData().Save();
        }
    }

    private void OnUserStatsReceived(UserStatsReceived_t callback) {
        if (!SteamManager.Initialized)
            return;

        // Ignore UserStatsReceived_t messages from other games.
        // The appid is used to determine if the message came from this game.
        if ((ulong)GameID != callback.m_nGameID)
            return;

        if (callback.m_eResult == EResult.k_EResultOK) {
            if (DebugAchievements)
                Debug.Log("Stats and achievements received");

            StatsValid = true;

            bool value = false;
            foreach (Achievement achievement in Enum.GetValues(typeof(Achievement))) {
                if (!SteamUserStats.GetAchievement(GetSteamAchievementName(achievement), out value)) {
                    Debug.LogError("GetAchievement failed for " + GetSteamAchievementName(achievement));
                    return;
                }

                if (DebugAchievements)
                    Debug.Log("Achievement received: " + GetSteamAchievementName(achievement) + " (" + value + ")");
            }

            int val = 0;
            foreach (Achievement achievement in StatAchievements) {
                if (!SteamUserStats.GetStat(GetSteamStatName(achievement), out val)) {
                    Debug.LogError("GetStat failed for " + GetSteamStatName(achievement));
                    return;
                }

                Stats[achievement] = (uint)val;
                if (DebugAchievements)
                    Debug.Log("Stat received: " + GetSteamStatName(achievement) + " (" + Stats[achievement] + ")");
            }
        }

        else
            if (DebugAchievements)
                Debug.Log("RequestStats failed: " + callback.m_eResult);
    }
}
