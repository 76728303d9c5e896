/*
 * Appends timestamped lines to a text log in an EnvironmentGator folder under
 * Application.dataPath, reached through a shared instance that is created on first access. Every
 * write recomputes the path and creates the folder first, so no call order is required, and
 * Initialize does nothing beyond that. StartLog and StopLog set IsRunning and write marker lines
 * with the full date and time, while ordinary messages get only the time and a two-space indent.
 * LogMessage does not check IsRunning.
 */
namespace DalvoDor.EGSystem
{
    using System;
    using System.IO;
    using UnityEngine;
    using DalvoDor.EGSystem;

    [Serializable]
    public class EGLogger
    {

        private static EGLogger instance;

        private string applicationFolderName = "EnvironmentGator";
        private string destinationFolder;
        private string fullPath;
        private string logFileName = "EGLog";
        private string fileType = ".txt";

        public bool IsRunning;

        public EGLogger()
        {
        }

        public void Initialize()
        {

            SetPaths();
        }

        public void LogMessage(string pMsg)
        {
            SetPaths();

            File.AppendAllText(fullPath, "  " + DateTime.Now.ToLongTimeString() + ": " + pMsg + "\n");

        }

        /// <summary>
        /// Writes only when pType is "start" or "stop"; any other type is silently dropped.
        /// </summary>
        public void LogMessage(string pMsg, string pType)
        {
            SetPaths();
            if (pType == "start" || pType == "stop")
            {
                File.AppendAllText(fullPath, DateTime.Now.ToString() + ": " + pMsg + "\n");
            }
        }

        public void StartLog()
        {

            IsRunning = true;
            LogMessage("LOG START", "start");
        }

        public void StopLog()
        {
            IsRunning = false;
            LogMessage("LOG STOP", "stop");
        }

        public void ClearLog()
        {
            SetPaths();
            // Empties the file, and creates it if it does not exist yet.
            File.WriteAllText(fullPath, string.Empty);
        }

        private void SetPaths()
        {
            destinationFolder = Application.dataPath + "/" + applicationFolderName;
            fullPath = destinationFolder + "/" + logFileName + fileType;
            // CreateDirectory does nothing when the folder already exists, so it is harmless to
            // call before every write.
            Directory.CreateDirectory(destinationFolder);
        }

        public static EGLogger Instance
        {

            get
            {
                if (instance == null)
                {
                    instance = new EGLogger();
                }
                return instance;
            }
        }

        public void OnApplicationQuit()
        {
            DestroyInstance();
        }

        /// <summary>
        /// Clearing the static field makes the next Instance access build a new logger.
        /// </summary>
        public void DestroyInstance()
        {
            instance = null;
        }
    }
}
