/*
 * Moves terrain with a machine's blade or bucket while it touches a DynamicTerrain object. Trigger
 * events from the heap box, forwarded through ContactForwarder, pick the GoldTerrainDigger to work
 * on and toggle the dirt particles. Each physics step then runs a dozer or an excavator routine,
 * depending on the machine type. Both routines have the digger shift heights through
 * ShovelAddHeights and store the returned load in _currShovelVolume. They set _dontDig once that
 * load passes the shovel's capacity, and the next call receives that flag.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DiggingShovelController : Controller
{
    //blade is a box collider
    [XmlIgnore] public BoxCollider BladesBoxCollider;

    [XmlIgnore] public Transform ShovelPoint;
    [XmlIgnore] public Transform ShovelAnchor;
    [XmlIgnore] public Transform Anchor;

    [XmlIgnore] public BoxCollider HeapBox;
    [XmlIgnore] public BoxCollider BigBox;

    [XmlIgnore] public ParticleSystem DirtPartice;
    [XmlIgnore] public Transform ParticleAnchor;



    float _bladeSizex = 0;
    float _bladeSizez = 0;

    private GoldTerrainDigger _goldDigger;

    public float _maxShovelVolume = 0;
    public float _currShovelVolume = 0;
    private float _stackedVolume;

    bool _dropDirtIsWorking = false;
    bool _dontDig = false;

    
    public float DigScaleX = 1;
    public float DigScaleZ = -1;
    public float DigDepth = 0.01f;
    public float RoofScale = 1.2f;
    public float MaxShovelVolumeScale = 1f;

    public Vector2 TerrainProbeSize = new Vector2(3, 1);

    public float BigDigDepht = 0.2f;

    private Vector3 _lastpos = Vector3.zero;

    Rigidbody _myRigidBody;

    public Transform TerrainProbe;

    internal Backhoe BakchoeRef;

    private int NoColMask;

    private bool IsDoozer;
    private bool IsExcavator;

    internal DiggingController DiggingControllerReference;

    private float _goldVolume;
    private float rest;



    public override void Start()
    {
        NoColMask = LayerMask.GetMask("NoColisions");

        // DigScaleZ defaults to -1, which flips the sign of the z size; both sizes are fixed here
        // at Start.
        _bladeSizex = BladesBoxCollider.size.x * DigScaleX;
        _bladeSizez = BladesBoxCollider.size.z * DigScaleZ;


        // Capacity is the heap box's world bounding-box volume. For example, 2 x 1 x 1.5 gives 3,
        // and MaxShovelVolumeScale scales that limit when it is checked.
        _maxShovelVolume = (HeapBox.bounds.size.x * HeapBox.bounds.size.y * HeapBox.bounds.size.z);

        ContactForwarder cf = HeapBox.GetComponent<ContactForwarder>();
        if (cf)
        {
            cf.TriggerEnterEvent += OnTriggerEnter;
            cf.TriggerExitEvent += OnTriggerExit;
        }

        Vector3 tmp = BladesBoxCollider.bounds.min;
        _myRigidBody = MyMachineController.GetComponent<Rigidbody>();

        _currShovelVolume = 0;


        // Only these two machine types dig; for any other type both flags stay false and
        // FixedUpdate only runs the base call.
        IsDoozer = MyMachineController is Doozer_D6H;
        IsExcavator = MyMachineController is Koparka;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (IsDoozer)
        {
            DozerFixedUpdate();
        } 
        if (IsExcavator)
        {
            ExcavatorFixedUpdate();
        }

    }

    private void ExcavatorFixedUpdate()
    {

        float tmpcurrVol = 0;



        if (BigBox)
        {
            // Turns BigBox horizontally toward the machine body, ignoring any height difference.
            BigBox.transform.forward = Vector3.ProjectOnPlane(MyMachineController.transform.position - BigBox.transform.position, Vector3.up).normalized;
        }

        // The excavator digs only while DiggingController reports full and the joints are moving.
        // It stops early without ownership, or while a box half the heap box's size overlaps the
        // NoColisions layer.
        if (_goldDigger != null && DiggingControllerReference.IsFull() && DiggingControllerReference.JointsMoving)
        {
            if (!_goldDigger.CheckOwnership())
            {
                return;
            }
            if (Physics.CheckBox(HeapBox.transform.TransformPoint(HeapBox.center), HeapBox.size / 4f, HeapBox.transform.rotation, NoColMask))
            {
                return;
            }
            tmpcurrVol = _goldDigger.ShovelAddHeights(ref rest,ref _goldVolume, ref _lastpos, HeapBox, ShovelPoint, _bladeSizex, _bladeSizez, BigBox, DigDepth, 0, _dontDig, RoofScale, false, false);
            _currShovelVolume = tmpcurrVol;

            // _dontDig is updated after the call, so an overfull shovel stops digging from the
            // next step on.
            _dontDig = _currShovelVolume > _maxShovelVolume * MaxShovelVolumeScale;

        }

    }

   

    private void DozerFixedUpdate()
    {
        Anchor.position = ShovelAnchor.position;
        
        float tmpcurrVol = 0;

        if (_goldDigger != null)
        {
            if (!_goldDigger.CheckOwnership())
            {
                return;
            }
            // The dozer works only while the machine is accelerating.
            if (MyMachineController.Accelerate == 0)
            {
                return;
            }

            // probeav is the mean terrain height under TerrainProbe. While the linked arm is
            // lowered from a raised position, the target drops by BigDigDepht in normalized
            // heightmap units; for example, 0.2 over a height scale of 600 is about 0.00033.
            float probeav = _goldDigger.GetAvH(TerrainProbe, TerrainProbeSize);

            if (BakchoeRef != null)
            {
                if (BakchoeRef.AxisValue < 0 && BakchoeRef._angle > 0)
                {
                    probeav -= (BigDigDepht / _goldDigger.myTerrain.terrainData.heightmapScale.y);
                }
            }

            if (Physics.CheckBox(HeapBox.transform.TransformPoint(HeapBox.center), HeapBox.size / 4f, HeapBox.transform.rotation, NoColMask))
            {

                return;
            }
            tmpcurrVol = _goldDigger.ShovelAddHeights(ref rest, ref _goldVolume, ref _lastpos, HeapBox, ShovelPoint, _bladeSizex, _bladeSizez, BigBox, DigDepth, probeav, _dontDig, RoofScale, true, true);
            _currShovelVolume = tmpcurrVol;

            _dontDig = _currShovelVolume > _maxShovelVolume * MaxShovelVolumeScale;

        }
    }


    public override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);

        if (collider.gameObject.tag == "DynamicTerrain")
        {
            // A new digger is taken only if none is held or the entering object has a different
            // name; another trigger from the same terrain keeps the current one.
            if (_goldDigger == null || _goldDigger.name != collider.gameObject.name)
            {
                _goldDigger = collider.gameObject.GetComponent<GoldTerrainDigger>();
                if (DirtPartice)
                {
                    DirtPartice.gameObject.SetActive(true);
                    DirtPartice.loop = true;
                }
            }

        }

       
    }

    public override void OnTriggerExit(Collider collider)
    {
        base.OnTriggerExit(collider);

        // Any DynamicTerrain exit drops the digger, whichever terrain object it came from.
        if (_goldDigger != null && collider.gameObject.tag == "DynamicTerrain")
        {
            DisableDigging();
        }
    }

    private void DisableDigging()
    {
        if (_goldDigger != null)
        {
            _goldDigger = null;
        }


        if (DirtPartice)
        {
            DirtPartice.gameObject.SetActive(false);
        }
    }

   

}
