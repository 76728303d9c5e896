 /*
  * Tracks a machine part as fixed, broken or empty and keeps its two renderers, pull-out action
  * and trigger in step with that state. Break, Fix and Remove set the state from outside.
  * PartTaken turns a broken part into a spawned prefab held by the gravity gun and empties the
  * slot. OnTriggerEnter fixes an empty slot when an object tagged FixedPart overlaps the trigger.
  * The state is saved and loaded as an integer under one key.
  */
 using System.Collections.Generic;
 using System.Linq;
 using SaveSystem;
 using UnityEngine;

 [System.Serializable]
 public class FaultController : Controller, ISerializableComponent
 {

    public Renderer FixedPart;
    public Renderer BrokenPart;
    public GameObject BrokenPartPrefab;
    public Collider PartTrigger;

    public UseAction PullOutAction;

    public AudioClip PlugInClip;

    PartState MyPartState;

    public override void Start()
    {
        if (!Enabled)
        {
            return;
        }

        SetPartState(PartState.Fixed);
    }

    private void SetPartState(PartState state)
    {

        // Returns early when the state is unchanged, so renderers, action and trigger are only
        // reapplied on a real transition.
        if (state == MyPartState)
            return;
        MyPartState = state;

        FixedPart.enabled = state == PartState.Fixed;
        BrokenPart.enabled = state == PartState.Broken;

        PullOutAction.SetActive(state == PartState.Broken);
        // The trigger stays active in both Broken and Empty, because OnTriggerEnter needs it live
        // to accept a new part into an empty slot.
        PartTrigger.gameObject.SetActive(state != PartState.Fixed);
    }

    public void Break()
    {
        SetPartState(PartState.Broken);
    }

    public void Fix()
    {
        SetPartState(PartState.Fixed);
    }

    public void Remove()
    {
        SetPartState(PartState.Empty);
    }

    public bool IsFixed()
    {
        return MyPartState == PartState.Fixed;
    }

    public void PartTaken()
    {
        // Only a broken part can be taken; in Fixed or Empty this does nothing. Taking it also
        // clears the machine's pressure.
        if (MyPartState == PartState.Broken)
        {
            var obj = (GameObject)UnityEngine.Object.Instantiate(BrokenPartPrefab, PartTrigger.transform.position, UnityEngine.Quaternion.identity);
            Singleton<GravityGun>.Instance.PickObject(obj);

            SetPartState(PartState.Empty);
            MyMachineController.Pressure.ClearPressure();
        }
    }

    public override void OnTriggerEnter(UnityEngine.Collider collider)
    {
        if (!Enabled)
        {
            return;
        }

        if (MyPartState == PartState.Empty && collider.gameObject.CompareTag("FixedPart"))
        {
            // Besides the tag, the trigger's bounds must overlap the part's bounds before it is
            // plugged in. The held object is dropped before the part is destroyed.
            if (PartTrigger.bounds.Intersects(collider.bounds))
            {
                Singleton<GravityGun>.Instance.DropObject(true);
                Fix();
                Singleton<Player>.Instance.GetComponent<AudioSource>().PlayOneShot(PlugInClip);
                UnityEngine.Object.Destroy(collider.gameObject);

                if(MyMachineController.Type == MachineType.Loader)
                {
                    Singleton<AchievementsManager>.Instance.UnlockAchievement(Achievement.FIXXXER);
                }
            }
        }
    }

     // Saving
     public List<XmlKey> Serialize()
     {
         var keys = new List<XmlKey>();

         keys.Add(new XmlKey("Fault_PartState", (int)MyPartState));

         return keys;
     }

     //Loading
     public void Deserialize(List<XmlKey> data)
     {
         // SingleOrDefault throws if the key appears more than once. A missing key leaves the
         // current state as it is.
         var key = data.SingleOrDefault(p => p.Key == "Fault_PartState");
         if (key != null)
         {
             SetPartState((PartState)key.GetInt());
         }
     }

     public void AfterDeserialize()
     {
     }
 }
