// Stand-in for Steamworks.NET and its SteamManager sample: a Steam client that is not running; nothing is granted or stored.
using System;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3 }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public static explicit operator AppId_t(uint value) => new AppId_t(value);
        public static explicit operator uint(AppId_t that) => that.m_AppId;
        public override string ToString() => m_AppId.ToString();
    }

    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }
        public AppId_t AppID() => new AppId_t((uint)(m_GameID & 0xFFFFFF));
        public static explicit operator ulong(CGameID that) => that.m_GameID;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    // Callbacks come from a running client only, so a registered handler is never called.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        private Callback(DispatchDelegate func) { }
        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);
    }

    public static class SteamAPI
    {
        // No client runs, so Steam would have to start the game: the caller quits.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => true;
        public static bool Init() => false;
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID) => false;
        public static string GetCurrentGameLanguage() => "english";
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlay(string pchDialog) { }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(0);
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;
        public static bool ResetAllStats(bool bAchievementsToo) => false;
        public static bool SetAchievement(string pchName) => false;
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static bool SetStat(string pchName, int nData) => false;
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress) => false;
        public static bool StoreStats() => false;
    }
}
