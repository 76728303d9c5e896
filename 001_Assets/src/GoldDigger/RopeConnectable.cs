/*
 * Turns each of a rope's two end pieces into a plug that can be held and snapped onto a RopeHolder
 * with a fixed joint. It records what kind of machine that holder belongs to in ropeConnectedTo.
 * Attach sets MyHolder and the connection type first, then calls ConnectTo, then runs the water or
 * power check. That check reads both ends' types through RopeParent and links a consumer to a
 * station or hands the end to an extension. Detach runs the matching check before clearing the
 * holder and the type. Trigger callbacks keep a loose end's in-water flag, and helpers reach the
 * opposite piece, its type or its machine.
 */
using System;
using UnityEngine;

namespace GoldDigger
{
    /// <summary>
    /// Both plugs of one rope are instances of this class, reached through RopeParent.startRope and
    /// RopeParent.endRope; most logic compares the two pieces' ropeConnectedTo values, so each
    /// piece has to point at the same RopeParent.
    /// </summary>
    public class RopeConnectable : Holdable
    {
        /// <summary>
        /// Rope that owns this piece. Its ropeType picks the water or power branch in Attach and
        /// Detach, and its startRope and endRope fields let either piece reach the other.
        /// </summary>
        public Rope RopeParent;
        /// <summary>
        /// Marks the piece that ConnectTo turns 180 degrees about its Y axis after snapping it onto
        /// the holder's transform.
        /// </summary>
        public bool isEnd;

        /// <summary>
        /// Gates the RopeInWater mission event so it is sent once per stay in a water volume;
        /// OnTriggerExit sets it back to true.
        /// </summary>
        private bool _sendOnce = true;

        /// <summary>
        /// Machine class chosen by Attach for the current holder. It is Nothing while the piece is
        /// loose, because Detach resets it and Nothing is the enum's first and default value; the
        /// connection checks read this value on both pieces.
        /// </summary>
        public RopeConnectable.RopeConnectedTo ropeConnectedTo;

        /// <summary>
        /// Raw trigger flag written by OnTriggerStay and OnTriggerExit; IsInWater only reports it
        /// while ropeConnectedTo is Nothing.
        /// </summary>
        public bool _IsInWater;

        public ParticleSystem WaterOut;
        /// <summary>
        /// Read by HaveFilter: a non-null holder that is not empty counts as a fitted filter.
        /// </summary>
        public Holder FilterHolder;
        /// <summary>
        /// Last water collider seen. OnTriggerStay runs every physics step, so caching it means
        /// GetComponent is only called when the overlapping water collider changes.
        /// </summary>
        private Collider _currentWaterCollider;
        /// <summary>
        /// WaterInPan found on the cached collider, or null; when present, that water does not
        /// count as water for this piece.
        /// </summary>
        private WaterInPan _wip;
        /// <summary>
        /// The answer depends on the connection. On a station outlet or water extension, it is
        /// whether the holder is tagged Water. When loose, it is the trigger flag. On any other
        /// machine, for example FillPann, it is false even while inside a water volume.
        /// </summary>
        public bool IsInWater
        {
            get    
            {
                if(ropeConnectedTo == RopeConnectedTo.WaterStationOut || ropeConnectedTo == RopeConnectedTo.WaterExtent)
                {
                    var rp = MyHolder as RopeHolder;
                    // If the holder is not a RopeHolder, the as-cast gives null and the getter
                    // falls through to false.
                    if (rp)
                    {
                        return rp.CompareTag("Water");
                    }
                }
                else if (ropeConnectedTo == RopeConnectedTo.Nothing)
                {
                    return _IsInWater;
                }
                return false;
            }
        }
        /// <summary>
        /// Station outlets and water extensions always count as filtered. Otherwise a filter must
        /// sit in FilterHolder; for example, a loose piece with an empty FilterHolder gives false.
        /// </summary>
        public bool HaveFilter
        {
            get
            {
                if (ropeConnectedTo == RopeConnectedTo.WaterStationOut || ropeConnectedTo == RopeConnectedTo.WaterExtent)
                {
                    return true;
                }
                return FilterHolder != null && !FilterHolder.IsEmpty();
            }
        }

        /// <summary>
        /// Some values are never assigned by the component switch in Attach, such as
        /// MobileWashplant, WaterExtent, TrommelNew or Planter. In this class they can only come
        /// from a PowerType or WaterType component on the machine.
        /// </summary>
        public enum RopeConnectedTo 
        { 
        Nothing,
        WaterWashplant,
        WaterStationIn,
        WaterStationOut,
        PowerWashplantShaker,
        PowerWashplantTrommel,
        PowerWashplantDuplex,
        PowerStationOut,
        MagnetiteSeparator,
        FillPann,
        FillBucket,
        WaveTable,
        HogPan,
        MobileWashplant,
        WorkLight,
        ElectricExtent,
        ConveyorElevator,
        ConveyorContainer,
        PowerSplitter,
        WaterExtent,
        WaterSplitter,
        TrommelNew,
        TrommelOld,
        GlacierCreek,
        DeRocker,
        GravelPump,
        Building,
            Planter
        }

        public void Awake()
        {
        }

        /// <summary>
        /// Kept virtual and empty so subclasses can add per-frame behaviour.
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Water is recognised either by the Water layer or by the Water tag, and the same test is
        /// used on exit so enter and exit stay paired.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Water") || other.gameObject.CompareTag("Water"))
            {
                this._IsInWater = true;
                if (this._currentWaterCollider != other)
                {
                    this._currentWaterCollider = other;
                    this._wip = this._currentWaterCollider.GetComponent<WaterInPan>();
                }
                // Water inside a pan clears the flag set just above, so the piece is not treated
                // as in water and no mission event is sent for it.
                if (this._wip)
                {
                    _IsInWater = false;
                }
                else if (this._sendOnce)
                {
                    // The gate is cleared before the event is raised, so later steps in the same
                    // water do not repeat the event until the piece exits.
                    this._sendOnce = false;
                    Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.RopeInWater, base.gameObject);
                }
            }
        }

        /// <summary>
        /// Leaving any water collider resets the flag, the event gate and the cache. If another
        /// water collider still overlaps, its next OnTriggerStay sets them again on the following
        /// physics step.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Water") || other.gameObject.CompareTag("Water"))
            {
                this._IsInWater = false;
                this._sendOnce = true;
                this._wip = null;
                this._currentWaterCollider = null;
            }
        }
        /// <summary>
        /// Order matters here. MyHolder and ropeConnectedTo are set before ConnectTo and the
        /// connection check, because that check reads this piece's type and holder along with the
        /// other end's. A call while already attached does nothing.
        /// </summary>
        public override void Attach(GameObject obj)
        {
            if (this.IsAttached())
            {
                return;
            }
            this.MyHolder = obj.GetComponent<RopeHolder>();

            // obj must carry a RopeHolder. This component and its RopeObjectConnectedLogic are
            // used below without a null check, and MyHolder refers to the same holder.
            RopeHolder component = obj.GetComponent<RopeHolder>();

            // An explicit PowerType or WaterType component on the machine overrides the
            // class-based detection below, with PowerType checked first. ElectricExtent is fetched
            // once here for the two power branches.
            PowerType powerType = component.RopeObjectConnectedLogic.GetComponent<PowerType>();
            WaterType waterType = component.RopeObjectConnectedLogic.GetComponent<WaterType>();
            ElectricExtent electricExtent = component.RopeObjectConnectedLogic.GetComponent<ElectricExtent>();
            if (powerType)
            {
                this.ropeConnectedTo = powerType.MyPowerType;
            }
            else if (waterType)
            {
                this.ropeConnectedTo = waterType.MyWaterType;
            }
            else
            {
                // Fallback detection by rope type. Within each case the first matching machine
                // component wins; if none matches, ropeConnectedTo keeps its previous value, which
                // is Nothing after a Detach. Example: a thin water rope on a holder with In true
                // whose machine has a WaterStationController becomes WaterStationIn.
                switch (this.RopeParent.ropeType)
                {               
                    // A fat water rope is only classified at either side of a water station or at
                    // the intake side of a shaker wash plant.
                    case Holder.HolderType.WaterRopeFat:
                        if (component.RopeObjectConnectedLogic.GetComponent<WaterStationController>() && component.In)
                        {
                            this.ropeConnectedTo = RopeConnectedTo.WaterStationIn;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<WaterStationController>() && !component.In)
                        {
                            this.ropeConnectedTo = RopeConnectedTo.WaterStationOut;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<WashPlantShaker>() && component.In)
                        {
                            this.ropeConnectedTo = RopeConnectedTo.WaterWashplant;
                        }
                        break;
                    // Thin water ropes test station, separator, pan, bucket, wave table and hog
                    // pan in that order, so a machine carrying several of these components gets
                    // the earliest listed type.
                    case Holder.HolderType.WaterRopeThin:
                        if (component.RopeObjectConnectedLogic.GetComponent<WaterStationController>() && component.In)
                        {
                            this.ropeConnectedTo = RopeConnectedTo.WaterStationIn;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<WaterStationController>() && !component.In)
                        {
                            this.ropeConnectedTo = RopeConnectedTo.WaterStationOut;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<MagnetiteSeparator>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.MagnetiteSeparator;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<PanningSystem>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.FillPann;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<Bucket>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.FillBucket;
                        }   
                        else if(component.RopeObjectConnectedLogic.GetComponent<WaveTable>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.WaveTable;
                        }
                        else if(component.RopeObjectConnectedLogic.GetComponent<HogPanDirtBox>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.HogPan;
                        }
                        break;
                    // The extension test comes before any machine test, so an ElectricExtent is
                    // classified as an extension even if it also carries one of the later
                    // components.
                    case Holder.HolderType.RopePowerFat:
                        if(electricExtent)
                        {
                            this.ropeConnectedTo = RopeConnectedTo.ElectricExtent;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<WashPlantTrommel>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.PowerWashplantTrommel;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<WashPlantShaker>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.PowerWashplantShaker;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<PowerStationController>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.PowerStationOut;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<ConveyorElevator>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.ConveyorElevator;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<ConveyorGround>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.ConveyorContainer;
                        }
                        break;
                    case Holder.HolderType.RopePowerThin:
                        if (electricExtent)
                        {
                            this.ropeConnectedTo = RopeConnectedTo.ElectricExtent;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<WashPlantDuplex>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.PowerWashplantDuplex;
                        }
                        else if(component.RopeObjectConnectedLogic.GetComponent<MagnetiteSeparator>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.MagnetiteSeparator;
                        }
                        else if(component.RopeObjectConnectedLogic.GetComponent<WaveTable>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.WaveTable;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<PowerStationController>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.PowerStationOut;
                        }
                        else if (component.RopeObjectConnectedLogic.GetComponent<WorkLight>())
                        {
                            this.ropeConnectedTo = RopeConnectedTo.WorkLight;
                        }                    
                        break;
                }            
            }

            // The piece is fixed physically first, then machines are linked according to the rope
            // kind; rope types other than the four listed get no linking.
            this.ConnectTo(obj);
            switch (this.RopeParent.ropeType)
            {
                case Holder.HolderType.WaterRopeFat:
                case Holder.HolderType.WaterRopeThin:
                    this.CheckConnectionToAtachWater();
                    break;
                case Holder.HolderType.RopePowerFat:
                case Holder.HolderType.RopePowerThin:
                    this.CheckConnectionToAtachPower();
                    break;
            }      
            // Subscribers run last, after the type is set and the machines have been linked.
            if (this.OnAttach != null)
            {
                this.OnAttach.Invoke();
            }
        }

        /// <summary>
        /// Dropping a plug disables the whole rope through the shared RopeParent, and picking it up
        /// enables it again.
        /// </summary>
        public override void Droped()
        {
            this.RopeParent.DisableRope();
        }

        public override void Picked()
        {
            this.RopeParent.EnableRope();
        }

        /// <summary>
        /// Moves and turns the piece onto the holder, then adds a FixedJoint bound to the holder's
        /// Rigidbody; Detach destroys it. If the holder has no Rigidbody, connectedBody is null and
        /// Unity fixes the piece to world space instead.
        /// </summary>
        public virtual void ConnectTo(GameObject obj)
        {
            base.transform.position = obj.transform.position;
            base.transform.rotation = obj.transform.rotation;
            if (this.isEnd)
            {
                base.transform.Rotate(0f, 180f, 0f);
            }
            FixedJoint fixedJoint = base.gameObject.AddComponent<FixedJoint>();
            fixedJoint.connectedBody = obj.GetComponent<Rigidbody>();
        }

        /// <summary>
        /// The disconnect check runs before MyHolder and ropeConnectedTo are cleared, because it
        /// reads both ends' types and holders; clearing them first would leave it nothing to undo.
        /// Object.Destroy removes the joint at the end of the frame.
        /// </summary>
        public override void Detach()
        {
            FixedJoint component = base.gameObject.GetComponent<FixedJoint>();
            if (component != null)
            {
                UnityEngine.Object.Destroy(component);
            }
            switch (this.RopeParent.ropeType)
            {
                case Holder.HolderType.WaterRopeFat:
                case Holder.HolderType.WaterRopeThin:
                    this.CheckConnectionToDetachWater();
                    break;
                case Holder.HolderType.RopePowerFat:
                case Holder.HolderType.RopePowerThin:
                    this.CheckConnectionToDetachPower();
                    break;
            }
            if (this.MyHolder != null)
            {
                this.MyHolder.DetachObject();
            }
            this.MyHolder = null;
            this.ropeConnectedTo = RopeConnectedTo.Nothing;
            // Ropes that carry a RopeType2 component are left in their current enabled state; all
            // others are re-enabled.
            if (this.RopeParent.GetComponent<RopeType2>() == null)
            {
                this.RopeParent.EnableRope();
            }
            if (this.OnDetach != null)
            {
                this.OnDetach.Invoke();
            }
        }

        /// <summary>
        /// If either end sits on a water extension, that extension is told about the end and the
        /// consumer linking is skipped. Otherwise a consumer at one end is linked to a station
        /// outlet at the other. Separately, an end on a station intake registers the whole rope as
        /// a water source.
        /// </summary>
        public void CheckConnectionToAtachWater()
        {
            bool flagExtend = false;
            RopeConnectedTo oldCon = RopeParent.startRope.ropeConnectedTo;
            RopeConnectedTo oldCon2 = RopeParent.endRope.ropeConnectedTo;
            if (oldCon2 == RopeConnectedTo.WaterExtent)
            {
                flagExtend = true;
                WaterExtent we = RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterExtent>();
                we.Connect(RopeParent.endRope, RopeParent.endRope.MyHolder as RopeHolder);
            }
            if (oldCon == RopeConnectedTo.WaterExtent)
            {
                flagExtend = true;
                WaterExtent we = RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterExtent>();
                we.Connect(RopeParent.startRope, RopeParent.startRope.MyHolder as RopeHolder);
            }
            if (this.RopeParent.endRope != null && this.RopeParent.startRope != null)
            {
                if (!flagExtend)
                {
                    bool handled = false;
                    // Start-side consumer case. Example: with the start on FillPann and the end on
                    // WaterStationOut, the pan's WaterConsumer is linked to the station's
                    // WaterStationController, and handled stops the mirrored check below.
                    if (oldCon == RopeConnectedTo.WaterWashplant || oldCon == RopeConnectedTo.FillPann || oldCon == RopeConnectedTo.WaveTable || oldCon == RopeConnectedTo.FillBucket || oldCon == RopeConnectedTo.MagnetiteSeparator || oldCon == RopeConnectedTo.PowerWashplantShaker || oldCon == RopeConnectedTo.HogPan || oldCon == RopeConnectedTo.MobileWashplant || oldCon == RopeConnectedTo.WaterSplitter || oldCon == RopeConnectedTo.GlacierCreek || oldCon == RopeConnectedTo.DeRocker || oldCon == RopeConnectedTo.Planter)
                    {
                        if (oldCon2 == RopeConnectedTo.WaterStationOut)
                        {
                            RopeHolder component = this.RopeParent.startRope.MyHolder.GetComponent<RopeHolder>();
                            component.RopeObjectConnectedLogic.GetComponent<WaterConsumer>().ConnectWithWaterStation(RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>());
                            handled = true;
                        }
                    }
                    // Mirror case with the roles swapped: the end sits on a consumer and the start
                    // on a station outlet.
                    if (!handled && (oldCon2 == RopeConnectedTo.WaterWashplant || oldCon2 == RopeConnectedTo.FillPann || oldCon2 == RopeConnectedTo.WaveTable || oldCon2 == RopeConnectedTo.FillBucket || oldCon2 == RopeConnectedTo.MagnetiteSeparator || oldCon2 == RopeConnectedTo.PowerWashplantShaker || oldCon2 == RopeConnectedTo.HogPan || oldCon2 == RopeConnectedTo.MobileWashplant || oldCon2 == RopeConnectedTo.WaterSplitter || oldCon2 == RopeConnectedTo.GlacierCreek || oldCon2 == RopeConnectedTo.DeRocker || oldCon2 == RopeConnectedTo.Planter))
                    {
                        if (oldCon == RopeConnectedTo.WaterStationOut)
                        {
                            RopeHolder component2 = this.RopeParent.endRope.MyHolder.GetComponent<RopeHolder>();
                            component2.RopeObjectConnectedLogic.GetComponent<WaterConsumer>().ConnectWithWaterStation(RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>());
                        }
                    }
                }
                // Only one intake is registered per rope; if both ends were on intakes, the start
                // end is the one used.
                if (oldCon == RopeConnectedTo.WaterStationIn)
                {
                    this.RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>().AddNewWaterSource(RopeParent);
                }
                else if (oldCon2 == RopeConnectedTo.WaterStationIn)
                {
                    this.RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>().AddNewWaterSource(RopeParent);
                }
            }

        }
        /// <summary>
        /// Undoes the attach check with the same branches while the detaching piece still holds its
        /// type. Extensions get Disconnect, consumers drop their station, and an intake removes its
        /// water source.
        /// </summary>
        public void CheckConnectionToDetachWater()
        {
            RopeConnectedTo oldCon = this.RopeParent.startRope.ropeConnectedTo;
            RopeConnectedTo oldCon2 = this.RopeParent.endRope.ropeConnectedTo;
            bool flagExtend = false;
            if (oldCon2 == RopeConnectedTo.WaterExtent)
            {
                WaterExtent we = RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterExtent>();
                flagExtend = true;
                we.Disconnect(RopeParent.endRope, RopeParent.endRope.MyHolder as RopeHolder);
            }
            if (oldCon == RopeConnectedTo.WaterExtent)
            {
                flagExtend = true;
                WaterExtent we = RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterExtent>();
                we.Disconnect(RopeParent.startRope, RopeParent.startRope.MyHolder as RopeHolder);
            }
            if (this.RopeParent.endRope != null)
            {           
                if (!flagExtend)
                {
                    bool handled = false;
                    if (oldCon == RopeConnectedTo.WaterWashplant || oldCon == RopeConnectedTo.FillPann || oldCon == RopeConnectedTo.WaveTable || oldCon == RopeConnectedTo.FillBucket || oldCon == RopeConnectedTo.MagnetiteSeparator || oldCon == RopeConnectedTo.PowerWashplantShaker || oldCon == RopeConnectedTo.HogPan || oldCon == RopeConnectedTo.MobileWashplant || oldCon == RopeConnectedTo.WaterSplitter || oldCon == RopeConnectedTo.GlacierCreek || oldCon == RopeConnectedTo.DeRocker || oldCon == RopeConnectedTo.Planter)
                    {
                        if (oldCon2 == RopeConnectedTo.WaterStationOut)
                        {
                            RopeHolder component = this.RopeParent.startRope.MyHolder.GetComponent<RopeHolder>();
                            component.RopeObjectConnectedLogic.GetComponent<WaterConsumer>().DisconnectWithWaterStation();
                            handled = true;
                        }
                    }
                    if (!handled && (oldCon2 == RopeConnectedTo.WaterWashplant || oldCon2 == RopeConnectedTo.FillPann || oldCon2 == RopeConnectedTo.WaveTable || oldCon2 == RopeConnectedTo.FillBucket || oldCon2 == RopeConnectedTo.MagnetiteSeparator || oldCon2 == RopeConnectedTo.PowerWashplantShaker || oldCon2 == RopeConnectedTo.HogPan || oldCon2 == RopeConnectedTo.MobileWashplant || oldCon2 == RopeConnectedTo.WaterSplitter || oldCon2 == RopeConnectedTo.GlacierCreek || oldCon2 == RopeConnectedTo.DeRocker || oldCon2 == RopeConnectedTo.Planter))
                    {
                        if (oldCon == RopeConnectedTo.WaterStationOut)
                        {
                            RopeHolder component2 = this.RopeParent.endRope.MyHolder.GetComponent<RopeHolder>();
                            component2.RopeObjectConnectedLogic.GetComponent<WaterConsumer>().DisconnectWithWaterStation();
                        }
                    }
                }
                if (oldCon == RopeConnectedTo.WaterStationIn)
                {
                    this.RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>().RemoveWaterSource();
                }
                else if (oldCon2 == RopeConnectedTo.WaterStationIn)
                {
                    this.RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>().RemoveWaterSource();
                }
            }

        }

        /// <summary>
        /// Power counterpart of the water detach. Extensions are disconnected first; otherwise a
        /// consumer facing a power station outlet is disconnected, with the start-as-consumer case
        /// checked first.
        /// </summary>
        public void CheckConnectionToDetachPower()
        {
            RopeConnectedTo startCon = this.RopeParent.startRope.ropeConnectedTo;
            RopeConnectedTo endCon = this.RopeParent.endRope.ropeConnectedTo;
            bool flagExtend = false;
            if (endCon == RopeConnectedTo.ElectricExtent)
            {
                ElectricExtent el = RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<ElectricExtent>();
                flagExtend = true;
                el.Disconnect(RopeParent.endRope, RopeParent.endRope.MyHolder as RopeHolder);
            }
            if (startCon == RopeConnectedTo.ElectricExtent)
            {
                flagExtend = true;
                ElectricExtent el = RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<ElectricExtent>();
                el.Disconnect(RopeParent.startRope, RopeParent.startRope.MyHolder as RopeHolder);
            }
            if (!flagExtend)
            {
                if (startCon == RopeConnectedTo.PowerWashplantShaker || startCon == RopeConnectedTo.MagnetiteSeparator || startCon == RopeConnectedTo.PowerWashplantTrommel || startCon == RopeConnectedTo.WaveTable || startCon == RopeConnectedTo.PowerWashplantDuplex || startCon == RopeConnectedTo.MobileWashplant || startCon == RopeConnectedTo.ConveyorContainer || startCon == RopeConnectedTo.ConveyorElevator || startCon == RopeConnectedTo.WorkLight || startCon == RopeConnectedTo.PowerSplitter || startCon == RopeConnectedTo.DeRocker || startCon == RopeConnectedTo.GlacierCreek || startCon == RopeConnectedTo.TrommelNew || startCon == RopeConnectedTo.TrommelOld || startCon == RopeConnectedTo.GravelPump || startCon == RopeConnectedTo.Planter)
                {
                    if (endCon == RopeConnectedTo.PowerStationOut)
                    {
                        PowerConsumer component = this.RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<PowerConsumer>();
                        component.DisconnectWithPowerStation();
                        // Returning here skips the mirrored end-side check once the start-side
                        // consumer has been disconnected.
                        return;
                    }
                }
                if (endCon == RopeConnectedTo.PowerWashplantShaker || endCon == RopeConnectedTo.MagnetiteSeparator || endCon == RopeConnectedTo.PowerWashplantTrommel || endCon == RopeConnectedTo.WaveTable || endCon == RopeConnectedTo.PowerWashplantDuplex || endCon == RopeConnectedTo.MobileWashplant || endCon == RopeConnectedTo.ConveyorContainer || endCon == RopeConnectedTo.ConveyorElevator || endCon == RopeConnectedTo.WorkLight || endCon == RopeConnectedTo.PowerSplitter || endCon == RopeConnectedTo.DeRocker || endCon == RopeConnectedTo.GlacierCreek || endCon == RopeConnectedTo.TrommelNew || endCon == RopeConnectedTo.TrommelOld || endCon == RopeConnectedTo.GravelPump || endCon == RopeConnectedTo.Planter)
                {
                    if (startCon == RopeConnectedTo.PowerStationOut)
                    {
                        PowerConsumer component2 = this.RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<PowerConsumer>();
                        component2.DisconnectWithPowerStation();
                    }
                }
            }
        }

        /// <summary>
        /// If either end sits on an electric extension, that end is handed to the extension and
        /// nothing else is linked. Otherwise the outlet end's PowerStationController is passed to
        /// the other end's PowerConsumer. Example: start on WorkLight and end on PowerStationOut
        /// links the light to that station.
        /// </summary>
        public void CheckConnectionToAtachPower()
        {
            RopeConnectedTo oldCon = this.RopeParent.startRope.ropeConnectedTo;
            RopeConnectedTo oldCon2 = this.RopeParent.endRope.ropeConnectedTo;
            bool flagExtend = false;
            if (oldCon2 == RopeConnectedTo.ElectricExtent)
            {
                flagExtend = true;
                ElectricExtent el = RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<ElectricExtent>();
                el.Connect(RopeParent.endRope, RopeParent.endRope.MyHolder as RopeHolder);
            }
            if (oldCon == RopeConnectedTo.ElectricExtent)
            {
                flagExtend = true;
                ElectricExtent el = RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<ElectricExtent>();
                el.Connect(RopeParent.startRope, RopeParent.startRope.MyHolder as RopeHolder);
            }
            if (!flagExtend)
            {
                if (oldCon != RopeConnectedTo.Nothing || oldCon == RopeConnectedTo.MagnetiteSeparator || oldCon == RopeConnectedTo.PowerWashplantTrommel || oldCon == RopeConnectedTo.WaveTable || oldCon == RopeConnectedTo.PowerWashplantDuplex || oldCon == RopeConnectedTo.MobileWashplant || oldCon == RopeConnectedTo.ConveyorElevator || oldCon == RopeConnectedTo.ConveyorContainer || oldCon == RopeConnectedTo.WorkLight || oldCon == RopeConnectedTo.PowerSplitter || oldCon == RopeConnectedTo.DeRocker || oldCon == RopeConnectedTo.GlacierCreek || oldCon == RopeConnectedTo.TrommelNew || oldCon == RopeConnectedTo.TrommelOld || oldCon == RopeConnectedTo.GravelPump || oldCon == RopeConnectedTo.Planter)
                {
                    if (oldCon2 == RopeConnectedTo.PowerStationOut)
                    {
                        PowerConsumer component = this.RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<PowerConsumer>();
                        PowerStationController component2 = this.RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<PowerStationController>();
                        if (component != null)
                        {
                            component.ConnectWithPowerStation(component2);
                        }
                        // Returning here skips the mirrored end-side check after the start-side
                        // case has been handled.
                        return;
                    }
                }
                if (oldCon2 == RopeConnectedTo.PowerWashplantShaker || oldCon2 == RopeConnectedTo.MagnetiteSeparator || oldCon2 == RopeConnectedTo.PowerWashplantTrommel || oldCon2 == RopeConnectedTo.WaveTable || oldCon2 == RopeConnectedTo.PowerWashplantDuplex || oldCon2 == RopeConnectedTo.MobileWashplant || oldCon2 == RopeConnectedTo.ConveyorElevator || oldCon2 == RopeConnectedTo.ConveyorContainer || oldCon2 == RopeConnectedTo.WorkLight || oldCon2 == RopeConnectedTo.PowerSplitter || oldCon2 == RopeConnectedTo.DeRocker || oldCon2 == RopeConnectedTo.GlacierCreek || oldCon2 == RopeConnectedTo.TrommelNew || oldCon2 == RopeConnectedTo.TrommelOld || oldCon2 == RopeConnectedTo.GravelPump || oldCon2 == RopeConnectedTo.Planter)
                {
                    if (oldCon == RopeConnectedTo.PowerStationOut)
                    {
                        PowerConsumer component3 = this.RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<PowerConsumer>();
                        PowerStationController component4 = this.RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<PowerStationController>();
                        // Machines without a PowerConsumer are passed over, so no link is made for
                        // them.
                        if (component3 != null)
                        {
                            component3.ConnectWithPowerStation(component4);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds the opposite piece by comparing this piece with startRope. Returns that piece's
        /// holder's machine object, or null when the opposite piece is not held.
        /// </summary>
        public GameObject GetOtherConnectionLogic()
        {
            if (this.RopeParent.startRope == this)
            {
                if (RopeParent.endRope.MyHolder)
                {
                    return RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic;
                }
                else
                {
                    return null;
                }
            }
            else if (RopeParent.startRope.MyHolder)
            {
                return RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic;
            }
            else
            {
                return null;
            }
        }   
        /// <summary>
        /// Reads the opposite piece's stored type without touching its holder; a loose or detached
        /// opposite end reports Nothing.
        /// </summary>
        public RopeConnectedTo GetOtherConnectionType()
        {
            if (this.RopeParent.startRope == this)
            {
                return this.RopeParent.endRope.ropeConnectedTo;
            }
            else
            {
                return this.RopeParent.startRope.ropeConnectedTo;
            }
        }
        /// <summary>
        /// Every piece other than RopeParent.startRope gets startRope back, so this relies on both
        /// pieces belonging to the same rope.
        /// </summary>
        public RopeConnectable GetOtherConnectable()
        {
            if (this.RopeParent.startRope == this)
            {
                return this.RopeParent.endRope;
            }
            else
            {
                return this.RopeParent.startRope;
            }
        }
        /// <summary>
        /// Unlike GetOtherConnectionLogic, this method and GetConnectionStart ignore which piece
        /// they are called on and always read the named end of the rope, returning null when that
        /// end has no holder.
        /// </summary>
        public GameObject GetConnectionEnd()
        {
            if (RopeParent.endRope.MyHolder)
            {
                return RopeParent.endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic;
            }
            else
            {
                return null;
            }
        }
        public GameObject GetConnectionStart()
        {
            if (RopeParent.startRope.MyHolder)
            {
                return RopeParent.startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic;
            }
            else
            {
                return null;
            }
        }
    }
}
