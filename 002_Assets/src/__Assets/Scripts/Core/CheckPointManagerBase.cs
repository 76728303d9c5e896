/*
 * Snapshots registered SaveMe objects into XmlData and rebuilds a scene from loaded XmlData.
 * Objects register through Add and Remove; QuickSave orders them by Priority, serializes them in
 * two passes and hands the data to SaveManager. ApplySaveDataToScene needs the state
 * SceneAsyncLoaded and loadXmlData set, checks revisions, matches saved entries to live objects by
 * SaveID or instantiates them from the SpawnedPrefabs table, then deserializes in two passes.
 * Subclasses plug in through the virtual TryConvert, UpdateRevision, UpdateGameHint and
 * UpdateError hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace SaveSystem
{
	/// <summary>
	/// One row of the table used to re-create objects saved from prefabs.
	/// </summary>
	[Serializable]
	public class SpawnedPrefab
	{
		public string Name;
		/// <summary>
		/// Internal, so Unity does not serialize it; Resetw fills it again from the prefab's SaveMe
		/// on every Awake.
		/// </summary>
		internal string SaveID;
		public GameObject Prefab;
	}

    public class CheckPointManagerBase : Singleton<CheckPointManagerBase>
    {
        // xml
        public string FileName = "CheckpointData.sav";

        /// <summary>
        /// Raised at the start of QuickSave, before objects are collected.
        /// </summary>
        public event Action PreSave;
        /// <summary>
        /// Raised after every object is serialized but before the data is handed to SaveManager.
        /// </summary>
        public event Action PostSave;

        public SpawnedPrefab[] SpawnedPrefabs;

        public bool RemoveObjectsOnLoad = true;
        /// <summary>
        /// Must be assigned before ApplySaveDataToScene runs; a null value makes that load fail.
        /// </summary>
        protected XmlData loadXmlData;

        /// <summary>
        /// Objects that will be written by QuickSave and matched on load; kept through Add and
        /// Remove.
        /// </summary>
        protected List<SaveMe> _toSave = new List<SaveMe>();

        protected LoadingState MyLoadingState;
        public bool IsDiffrentRevision = false;
        public int SaveRev;

        public int MyRev;
        public List<uint> CurrentDLCList = new List<uint>();

        /// <summary>
        /// Holds distinct reasons; DontAllowSave never adds a duplicate.
        /// </summary>
        protected List<string> CannotSaveReasons = new List<string>();

        /// <summary>
        /// Recomputes each row's SaveID and display Name from its prefab, e.g. a prefab object
        /// "Door" whose SaveMe has no ID is labelled "Door - No SaveID".
        /// </summary>
        public void Resetw()
        {
            foreach (SpawnedPrefab spawnedPrefab in this.SpawnedPrefabs) {
                // Unity's bool conversion treats a destroyed or unassigned prefab as missing.
                if ((bool)spawnedPrefab.Prefab)
                {
                    SaveMe component = spawnedPrefab.Prefab.GetComponent<SaveMe>();
                    if (component == null)
                    {
                        spawnedPrefab.Name = "SaveMe NotFound";
                    }
                    else
                    {
                        spawnedPrefab.SaveID = component.GetSaveID();
                        spawnedPrefab.Name = component.gameObject.name;
                        if (string.IsNullOrEmpty(spawnedPrefab.SaveID))
                        {
                            spawnedPrefab.Name += " - No SaveID";
                        }
                    }
                }
                else
                {
                    spawnedPrefab.Name = spawnedPrefab.Name + " Missing Prefab";
                }
            }
        }

        /// <summary>
        /// LINQ orderby is stable, so rows with equal Names keep their relative order.
        /// </summary>
        public void Sort()
        {
            this.SpawnedPrefabs = (from d in this.SpawnedPrefabs
                                   orderby d.Name
                                   select d).ToArray<SpawnedPrefab>();
        }

        /// <summary>
        /// Resetw runs first so SaveIDs are present before anything calls GetPrefab.
        /// </summary>
        public override void Awake()
        {
            Resetw();
            base.Awake();
            // Detaches the manager so it sits at the scene root.
            transform.parent = null;
        }

        /// <summary>
        /// Returns the first row whose SaveID matches, or null when no row does.
        /// </summary>
        public GameObject GetPrefab(string saveID)
        {
            SpawnedPrefab spawnedPrefab = ((IEnumerable<SpawnedPrefab>)this.SpawnedPrefabs).FirstOrDefault<SpawnedPrefab>((SpawnedPrefab p) => p.SaveID == saveID);

            if (spawnedPrefab != null)
            {
                return spawnedPrefab.Prefab;
            }
            return null;
        }

        protected void SetLoadingState(LoadingState loadingState)
        {
            MyLoadingState = loadingState;
        }

        public virtual void QuickSave()
        {
            if (PreSave != null)
            {
                this.PreSave();
            }
            // Lower Priority values are serialized first.
            var savemes = (from d in this._toSave
                           orderby d.Priority
                           select d).ToArray<SaveMe>();

            XmlData xmlData = new XmlData();
            // Stamped with the current revision so ApplySaveDataToScene can compare it on load.
            xmlData.Revision = SaveData.LastUpdateRevision();
            xmlData.GameObjects = new XmlGameObject[savemes.Length];
            xmlData.DLCList = CurrentDLCList;
            int i = 0;

            foreach (SaveMe saveMe in savemes) {

                XmlGameObject xml = new XmlGameObject();
                xml.PreSerialize(saveMe.GetSaveID(), saveMe.gameObject);
                xmlData.GameObjects[i] = xml;
                i++;
            }

            // All objects are pre-serialized before any is serialized, so each Serialize sees the
            // complete set.
            foreach (XmlGameObject xmlGameObject in xmlData.GameObjects) {
                xmlGameObject.Serialize();
            }
            xmlData.SceneName = SceneManager.GetActiveScene().name;
            xmlData.MissionNumber = 1;

            if (this.PostSave != null)
            {
                this.PostSave();
            }

            SaveManager.SaveSaveData(this.FileName, xmlData, OnSave);
            // Static data shared by XmlGameObject is cleared once the save has been handed off.
            XmlGameObject.ClearStaticValues();
        }

        public virtual void OnSave(SaveManager.ERRORS err)
        {
            Debug.Log(err.ToString());
        }

        /// <summary>
        /// Adds reason when cannotsave is true and removes it when false; calling ("menu", true)
        /// twice leaves one entry, and one ("menu", false) clears it.
        /// </summary>
        public void DontAllowSave(bool cannotsave, string reason)
        {
            if (cannotsave)
            {
                if (!CannotSaveReasons.Contains(reason))
                {
                    CannotSaveReasons.Add(reason);
                }
            }
            else if (CannotSaveReasons.Contains(reason))
            {
                CannotSaveReasons.Remove(reason);
            }
        }

        public LoadingState GetLoadingState()
        {
            return MyLoadingState;
        }

        /// <summary>
        /// Returns false and leaves the state unchanged unless the state is SceneAsyncLoaded.
        /// </summary>
        protected virtual bool ApplySaveDataToScene()
        {
            if (MyLoadingState != LoadingState.SceneAsyncLoaded)
            {
                Debug.LogError("ApplySaveDataToScene() for state " + MyLoadingState);
                return false;
            }
            SetLoadingState(LoadingState.LoadingSaveData);

            XmlData xmlData = loadXmlData;

            if (xmlData == null)
            {
                Debug.LogError(FileName + " load failed");
                return false;
            }

            IsDiffrentRevision = false;
            SaveRev = xmlData.Revision;
            MyRev = SaveData.LastUpdateRevision();
            // Example: save revision 7 with game revision 5 is rejected through UpdateGameHint;
            // save revision 3 with game revision 5 goes through UpdateRevision, and a false result
            // aborts via UpdateError.
            if (SaveRev != MyRev)
            {
                IsDiffrentRevision = true;
                if (SaveRev > MyRev)
                {
                    UpdateGameHint(xmlData.Revision, SaveData.LastUpdateRevision());
                    XmlGameObject.ClearStaticValues();
                    SetLoadingState(LoadingState.ReadyToPlay);
                    return false;
                }

                if (!UpdateRevision(xmlData))
                {
                    UpdateError(xmlData.Revision, SaveData.LastUpdateRevision());
                    XmlGameObject.ClearStaticValues();
                    SetLoadingState(LoadingState.ReadyToPlay);
                    return false;
                }
            }

            // Works on a copy so matching and removal never change the registered list.
            List<SaveMe> l = _toSave.ToList();
            // if should remove components of prefab
            if (RemoveObjectsOnLoad)
            {
                // Walks backwards so RemoveAt does not skip entries; scene objects that have a
                // prefab row are destroyed so they can be re-created from the save.
                for (int i = l.Count - 1; i >= 0; i--)
                {
                    if (GetPrefab(l[i].GetSaveID()))
                    {
                        GameObject gameobject = l[i].gameObject;
                        l.RemoveAt(i);
                        GameObject.Destroy(gameobject);
                    }
                }
            }
            List<string> names = new List<string>();
            for (int j = 0; j < xmlData.GameObjects.Length; j++)
            {
                XmlGameObject xmlGameObject = xmlData.GameObjects[j];
                // Warns only once per SaveID when more than one live object shares it.
                if (!names.Contains(xmlGameObject.SaveID))
                {
                    int count = l.Count((SaveMe p) => p.GetSaveID() == xmlGameObject.SaveID);
                    if (count > 1)
                    {
                        Debug.LogWarning(count + " occurences of " + xmlGameObject.SaveID);
                    }
                    names.Add(xmlGameObject.SaveID);
                }
                // A live object is reused and taken out of l, so a later save entry with the same
                // SaveID gets another object or a new prefab instance.
                SaveMe saveMe = l.FirstOrDefault((SaveMe p) => p.GetSaveID() == xmlGameObject.SaveID);
                if (saveMe == null)
                {
                    GameObject prefab = GetPrefab(xmlGameObject.SaveID);
                    if (prefab)
                    {
                        // A NaN pose falls back to the prefab's default placement, and
                        // MarkForReset records this.
                        if (xmlGameObject.MainTransform.IsNaN())
                        {
                            Debug.LogWarning(string.Format("{0} Is NaN during Instantiate", new object[]
                            {
                                        xmlGameObject.Name
                            }));
                            xmlGameObject.PreDeserialize(GameObject.Instantiate(prefab));
                            xmlGameObject.MarkForReset = true;
                        }
                        else
                        {
                            xmlGameObject.PreDeserialize(GameObject.Instantiate(prefab, xmlGameObject.MainTransform.Position, xmlGameObject.MainTransform.Rotation));
                        }
                    }
                    else
                    {
                        Debug.LogWarning(xmlGameObject.Name + " cannot be loaded missing prefab.");
                    }
                }
                else
                {
                    xmlGameObject.PreDeserialize(saveMe.gameObject);
                    l.Remove(saveMe);
                }
            }
            // Live objects with no saved entry are kept; debug builds only log them.
            for (int k = l.Count - 1; k >= 0; k--)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Nie usuwamy " + l[k].gameObject.name);
                }
            }

            foreach (XmlGameObject xmlGameObject2 in xmlData.GameObjects)
            {
                if (!(xmlGameObject2.MyGameObject == null))
                {
                    try
                    {
                        // TryConvert lets a subclass take over deserialization; false means the
                        // default Deserialize runs.
                        if (!TryConvert(xmlGameObject2))
                        {
                            xmlGameObject2.Deserialize();
                        }
                        SaveMe component = xmlGameObject2.MyGameObject.GetComponent<SaveMe>();
                        // Objects whose SaveMe has not activated get Awake called directly.
                        if (!component.WasActivated)
                        {
                            component.Awake();
                        }
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
            // AfterDeserialize runs only once every object has been deserialized.
            foreach (XmlGameObject xmlGameObject3 in xmlData.GameObjects)
            {
                if (!(xmlGameObject3.MyGameObject == null))
                {
                    try
                    {
                        xmlGameObject3.AfterDeserialize();
                    }
                    catch (Exception exception2)
                    {
                        Debug.LogException(exception2);
                    }
                }
            }
            XmlGameObject.ClearStaticValues();
            SetLoadingState(LoadingState.ReadyToPlay);
            return true;
        }

        public void ClearSaveList()
        {
            this._toSave.Clear();
        }

        /// <summary>
        /// Default: no conversion, so Deserialize is used.
        /// </summary>
        protected virtual bool TryConvert(XmlGameObject o)
        {
            return false;
        }

        protected virtual void UpdateGameHint(int saverev, int myrev)
        {

        }

        protected virtual void UpdateError(int saverev, int myrev)
        {

        }

        /// <summary>
        /// Default accepts any older revision after logging it.
        /// </summary>
        protected virtual bool UpdateRevision(XmlData xmlData)
        {
            Debug.Log("checkpoint Revision from " + xmlData.Revision + " to " + SaveData.LastUpdateRevision());
            return true;
        }

        /// <summary>
        /// No duplicate check; adding an object twice writes it twice on QuickSave.
        /// </summary>
        public void Add(SaveMe saveMe)
        {
            _toSave.Add(saveMe);
        }

        public void Remove(SaveMe saveMe)
        {
            _toSave.Remove(saveMe);
        }
    }
}
