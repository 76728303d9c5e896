/*
 * Models dirt in a truck bed as DirtPlanePoints, each moving one transform along a chain of
 * destination points by a fill progress from 0 to 1. VolumeDirt contacts in the box trigger add
 * dirt weighted toward the nearest points, and Shovel-tagged contacts move dirt out into an
 * excavator shovel. FixedUpdate pours progress out through WysypEvent while the bed is tilted and
 * DynamicTerrain at the throw trigger has not set IsBlocked. Rigidbody mass follows Volume on box
 * contacts and option changes, and the fill fraction used for sound and the collision mesh comes
 * from the truck's Digging totals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


[ExecuteInEditMode]
public class DumpTruckDirt :  DirtBase {


    public Rigidbody MyVehicleRigidbody;
    public ContactForwarder BoxContactForwarder;
    public ContactForwarder ThrowContactForwarder;
    public Transform BackBed;
    public Transform FrontBed;
    /// <summary>
    /// While true, FixedUpdate skips pouring and releases the shovel throw sound.
    /// </summary>
    public bool IsBlocked;
    public SkinnedCollisionHelper CollisionMesh;
    public GoldDigger.DumpTruck MyDumpTruck;
    public AnimationCurve ThrowSpeedByPctAngle;
    /// <summary>
    /// Vehicle mass is EmptyVehicleMass + Volume × LoadMass; with these defaults, Volume 0.5 gives
    /// 35600.
    /// </summary>
    public int EmptyVehicleMass = 15600;
    public int LoadMass = 40000;
    /// <summary>
    /// AddVolume, AddVolumeToExcavatorShovel and CheckThrowOut change each entry's ProgressInPoint,
    /// and Update repositions the entries.
    /// </summary>
    public List<DirtPlanePoints> MyPlanePoints = new List<DirtPlanePoints>();

    /// <summary>
    /// Exponent that sharpens AddVolume's weighting toward the points nearest a drop; a higher
    /// value concentrates the dirt more.
    /// </summary>
    public float PowDiff = 3.0f;

    public FMODUnity.StudioEventEmitter Sound;
    public Coroutine SoundStopCorutine;
    private Coroutine UnlockCorutine;
    /// <summary>
    /// True when no fill sound is running; AddVolume starts the sound only then, and StopThrowSound
    /// sets the flag back.
    /// </summary>
    public bool SoundRelease = true;
    public AnimatedJoint Bed;



    [Serializable]
    public class DirtPlanePoints
    {
        public Transform PointToMove;
        public List<DirtPlanePoint> Points  = new List<DirtPlanePoint>();
        public float ProgressInPoint;

        /// <summary>
        /// Moves PointToMove along Points, whose Range values must rise. It finds the first point
        /// with Range at or above the clamped progress and lerps from the previous point by the
        /// share of that gap covered. With Ranges 0, 0.5 and 1, progress 0.75 gives index 2,
        /// halfway from point 1 to point 2. Progress at or below the first Range snaps to the first
        /// point; progress above every Range leaves the position unchanged.
        /// </summary>
        public void PreparePoint()
        {
            ProgressInPoint = Mathf.Clamp01(ProgressInPoint);
            float pct = ProgressInPoint;

            int pusty = -1;

            for(int i = 0; i<Points.Count;i++)
            {
                if(pct <= Points[i].Range)
                {
                    pusty = i;
                    break;
                }
            }

            if (pusty != -1)
            {
                if(pusty == 0)
                {
                    PointToMove.position = Points[pusty].DestinationPoint.position;
                    return;
                }
                float width = Points[pusty].Range - Points[pusty - 1].Range;
                float p = (pct - Points[pusty - 1].Range) / width;
                PointToMove.position = Vector3.Lerp(Points[pusty - 1].DestinationPoint.position, Points[pusty].DestinationPoint.position, p);
            }
        }
             

    }

    [Serializable]
    public class DirtPlanePoint
    {
        public Transform DestinationPoint;
        /// <summary>
        /// Progress at which DestinationPoint is reached exactly.
        /// </summary>
        public float Range;       
    }




    // Use this for initialization
    protected virtual void Start () {
	    if(BoxContactForwarder != null)
        {
            BoxContactForwarder.TriggerEnterEvent += BoxForwarder_TriggerEnterEvent;
        }
        if(ThrowContactForwarder != null)
        {
            ThrowContactForwarder.TriggerEnterEvent += ThrowForwarder_TriggerEnterEvent;
            ThrowContactForwarder.TriggerExitEvent += ThrowForwarder_TriggerExitEvent;
        }

        if(SROptions.Current!= null)
        {
            SROptions.Current.OnValueChanged += SROptions_OnValueChanged;
        }

        // Looked up here before AfterLoad reads its Digging volumes.
        MyDumpTruck = GetComponentInParent<GoldDigger.DumpTruck>();
        AfterLoad();
    }
	
	// Update is called once per frame
	protected virtual void Update () {
	    // Repositions every point each frame, in edit mode as well because of ExecuteInEditMode.
	    foreach(DirtPlanePoints dirt in MyPlanePoints)
        {
            dirt.PreparePoint();
        }
	}
    protected virtual void FixedUpdate()
    {
        if(IsBlocked == false)
        {
            CheckThrowOut();
        }
        else
        {
            MyDumpTruck.Digging.ShovelEmitterThrow.SetParameter("Release" , 1);
        }
    }
    /// <summary>
    /// Applies DirtLoadValue only to a controlled machine. arg2 must be a boxed float and is read
    /// as a percentage, so 40 sets every point's progress to 0.4.
    /// </summary>
    void SROptions_OnValueChanged(SROptions.EValueType arg1, object arg2)
    {
        if(arg1 == SROptions.EValueType.DirtLoadValue)
        {
            MachineController machineController = GetComponentInParent<MachineController>();
            if(machineController == null)
            {
                
                return;
            }
            if(machineController.IsControlled() == false)
            {
                
                return;
            }

            foreach(DirtPlanePoints dirt in MyPlanePoints)
            {
                dirt.ProgressInPoint = (float)arg2 * 0.01f;
            }
            MyVehicleRigidbody.mass = EmptyVehicleMass + (Volume * LoadMass);
        }
    }
    /// <summary>
    /// A DynamicTerrain contact blocks pouring at once and cancels any pending unlock.
    /// </summary>
    protected virtual void ThrowForwarder_TriggerEnterEvent(Collider collider)
    {
        if(collider.CompareTag("DynamicTerrain"))
        {
            StopUnlock();
            IsBlocked = true;
        }
    }
    /// <summary>
    /// Leaving terrain unblocks after 0.5 seconds through Unlock, so a re-entry within that time
    /// keeps pouring blocked. An inactive object cannot start a coroutine, so in that case the
    /// block is cleared at once.
    /// </summary>
    protected virtual void ThrowForwarder_TriggerExitEvent(Collider collider)
    {
        if (collider.CompareTag("DynamicTerrain"))
        {
            StopUnlock();
            if (gameObject.activeSelf)
            {
                UnlockCorutine = StartCoroutine(Unlock());
            }
            else
            {
                IsBlocked = false;
            }
        }
    }

    private void StopUnlock()
    {
        if (UnlockCorutine != null)
        {
            StopCoroutine(UnlockCorutine);
            UnlockCorutine = null;
        }
    }

    IEnumerator Unlock()
    {
        yield return new WaitForSeconds(0.5f);
        IsBlocked = false;
    }
    /// <summary>
    /// Divides each entry by the sum of all entries, so the results add up to 1.
    /// </summary>
    List<float> Normalize(List<float> Dist)
    {
        List<float> dist = new List<float>();
        float aveValue = 0;
        for(int i= 0; i< Dist.Count; i++)
        {
            aveValue += Dist[i];
        }
        for (int i = 0; i < Dist.Count; i++)
        {
            dist.Add(Dist[i] / aveValue);
        }
        return dist;
    }

    /// <summary>
    /// Normalizes, then maps each share x to 1 - x, so the smallest input gets the largest value.
    /// </summary>
    List<float> Invert(List<float> Dist)
    {
        Dist = Normalize(Dist);
        List<float> dist = new List<float>();
        for (int i = 0; i < Dist.Count; i++)
        {
            dist.Add(1 - Dist[i]);
        }
        return dist;
    }

    /// <summary>
    /// Divides each entry by the mean, so the results average 1.
    /// </summary>
    List<float> MakeAVGEqual1(List<float> Dist)
    {
        List<float> dist = new List<float>();
        float aveValue = 0;
        float ave = 0;
        for (int i = 0; i < Dist.Count; i++)
        {
            aveValue += Dist[i];
        }
        ave = aveValue / Dist.Count;
        for (int i = 0; i < Dist.Count; i++)
        {
            dist.Add(Dist[i] / ave);
        }
        return dist;
        
    }
   
    /// <summary>
    /// A Shovel contact moves dirt into that excavator. A VolumeDirt contact adds its DirtVolume as
    /// a fraction of the truck's max while the truck is below full. Mass is recomputed after every
    /// contact.
    /// </summary>
    protected virtual void BoxForwarder_TriggerEnterEvent(Collider collider)
    {
            if(collider.CompareTag("Shovel"))
            {
                Koparka exc = collider.gameObject.GetComponentInParent<Koparka>();
                AddVolumeToExcavatorShovel(exc);
            }
            else
            {
                if(collider.tag == "VolumeDirt" && MyDumpTruck.Digging._currShovelTotalVolume / MyDumpTruck.Digging._maxShovelVolume < 1.0f)
                {

                    GameObject parent = collider.gameObject;
                    VirtualVolumeDirt virvol = parent.GetComponent<VirtualVolumeDirt>();
                    float volume = virvol.DirtVolume / MyDumpTruck.Digging._maxShovelVolume;
                    AddVolume(collider.transform.position, volume);
                }
            }
            MyVehicleRigidbody.mass = EmptyVehicleMass + (Volume * LoadMass);

    }

    /// <summary>
    /// Spreads volume by closeness to position: distances minus the minimum, then Invert, then the
    /// PowDiff power, then scaling to an average of 1, so mean progress rises by volume before the
    /// cap at 1. With distances 1, 2, 3 and PowDiff 3: 0, 1, 2 → 1, 0.667, 0.333 → 1, 0.296, 0.037
    /// → weights 2.25, 0.667, 0.083.
    /// </summary>
    void AddVolume(Vector3 position, float volume)
    {
        if(volume > 0)
        {

            List<float> Dist = new List<float>();
            float distance = 0;
            float MinDistance = float.PositiveInfinity;
            foreach(DirtPlanePoints dirtpoints in MyPlanePoints)
            {
                distance = Vector3.Distance(dirtpoints.PointToMove.transform.position , position);
                Dist.Add(distance);
                if (distance < MinDistance)
                {
                    MinDistance = distance;
                }

            }
            for(int i = 0; i<Dist.Count;i++)
            {
                Dist[i] = Dist[i] - MinDistance;
            }
            Dist = Invert(Dist);
           
            for (int i = 0; i < Dist.Count; i++)
            {
                Dist[i] = Mathf.Pow(Dist[i],PowDiff);
            }
            Dist = MakeAVGEqual1(Dist);
            float avArg = 0;
            float reminder = 0;
            for (int i = 0; i < Dist.Count;i++)
            {
                MyPlanePoints[i].ProgressInPoint += volume * Dist[i];
                avArg += MyPlanePoints[i].ProgressInPoint;
                if (MyPlanePoints[i].ProgressInPoint > 1)
                {
                    reminder += MyPlanePoints[i].ProgressInPoint - 1.0f;
                    MyPlanePoints[i].ProgressInPoint = 1.0f;
                }
                MyPlanePoints[i].PreparePoint();
            }
            // The fill fraction comes from the truck's Digging totals, not from point progress.
            _targetvolume = MyDumpTruck.Digging._currShovelTotalVolume/ MyDumpTruck.Digging._maxShovelVolume;

            CollisionMesh.UpdateCollisionMesh();
            IsBlocked = false;
            if (SoundRelease == true)
            {
                Sound.Play();
                Sound.SetParameter("Release", 0);
                SoundRelease = false;
            }
            Sound.SetParameter("Load", Mathf.Clamp01(_targetvolume - 0.1f));
            // Restarts the release timer so the sound ends 0.5 seconds after the last drop; this
            // call stops every coroutine on this component, including a pending Unlock or
            // AfterLoadCorutine.
            StopAllCoroutines();
            StartCoroutine(StopThrowSound());
            if (_targetvolume > 0)
            {
                CollisionMesh.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Acts only when the excavator shovel has room and its dirt angle share is below 0.75.
    /// sizeOfShove is that room in units of the truck's max; each point gives up that much progress
    /// or all it has, counting the share given. Four points at 0.5, 0.5, 0.1 and 0 with sizeOfShove
    /// 0.2 give 1 + 1 + 0.5 + 0 = 2.5, so 0.625 of the room leaves the truck and the shovel is set
    /// to 0.625.
    /// </summary>
    void AddVolumeToExcavatorShovel(Koparka excavator)
    {
        float space = excavator.Digging._maxShovelVolume - excavator.Digging._currShovelTotalVolume;
        float sizeOfShove = space / MyDumpTruck.Digging._maxShovelVolume;       
        float zsyp = 0;
        float angle = excavator.Digging.Dirt.GetComponent<ShovelDirt>().GetDIrtAnglePct();
        if(space > 0 && angle < 0.75f)
        {
            foreach (DirtPlanePoints points in MyPlanePoints)
            {
                if (points.ProgressInPoint >= sizeOfShove)
                {
                    points.ProgressInPoint -= sizeOfShove;
                    zsyp += 1;
                }
                else
                {
                    zsyp += points.ProgressInPoint / sizeOfShove;
                    points.ProgressInPoint = 0;
                    
                }
            }
            MyDumpTruck.Digging._currShovelTotalVolume -= ((zsyp / MyPlanePoints.Count) *
            space);

            excavator.Digging.SetDirtVolume((zsyp / MyPlanePoints.Count));
        }
        
    }
    /// <summary>
    /// The dot of a unit vector with its horizontal projection is the cosine of its tilt. The bed
    /// pours when loaded and either tilted past about 14° with Bed.Angle below -5, or tilted past
    /// 60°. Each point tilted past about 10° loses ThrowSpeedByPctAngle(dot) × fixedDeltaTime ×
    /// 0.1, capped at its progress. WysypEvent gets the mean loss, or the curve's value at 0.5 when
    /// nothing was lost; without a subscriber nothing pours.
    /// </summary>
    void CheckThrowOut()
    {      

        Vector3 MyInitialVec = (BackBed.transform.position - FrontBed.transform.position).normalized;
        Vector3 MyActualVec = new Vector3(MyInitialVec.x , 0 , MyInitialVec.z ).normalized;
        float ang = Vector3.Dot(MyInitialVec, MyActualVec);
        if (_targetvolume > 0 && ((ang < 0.97f && Bed.Angle < -5.0f) || ang < 0.5f))
        {
            if (WysypEvent != null)
            {
                float ave = 0;
                float thrown = 0;
                foreach (DirtPlanePoints point in MyPlanePoints)
                {
                    MyInitialVec = (point.PointToMove.position - FrontBed.transform.position).normalized;
                    MyActualVec = new Vector3(MyInitialVec.x, 0, MyInitialVec.z).normalized;
                    float myAng = Vector3.Dot(MyInitialVec, MyActualVec);
                    if (myAng < 0.985f && point.ProgressInPoint > 0)
                    {
                        if (point.ProgressInPoint > ThrowSpeedByPctAngle.Evaluate(myAng) * Time.fixedDeltaTime * 0.1f)
                        {
                            thrown = ThrowSpeedByPctAngle.Evaluate(myAng) * Time.fixedDeltaTime * 0.1f;
                        }
                        else
                        {
                            thrown = point.ProgressInPoint;
                        }
                        point.ProgressInPoint -= thrown;
                        ave += thrown;
                    }
                }

                if ((ave / MyPlanePoints.Count) > 0)
                {
                    WysypEvent((ave / MyPlanePoints.Count));
                }
                else
                {
                    WysypEvent(ThrowSpeedByPctAngle.Evaluate(0.5f) * Time.fixedDeltaTime * 0.1f);
                }
                _targetvolume = MyDumpTruck.Digging._currShovelTotalVolume / MyDumpTruck.Digging._maxShovelVolume;
                CollisionMesh.UpdateCollisionMesh();

            }
        }
        else
        {
            MyDumpTruck.Digging.ShovelEmitterThrow.SetParameter("Release" , 1);
        }
        // An exactly empty load hides the collision mesh.
        if (_targetvolume == 0)
        {
            CollisionMesh.gameObject.SetActive(false);
        }

    }
    
    IEnumerator StopThrowSound()
    {
        yield return (new WaitForSeconds(0.5f));
        Sound.SetParameter("Release", 1);
        SoundRelease = true;
    }

    public void AfterLoad()
    {
        StartCoroutine(AfterLoadCorutine());
    }

    /// <summary>
    /// After a one-second wait, sets every point to the truck's Digging fill fraction and shows the
    /// collision mesh when that fraction is above 0.
    /// </summary>
    public IEnumerator AfterLoadCorutine()
    {
        yield return new WaitForSeconds(1.0f);
        _targetvolume = MyDumpTruck.Digging._currShovelTotalVolume / MyDumpTruck.Digging._maxShovelVolume;
        foreach(DirtPlanePoints points in MyPlanePoints)
        {
            points.ProgressInPoint = _targetvolume;
            points.PreparePoint();
        }
        if (_targetvolume > 0)
        {
            CollisionMesh.gameObject.SetActive(true);
        }
    }
}
public class SForceData
{
    public Vector3 Force = Vector3.zero;
    public Vector3 Position = Vector3.zero;
}
