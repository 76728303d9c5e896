/*
 * Saves and loads XmlSerializer data as files under Application.persistentDataPath/Saves, either
 * in that root folder or in a per-slot subfolder. Each file is plain XML, a Rijndael CryptoStream
 * or a password-set zip entry, chosen by the static EncryptFiles and CompressFiles flags. Awake
 * copies those flags and the password from SaveManagerSettings and sets SaveDataPath, which every
 * path-building method concatenates, so static calls need Awake (or the lazy LoadData) to have run
 * first. Save and Load do the real work; the callback-style methods wrap them using the static
 * current slot, and SaveSaveData runs Save on a worker thread through one shared TaskFactoryBusy.
 * SaveData is a string dictionary kept as plain XML in the root folder and stamped with a revision
 * number.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

using Directory = System.IO.Directory;


namespace SaveSystem
{
    public class SaveManager : Singleton<SaveManager>
    {
        /// <summary>
        /// Current slot folder name, read by every callback-style method and by GetSlotSavePath,
        /// and changed by SetCurrentSlot or LoadSlot.
        /// </summary>
        static string SlotName = "Default";

        /// <summary>
        /// Used as the Rijndael key source and as the zip password; Awake replaces it with
        /// Settings.Password.
        /// </summary>
        static string Pass = "<password>";
        /// <summary>
        /// Both Save and Load read these flags, so an encrypted or zipped file is only readable
        /// under the same combination it was written with; plain XML is the one format Load
        /// recognises from the file's content.
        /// </summary>
        public static bool EncryptFiles = true;
        public static bool CompressFiles = true;
        /// <summary>
        /// Not taken from Settings in Awake; when true, Save writes a .tmp file and rotates the
        /// previous file to .backup.
        /// </summary>
        public static bool MakeBackups = true;

        /// <summary>
        /// Root folder for all saves, assigned in Awake and again in LoadData.
        /// </summary>
        internal static string SaveDataPath;
        static SaveData GameData;
        static SaveData SettingsData;

        public SaveManagerSettings Settings;

        /// <summary>
        /// One entry of ListSlots; CreationTime holds the last write time of the slot's
        /// CheckpointData.sav, not the folder's creation time.
        /// </summary>
        public class SlotsData
        {
            public string SlotName;
            public DateTime CreationTime;
        }

        /// <summary>
        /// Status codes passed to callbacks; the methods here pass only OK, and TaskFactoryBusy
        /// adds IS_BUSY.
        /// </summary>
        public enum ERRORS
        {
            NO_ONE_SIGNED,
            STORAGE_CREATED_FAILED,
            FILE_DONT_EXIST,
            GET_ASYNC_FAILED,
            NOT_ENOUGHT_SPACE,
            QUERY_SPACE_FAILED,
            SUBMIT_ERROR,
            IS_BUSY,
            OK,
            NO_BYTES,
            SERIALIZATION_ERROR,
            SLOT_NOT_LOADED,
            FILE_CORRUPTED,
        }
        /// <summary>
        /// Results for the FileExist and SlotExist callbacks; only FILE_EXIST, FILE_DONT_EXIST and
        /// SLOT_DONT_EXIST are produced here.
        /// </summary>
        public enum EXISTRETURN
        {
            NO_ONE_SIGNED,
            STORAGE_CREATED_FAILED,
            FILE_DONT_EXIST,
            GET_ASYNC_FAILED,
            NOT_ENOUGHT_SPACE,
            QUERY_SPACE_FAILED,
            SUBMIT_ERROR,
            IS_BUSY,
            FILE_EXIST,
            SLOT_DONT_EXIST,
            SLOT_NOT_LOADED,
        }

        public static event Action OnUserSignOut;
        public static event Action<string> OnUserChanged;
        
        /// <summary>
        /// Set by LoadData so GetGameData and GetSettingsData load both SaveData files only once.
        /// </summary>
        static bool DataLoaded = false;

        public static XBoxSaveManager XboxSaveManager { get { return _xboxSaveManager; } }
        public static PS4SaveManagerAlt PS4SaveManager { get { return _PS4SaveManager; } }

        static XBoxSaveManager _xboxSaveManager;
        static PS4SaveManagerAlt _PS4SaveManager;
        /// <summary>
        /// Created on the first SaveSaveData call and reused after that, so threaded saves run one
        /// at a time; CheckIfBusy consults it before the platform managers.
        /// </summary>
        static TaskFactoryBusy _savingThread;

        /// <summary>
        /// Gives ahead-of-time compilation concrete Load and Save calls for XmlData and
        /// XmlDictionary; it throws after them and must not be called at runtime.
        /// </summary>
        public void UsedOnlyForAOTCodeGeneration()
        {
            XmlData xmlData = SaveManager.Load<XmlData>("blabla");
            XmlDictionary xmlDictionary = SaveManager.Load<XmlDictionary>("blabla");

            SaveManager.Save<XmlData>("blabla", xmlData);
            SaveManager.Save<XmlDictionary>("blabla", xmlDictionary);

            throw new InvalidOperationException("This method is used for AOT code generation only. Do not call it at runtime.");
        }

        /// <summary>
        /// With XmlResolver set to null, the reader resolves no external resources that the
        /// document references.
        /// </summary>
        static XmlReaderSettings SafeReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            return settings;
        }

        /// <summary>
        /// Returns default(T), which is null for classes, when the folder or file is missing or
        /// when any step throws, so callers cannot tell a missing file from an unreadable one. An
        /// empty slotName means the root Saves folder.
        /// </summary>
        public static T Load<T>(string fileName, string slotName = "", bool ForceText = false)
        {
            string dataPath = (!string.IsNullOrEmpty(slotName)) ? SaveDataPath + '/' + slotName:SaveDataPath;
            string filePath = dataPath + '/' + fileName;

            if (!Directory.Exists(dataPath))
                return default(T);
            
            if (!FileExist(fileName, slotName))
                return default(T);

            try
            {
                // Only plain XML is recognised from the file's first bytes; the encrypted and
                // zipped formats are picked from the current flags.
                bool xml = CheckIfXml(filePath);
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                if (xml || ForceText)
                {
                    using (TextReader reader = new StreamReader(filePath))
                    {
                        using (XmlReader xmlReader = XmlReader.Create(reader, SafeReaderSettings()))
                            return (T)serializer.Deserialize(xmlReader);
                    }
                }

                if (EncryptFiles && !CompressFiles)
                {
                    // Pass is encoded as two bytes per character, and the same array serves as
                    // both key and IV, exactly as Save builds it, so both sides must see the same
                    // Pass.
                    byte[] Key = Encoding.BigEndianUnicode.GetBytes(Pass);
                    using (var file = File.Open(filePath, FileMode.Open))
                    {
                        using (var crypto = new CryptoStream(file, new RijndaelManaged().CreateDecryptor(Key, Key), CryptoStreamMode.Read))
                        {
                            using (XmlReader xmlReader = XmlReader.Create(crypto, SafeReaderSettings()))
                                return (T)serializer.Deserialize(xmlReader);
                        }
                    }
                }
                else
                {
                    // Reached when CompressFiles is set, and also when neither flag is set but the
                    // file does not start with the XML header.
                    using (var file = new ZipInputStream(filePath))
                    {
                        if (EncryptFiles)
                        {
                            file.Password = Pass;
                        }

                        // Positions the stream on the first entry, which Save names after
                        // fileName; any further entries are ignored.
                        file.GetNextEntry();

                        using (XmlReader xmlReader = XmlReader.Create(file, SafeReaderSettings()))
                            return (T)serializer.Deserialize(xmlReader);
                    }
                }
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Tells whether the checkpoint file named by CheckPointManagerBase in the given slot was
        /// written as plain XML. Unlike Load, it does not check that the file exists, and
        /// CheckIfXml lets a missing-file exception through to the caller.
        /// </summary>
        public static bool CheckIfSlotXml(string slotName)
        {
            string dataPath = (!string.IsNullOrEmpty(slotName)) ? SaveDataPath + '/' + slotName : SaveDataPath;
            string filePath = dataPath + '/' + Singleton<CheckPointManagerBase>.Instance.FileName;

            return CheckIfXml(filePath);
        }

        static bool CheckIfXml(string filepath)
        {
            // Five bytes is the length of "<?xml"; a shorter file leaves zero bytes in the buffer
            // and so never matches.
            var stringLength = 5;
            var sBytes = new byte[stringLength];

            try
            {
                using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                {
                    fs.Read(sBytes, 0, sBytes.Length);
                    fs.Close();
                }

                string compareString = Encoding.UTF8.GetString(sBytes, 0, sBytes.Length);

                if (compareString == "<?xml")
                {
                    return true;
                }
                else
                    return false;
            }
            catch(System.UnauthorizedAccessException e)
            {
                Debug.LogError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Serialises data into the format selected by the flags, creating the root and slot
        /// folders as needed. forcetext skips encryption, compression and backups and overwrites
        /// the file directly as plain XML. Serialisation exceptions are not caught and reach the
        /// caller.
        /// </summary>
        public static void Save<T>(string fileName, T data, string slotName = "", bool forcetext = false)
        {
            string dataPath = (!string.IsNullOrEmpty(slotName)) ? SaveDataPath + '/' + slotName : SaveDataPath;
            string filePath = dataPath + '/' + fileName;
            string filePathTemp = filePath + ".tmp";
            string filePathBackup = filePath + ".backup";

            string tmpFilePath = filePath;
            bool useBackup = false;

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            if (!Directory.Exists(SaveDataPath))
                Directory.CreateDirectory(SaveDataPath);

            if(!Directory.Exists(dataPath))
                Directory.CreateDirectory(dataPath);

            // A temp file is used only when a previous file exists; a first save writes straight
            // to filePath.
            if (MakeBackups && !forcetext)
            {
                if (File.Exists(filePath))
                {
                    useBackup = true;
                    tmpFilePath = filePathTemp;
                }
            }

            if (EncryptFiles && !CompressFiles && !forcetext)
            {
                byte[] Key = Encoding.BigEndianUnicode.GetBytes(Pass);
                using (var file = File.Open(tmpFilePath, FileMode.Create))
                {
                    using (var crypto = new CryptoStream(file, new RijndaelManaged().CreateEncryptor(Key, Key), CryptoStreamMode.Write))
                    {
                        serializer.Serialize(crypto, data);
                    }
                }
            }
            else if(CompressFiles && !forcetext)
            {
                using (var file = new ZipOutputStream(tmpFilePath))
                {
                    if (EncryptFiles)
                    {                        
                        file.Password = Pass;
                    }

                    // The entry is named after the file, and Load reads the first entry with
                    // GetNextEntry.
                    file.PutNextEntry(fileName);

                    serializer.Serialize(file, data);
                }
            }
            else
            {

                using (TextWriter writer = new StreamWriter(tmpFilePath, false))
                    serializer.Serialize(writer, data);

            }

            // Example: saving CheckpointData.sav in slot A writes CheckpointData.sav.tmp, deletes
            // the old .backup, renames the current file to .backup and then renames the .tmp to
            // the current name. If a move fails, the exception is only logged, and the files keep
            // whatever names they had reached.
            if(useBackup)
            {
                try
                {
                    if (File.Exists(filePathBackup))
                        File.Delete(filePathBackup);

                    File.Move(filePath, filePathBackup);
                    File.Move(filePathTemp, filePath);
                }
                catch(Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Builds the same path that Load, Save and FileExist use. For example, ("a.sav", "S1")
        /// gives SaveDataPath + "/S1/a.sav", and an empty slot gives SaveDataPath + "/a.sav".
        /// </summary>
        public static string MakePath(string fileName, string slotName)
        {
            string dataPath = (!string.IsNullOrEmpty(slotName)) ? SaveDataPath + '/' + slotName : SaveDataPath;
            string filePath = dataPath + '/' + fileName;

            return filePath;
        }

        /// <summary>
        /// Unlike MakePath, this does not fall back to the root folder when SlotName is empty.
        /// </summary>
        public static string GetSlotSavePath()
        {
            return SaveDataPath + '/' + SlotName;
        }
        public static string GetSavePath()
        {
            return SaveDataPath;
        }

        /// <summary>
        /// Copies the format flags and the password from Settings into the statics that every
        /// static call uses.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            // Without an assigned settings asset, a runtime instance is made; its flags default to
            // false, so files are then written as plain XML.
            if (Settings == null)
            {
                Settings = new SaveManagerSettings();
                Settings.Password = "<password>";
            }

            EncryptFiles = Settings.EncryptFiles;
            CompressFiles = Settings.CompressFiles;
            Pass = Settings.Password;

            SaveDataPath = Application.persistentDataPath + "/Saves";

            // Keeps the object alive across scene loads and moves it to the scene root.
            DontDestroyOnLoad(gameObject);
            transform.parent = null;
        }

        /// <summary>
        /// Consults only one source: the threaded saver if it has ever been created, otherwise the
        /// Xbox manager's three flags, otherwise the PS4 manager. With none of them present, it
        /// reports not busy.
        /// </summary>
        public bool CheckIfBusy()
        {
            if (_savingThread != null)
            {
                return !_savingThread.Ready;
            }
            else if(_xboxSaveManager != null)
            {
                return (
                    _xboxSaveManager.IsBusy ||
                    _xboxSaveManager.IsBusy2 ||
                    _xboxSaveManager.IsBusy3);
            }

            return (_PS4SaveManager!=null && _PS4SaveManager.IsBusy()); 
        }

        public static List<SlotsData> ListSlots()
        {
            return ReturnDirectoriesWithInfo();
        }

        public static void SetCurrentSlot(string slotName)
        {
            SlotName = slotName;
        }

        public static string GetCurrentSlotName()
        {
            return SlotName;
        }

        /// <summary>
        /// Lists the subfolders of SaveDataPath that contain CheckpointData.sav, returning each
        /// folder name with that file's last write time; a missing root yields an empty list.
        /// </summary>
        public static List<SlotsData> ReturnDirectoriesWithInfo()
        {
            string path = SaveDataPath;

            if (!Directory.Exists(path))
                return new List<SlotsData>();

            List<string> DirList = Directory.GetDirectories(path).ToList();

            // Iterates backwards so RemoveAt does not shift entries that are still to be visited;
            // backslashes are turned into '/' to match the other paths.
            for (int i = DirList.Count - 1; i >= 0; --i) 
            {
                DirList[i] = DirList[i].Replace('\\', '/');
                if (!File.Exists(DirList[i] + "/CheckpointData.sav"))
                {                    
                    DirList.RemoveAt(i);
                }
            }

            List<SlotsData> Return = new List<SlotsData>();

            for (int i = 0; i < DirList.Count; ++i)
            {
                DateTime Created = File.GetLastWriteTime(DirList[i] + "/CheckpointData.sav");
                DirList[i] = Path.GetFileNameWithoutExtension(DirList[i]);
                Return.Add(new SlotsData() {SlotName= DirList[i],CreationTime= Created });
            }

            return Return;
        }


        #region [Obsolete] Simple Save
        /// <summary>
        /// Lazily prepares the obsolete API: it sets the path independently of Awake, ensures the
        /// folder exists and loads both SaveData files from the root folder, not from a slot.
        /// </summary>
        static void LoadData()
        {
            SaveDataPath = Application.persistentDataPath + "/Saves";

            //if it is the first time playing
            Debug.Log(SaveDataPath);
            if (!Directory.Exists(SaveDataPath))
                Directory.CreateDirectory(SaveDataPath);

            GameData = new SaveData("GameData.sav");

            SettingsData = new SaveData("SettingsData.sav");

            DataLoaded = true;
        }

        private static void GameDataChange(int v1, int v2)
        {
            Debug.Log(string.Format("Revision from {0} to {1}",v1,v2)) ;
        }

        public static SaveData GetGameData()
        {
            if (!DataLoaded)
                LoadData();

            return GameData;
        }

        public static SaveData GetSettingsData()
        {
            if (!DataLoaded)
                LoadData();

            return SettingsData;
        }
        #endregion

        public static bool FileExist(string fileName, string slotName)
        {
            string dataPath = (!string.IsNullOrEmpty(slotName)) ? SaveDataPath + '/' + slotName : SaveDataPath;
            string filePath = dataPath + '/' + fileName;

            return File.Exists(filePath);
        }

        /// <summary>
        /// Checks in the current SlotName; the callback runs only when it is non-null, so without
        /// one the call does nothing.
        /// </summary>
        public static void FileExist(string fileName, Action<EXISTRETURN> fileExistDelegate)
        {
            //não checa se o slot foi setado

            if (fileExistDelegate != null)
            {
                if (FileExist(fileName, SlotName))
                {
                    fileExistDelegate(EXISTRETURN.FILE_EXIST);
                }
                else
                {
                    fileExistDelegate(EXISTRETURN.FILE_DONT_EXIST);
                }
            }
        }

        /// <summary>
        /// Reports FILE_EXIST whenever the slot folder exists, whether or not it holds any file.
        /// </summary>
        public static void SlotExist(string slotName, Action<EXISTRETURN> fileExistDelegate)
        {
            //não checa se o slot foi setado
            if (Directory.Exists(SaveDataPath + '/' + slotName))
            {
                if (fileExistDelegate != null)
                    fileExistDelegate(EXISTRETURN.FILE_EXIST);
            }
            else
            {
                if (fileExistDelegate != null)
                    fileExistDelegate(EXISTRETURN.SLOT_DONT_EXIST);
            }
        }

        /// <summary>
        /// Deletes only inside the current slot, or in the root when SlotName is empty, and does
        /// nothing if the file is absent.
        /// </summary>
        public static void DeleteSaveData(string filename, Action<ERRORS> OnError)
        {
            if (FileExist(filename, SlotName))
            {
                string dataPath = (!string.IsNullOrEmpty(SlotName)) ? SaveDataPath + '/' + SlotName : SaveDataPath;
                string filePath = dataPath + '/' + filename;

                File.Delete(filePath);
            }

        }
        /// <summary>
        /// Removes the slot folder with all its contents, then reports OK whether or not the folder
        /// existed.
        /// </summary>
        public static void DeleteSlot(string slotname, Action<ERRORS> OnError)
        {
            if(Directory.Exists(SaveDataPath + '/' + slotname))
            {
                Directory.Delete(SaveDataPath + '/' + slotname,true);
            }

            if (OnError != null)
                OnError(ERRORS.OK);
        }
        /// <summary>
        /// OK is passed even when Load returned null for a missing or unreadable file, so the
        /// callback must test the data for null.
        /// </summary>
        public static void LoadSaveData(string filename, Action<XmlData, ERRORS> OnLoad)
        {
            if (OnLoad != null)
            {
                OnLoad(Load<XmlData>(filename, SlotName), ERRORS.OK);
            }
        }

        /// <summary>
        /// The slot is switched only when OnLoad is non-null, and the callback always receives null
        /// data.
        /// </summary>
        public static void LoadSlot(string slotname, Action<XmlData, ERRORS> OnLoad)
        {
            if (OnLoad != null)
            {
                SlotName = slotname;
                OnLoad(null, ERRORS.OK);
            }
        }

        /// <summary>
        /// Runs Save on a worker thread. The lambda reads the static SlotName when the thread runs,
        /// so changing the slot right after this call changes where the data goes.
        /// CheckPointManagerBase hosts the coroutine that reports completion, and a call made while
        /// a save is running gets IS_BUSY and is dropped.
        /// </summary>
        public static void SaveSaveData(string filename, XmlData data, Action<ERRORS> onSave)
        {
            if (_savingThread == null)
            {
                _savingThread = new TaskFactoryBusy();
            }


            _savingThread.StartThread(
                Singleton<CheckPointManagerBase>.Instance,
                ()=> {
                    Save<XmlData>(filename, data, SlotName);
                },
                onSave);

        }

        /// <summary>
        /// Synchronous variant: the callback runs on the caller's thread after Save returns, and it
        /// is not reached if Save throws.
        /// </summary>
        public static void SaveSaveData<T>(string filename, T data, Action<ERRORS> onSave)
        {
            Save<T>(filename, data, SlotName);
            if (onSave != null)
                onSave(ERRORS.OK);
        }

        /// <summary>
        /// The loaded T is boxed into object, and OK is passed even when the result is default.
        /// </summary>
        public static void LoadSaveData<T>(string filename, Action<object, ERRORS> OnLoad)
        {
            if (OnLoad != null)
            {
                OnLoad(Load<T>(filename, SlotName), ERRORS.OK);
            }
        }
    }

    /// <summary>
    /// String dictionary saved as a plain XML XmlDictionary in the root Saves folder; all changes
    /// stay in memory until Save is called.
    /// </summary>
    public class SaveData
    {
        string FileName;

        Dictionary<string, string> Data;

        public SaveData(string fileName, Action<int, int> OnRevisionChange = null)
        {
            FileName = fileName;

            // ForceText makes Load read plain XML regardless of the format flags, matching the
            // forcetext used in Save below.
            XmlDictionary dict = SaveManager.Load<XmlDictionary>(FileName, string.Empty, true);

            if (dict != null)
            {
                Data = dict.GetDictionary();
                CheckVersion(OnRevisionChange);
            }
            else
            {
                Data = new Dictionary<string, string>();
                CheckVersion(null);
            }
        }

        /// <summary>
        /// Example: a stored REVISION of "12" with a current revision of 13 calls
        /// OnRevisionChange(12, 13) and rewrites REVISION to "13". A stored value equal to the
        /// current one is only rewritten, and a fresh dictionary gets REVISION without a callback.
        /// A non-numeric stored value makes GetInt throw.
        /// </summary>
        private void CheckVersion(Action<int, int> OnRevisionChange = null)
        {
            int lastupdaterevision = SaveData.LastUpdateRevision();

            if (HasKey("REVISION"))
            {
                int currev = GetInt("REVISION");
                if (currev != lastupdaterevision)
                {
                    if (OnRevisionChange != null)
                        OnRevisionChange(currev, lastupdaterevision);

                }
                SetInt("REVISION", lastupdaterevision);

            }
            else
            {
                SetInt("REVISION", lastupdaterevision);
            }

            SetString("REVISION_DATE", "2018/01/02 14:25:04");
        }

        /// <summary>
        /// Parses a fixed string; TryParse leaves 0 if the string is not a number.
        /// </summary>
        public static int LastUpdateRevision()
        {
            string revision = "6682";

            int value;
            int.TryParse(revision, out value);

            return value;
        }

        public bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }

        public void DeleteKey(string key)
        {
            Data.Remove(key);
        }

        public void DeleteAll()
        {
            Data.Clear();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing key, so check HasKey first.
        /// </summary>
        public string GetString(string key)
        {
            return Data[key];
        }

        public void SetString(string key, string value)
        {
            Data[key] = value;
        }

        /// <summary>
        /// Throws on a missing key or on text that is not an integer.
        /// </summary>
        public int GetInt(string key)
        {
            return int.Parse(Data[key]);
        }

        public void SetInt(string key, int value)
        {
            Data[key] = value.ToString();
        }

        /// <summary>
        /// float.Parse and ToString both use the current culture, so values round-trip only while
        /// the culture stays the same.
        /// </summary>
        public float GetFloat(string key)
        {
            return float.Parse(Data[key]);
        }

        public void SetFloat(string key, float value)
        {
            Data[key] = value.ToString();
        }

        /// <summary>
        /// Written with forcetext, so the file is plain XML, takes no backup and ignores
        /// EncryptFiles and CompressFiles.
        /// </summary>
        public void Save()
        {
            SaveManager.Save<XmlDictionary>(FileName, new XmlDictionary(Data), string.Empty, true);
        }
    }
}
