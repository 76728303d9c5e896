/*
 * Runs a mission as an Animator state machine in which each state carries an ObjectiveState
 * behaviour. On enable, the mission links itself to every objective. Entering a state makes that
 * objective current and shows its marker and message. Gameplay events are passed to the current
 * objective's Validate. On success, the objective steps aside and sets the "NextStage" parameter
 * after its Delay so the animator moves on. Scene objects are referenced by instance ID through
 * MyHashtable, which is flattened into ListGo and ListInt for Unity serialization and rebuilt
 * afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[ExecuteInEditMode]
public class MissionGR : Mission, ISerializationCallbackReceiver, SaveSystem.ISerializableComponent
{
    public Animator MyMissionAnimator;
    public Hashtable MyGO;
    public ObjectiveState[] MyObjectives;
    public ObjectiveState CurrentObjective;
    public Dictionary<int, GameObject> MyHashtable;
    [HideInInspector]
    public GameObject[] ListGo;
    [HideInInspector]
    public int[] ListInt;
    #region MonoBehaviourEvents

    /// <summary>
    /// Because of ExecuteInEditMode this also runs in the editor, but objectives are linked only in
    /// play mode.
    /// </summary>
    void OnEnable()
    {
        if (Application.isPlaying)
        {
            // Each ObjectiveState gets its mission before its own OnEnable, which needs MyMission
            // to resolve its object references.
            MyObjectives = MyMissionAnimator.GetBehaviours<ObjectiveState>();
            foreach (ObjectiveState objective in MyObjectives)
            {
                objective.MyMission = this;
                objective.OnEnable();
            }
            MyMissionAnimator.enabled = true;
        }
    }

    #endregion
    public override bool OnGameplayEvent(GameplayEvent gameplayEvent, GameObject sender = null, GameObject questObject = null, params object[] values)
    {
        // Only the current objective sees events. With no objective active, every event is
        // rejected.
        if (CurrentObjective)
        {
            return CurrentObjective.Validate(gameplayEvent, sender, questObject, values);
        }
        return false;
    }

    public override void GoToStage(int stage, float timeDelay = 1, bool shouldSave = true)
    {
        Debug.Log("GoToStage in MissionGR");
    }

    protected override void ApplyStage(int stage, bool shouldSave)
    {
        Debug.Log("GoToStage in ApplyStage");
        // Saves only when asked, so stage changes replayed from a load do not trigger another
        // save.
        if (shouldSave)
        {
            SaveSystem.CheckPointManagerBase.Instance.QuickSave();
        }
    }
    public void SetCurrentObjective(ObjectiveState objective)
    {
        // A null objective clears both the current objective and the map marker.
        if (!objective)
        {
            CurrentObjective = null;
            this.ClearMarker();
        }
        else
        {
            CurrentObjective = objective;
            if (CurrentObjective.Marker.GO)
            {
                this.SetMarker(CurrentObjective.Marker.GO);
            }
            else
            {
                this.ClearMarker();
            }

            // The message is shown only if it has a non-empty localization key.
            if (CurrentObjective.Message != null && CurrentObjective.Message.ObjectiveLine != null)
                if (!string.IsNullOrEmpty(CurrentObjective.Message.ObjectiveLine.Key))
                    CurrentObjective.Message.Show();


        }
    }
    public void ClearCurrentObjective(ObjectiveState objective)
    {
        // Clears only if this objective is still current, so a finished objective cannot clear one
        // that has already replaced it.
        if (CurrentObjective == objective)
        {
            CurrentObjective = null;
            this.SetMarker(null);
        }
    }
    public GameObject GetGO(int id)
    {
        if (MyHashtable != null && MyHashtable.ContainsKey(id))
        {
            return MyHashtable[id];
        }
        return null;
    }
    /// <summary>
    /// Returns the existing key if go is already stored. Otherwise it stores go under its instance
    /// ID and returns that ID.
    /// </summary>
    public int AddGO(GameObject go)
    {
        if (MyHashtable != null && MyHashtable.ContainsValue(go))
        {
            // Scans every entry, so the lookup is linear in the number of stored objects.
            return MyHashtable.Keys.FirstOrDefault(s => MyHashtable[s] == go);
        }
        if (MyHashtable == null)
        {
            MyHashtable = new Dictionary<int, GameObject>();
        }
        MyHashtable.Add(go.GetInstanceID(), go);
        return go.GetInstanceID();
    }
    public bool HasGO(GameObject go)
    {
        if (MyHashtable != null && MyHashtable.ContainsValue(go))
        {
            return true;
        }
        return false;
    }
    public int FindGO(GameObject go)
    {
        if (MyHashtable != null)
        {
            // FirstOrDefault gives 0 when go is absent, the same value as when no table exists.
            return MyHashtable.Keys.FirstOrDefault(s => MyHashtable[s] == go);
        }
        return 0;
    }
    #region ISerializationCallbackReceiver
    public void OnBeforeSerialize()
    {
        if (MyHashtable != null)
        {
            // A Dictionary lists Keys and Values in the same order, so ListGo[i] pairs with
            // ListInt[i].
            ListGo = MyHashtable.Values.Cast<GameObject>().ToArray();
            ListInt = MyHashtable.Keys.Cast<int>().ToArray();
        }
    }

    public void OnAfterDeserialize()
    {
        // Rebuilds the table from the two parallel arrays, pairing them by index.
        MyHashtable = new Dictionary<int, GameObject>();
        for (int i = 0; i < ListGo.Length; i++)
        {
            MyHashtable.Add(ListInt[i], ListGo[i]);
        }
    }
    #endregion

    #region Serialize
    public System.Collections.Generic.List<SaveSystem.XmlKey> Serialize()
    {
        List<SaveSystem.XmlKey> keys = new List<SaveSystem.XmlKey>();

        keys.Add(new SaveSystem.XmlKey("IsMissionEnabled", this.MyMissionAnimator.enabled));
        // Saves the short name hash of the active state on layer 0 as the mission stage.
        keys.Add(new SaveSystem.XmlKey("MissionStage", this.MyMissionAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash));

        return keys;
    }

    public void AfterDeserialize()
    {
    }
    #endregion
}
[Serializable]
public class GameObjectReference
{
    [NonSerialized]
    public GameObject GO;
    public int InstanceID;
    public string NameWithPath;
    public string SceneName;
}
/// <summary>
/// Describes one mission objective as the behaviour of an animator state. It names the event that
/// completes it and optional filters: machine type, marker, quest object, item name and gold
/// amount.
/// </summary>
public class ObjectiveState : StateMachineBehaviour, ISerializationCallbackReceiver
{
    public float Delay = 0.5f;
    private bool wasValidated;
    private Animator MyAnimator;
    [NonSerialized]
    public MissionGR MyMission;

    public PDAMessage Message;
    /// <summary>
    /// The enum fields are not serialized by Unity. They are kept as the strings
    /// AllowedMachineTypeS and ObjectiveEventS through the serialization callbacks below.
    /// </summary>
    [NonSerialized]
    public MachineType AllowedMachineType;
    [NonSerialized]
    public GameplayEvent ObjectiveEvent;
    public GameObjectReference Marker;
    public GameObjectReference QuestObject;
    private Marker MyMarker;
    public string AllowedMachineTypeS;
    public string ObjectiveEventS;
    public string ItemToBuy;
    public int GoldToCollect;
    public void OnEnable()
    {
        if (Application.isPlaying)
        {
            FindGO(Marker);
            FindGO(QuestObject);
            // The marker is hidden until this objective's state is entered.
            if (Marker.GO)
            {
                MyMarker = Marker.GO.GetComponent<Marker>();
                if (MyMarker)
                {
                    MyMarker.gameObject.SetActive(false);
                }

            }
        }
    }

    private void FindGO(GameObjectReference marker)
    {
        // Resolves a reference only if it is unresolved, has an ID, and the mission is linked.
        if (marker.GO == null && marker.InstanceID != 0 && MyMission)
        {
            marker.GO = MyMission.GetGO(marker.InstanceID);
            Debug.Log("Enable" + marker.InstanceID);
        }

    }
    public bool Validate(GameplayEvent gameplayEvent, GameObject sender = null, GameObject QuestObject = null, params object[] values)
    {
        // MyAnimator is set only while the state is active, and wasValidated blocks a second
        // completion.
        if (!MyAnimator || wasValidated)
        {
            return false;
        }
        if (AllowedMachineType != MachineType.None)
        {
            if (Player.Instance.GetControlledMachine() == null || AllowedMachineType != Player.Instance.GetControlledMachine().Type)
            {
                return false;
            }
        }
        if (gameplayEvent != ObjectiveEvent)
        {
            return false;
        }
        if (gameplayEvent == GameplayEvent.EnterMarker || gameplayEvent == GameplayEvent.EnterPutItemMarker)
        {
            // A null sender passes this check. Any other sender must be the marker object.
            if (sender != null && sender != this.Marker.GO)
            {
                return false;
            }
        }
        if (gameplayEvent == GameplayEvent.ObjectPicked || gameplayEvent == GameplayEvent.PutOnPickup)
        {
            // The quest object is compared only when both the stored object and the passed one are
            // set.
            if (this.QuestObject.GO != null && QuestObject != null && QuestObject != this.QuestObject.GO)
            {
                return false;
            }
        }
        if (gameplayEvent == GameplayEvent.BuyItem)
        {
            string item = values[0] as string;
            if (ItemToBuy != item)
            {
                return false;
            }
        }
        if (gameplayEvent == GameplayEvent.CollectGold)
        {
            // Gold events carry an int in values[0]. With GoldToCollect 100, a value of 80 fails
            // and 100 passes.
            int gold = (int)values[0];
            if (gold < GoldToCollect)
            {
                return false;
            }
        }
        wasValidated = true;
        if (MyMarker)
        {
            MyMarker.gameObject.SetActive(false);
        }
        
        MyMission.ClearCurrentObjective(this);
        // A StateMachineBehaviour cannot run coroutines, so the delayed stage advance runs on the
        // mission's MonoBehaviour.
        MyMission.StartCoroutine(NextStage());

        return true;
    }

    private IEnumerator NextStage()
    {
        yield return new WaitForSeconds(Delay);
        // The animator is expected to leave the state when "NextStage" is true, and OnStateExit
        // clears it again.
        MyAnimator.SetBool("NextStage", true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Objectives whose mission is not linked ignore state changes.
        if (!MyMission)
        {
            return;
        }
        if (MyMarker)
        {
            MyMarker.gameObject.SetActive(true);
        }
       
        MyAnimator = animator;
        wasValidated = false;
        MyMission.SetCurrentObjective(this);
        Debug.Log("Enterstate " + Message.ObjectiveLine.Key + " " + stateInfo.shortNameHash);
        // A Final objective stops the animator, which ends the mission flow in this state.
        if (ObjectiveEvent == GameplayEvent.Final)
        {
            animator.enabled = false;
        }
        if (ObjectiveEvent == GameplayEvent.DelayOnly)
        {
            // DelayOnly objectives complete right away and advance after Delay.
            Validate(GameplayEvent.DelayOnly);
        }
        // The transport bed tracks the quest object while this state is active. Without a bed the
        // objective completes immediately so the mission is not stuck.
        if (ObjectiveEvent == GameplayEvent.PutOnPickup)
        {
            if (GoldDigger.TransportBed.QuestInstance != null)
            {
                GoldDigger.TransportBed.QuestInstance.TrackedObject = QuestObject.GO;
            }
            else
            {
                Debug.LogWarning("FlatbedObjective quest but no TransportBed");
                Validate(GameplayEvent.DelayOnly);
            }

        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!MyMission)
        {
            return;

        }
        // Resets the parameter so the next state does not advance at once.
        animator.SetBool("NextStage", false);
        Debug.Log("Exit " + Message.ObjectiveLine.GetKey() + " " + stateInfo.shortNameHash);
        // Clearing the animator makes Validate reject events that arrive after the state has been
        // left.
        MyAnimator = null;
        if (ObjectiveEvent == GameplayEvent.PutOnPickup)
        {
            if (GoldDigger.TransportBed.QuestInstance != null)
            {
                GoldDigger.TransportBed.QuestInstance.TrackedObject = null;
            }
            else
            {
                Debug.LogWarning("FlatbedObjective quest but no TransportBed");
                Validate(GameplayEvent.DelayOnly);
            }
        }
    }

    public void OnBeforeSerialize()
    {
        AllowedMachineTypeS = AllowedMachineType.ToString();
        ObjectiveEventS = ObjectiveEvent.ToString();
    }

    public void OnAfterDeserialize()
    {
        if (!string.IsNullOrEmpty(AllowedMachineTypeS))
        {
            // Enum.Parse throws if a saved name no longer matches an enum member.
            AllowedMachineType = (MachineType)Enum.Parse(typeof(MachineType), AllowedMachineTypeS);
        }
        if (!string.IsNullOrEmpty(ObjectiveEventS))
        {
            ObjectiveEvent = (GameplayEvent)Enum.Parse(typeof(GameplayEvent), ObjectiveEventS);
        }
    }
}
