/*
 * Joins two rope ends into one electric link between a power station output and a power consumer.
 * Connect receives each rope with the holder it landed on, and that holder selects slot 1 or 2.
 * The slot stores the rope, the object at its far end and that end's connection type. When the far
 * end is another extent, GetOtherConnection on that extent returns whatever its opposite slot
 * holds, so the link can pass through two extents in a row. Once one slot holds a consumer and the
 * other a station, the consumer is linked to the station. Disconnect breaks that link and then
 * clears the slot.
 */
using UnityEngine;

namespace GoldDigger
{
public class ElectricExtent : MonoBehaviour
{
    /// <summary>
    /// RopeHolder1 identifies slot 1; Connect and Disconnect treat any other holder as slot 2.
    /// </summary>
    public RopeHolder RopeHolder1;
    /// <summary>
    /// Connection type at the far end of the slot 1 rope; Disconnect sets it back to Nothing.
    /// </summary>
    private RopeConnectable.RopeConnectedTo FarEnd1RopeConnectedTo;

    public RopeHolder RopeHolder2;
    private RopeConnectable.RopeConnectedTo FarEnd2RopeConnectedTo;
    private PowerConsumer PowerConsumer1;
    private PowerConsumer PowerConsumer2;
    private PowerStationController PowerStationController1;
    private PowerStationController PowerStationController2;
    private RopeConnectable ropeConnectable1 = null;
    private RopeConnectable ropeConnectable2 = null;

    /// <summary>
    /// Object at the far end of the slot 1 rope; its PowerConsumer or PowerStationController is
    /// fetched from it with GetComponent.
    /// </summary>
    private GameObject FarEndObjectConnectedLogic1;
    private GameObject FarEndObjectConnectedLogic2;
    private bool HasConnection = true;
    void Awake()
    {

    }

    internal void Connect(RopeConnectable ropeConnectable, RopeHolder ropeHolder)
    {
        if (ropeHolder == RopeHolder1)
        {
            ropeConnectable1 = ropeConnectable;
            FarEndObjectConnectedLogic1 = ropeConnectable.GetOtherConnectionLogic();
            FarEnd1RopeConnectedTo = ropeConnectable.GetOtherConnectionType();
            // When the far end is another extent, the far object and type are replaced by what
            // sits on that extent's other slot. The rope's other connectable is passed along so
            // the far extent can tell which of its slots this rope uses. If it matches neither
            // slot, the values stay as they were, still ElectricExtent.
            if (FarEnd1RopeConnectedTo == RopeConnectable.RopeConnectedTo.ElectricExtent)
            {
                ElectricExtent ElectricExtentSecond = FarEndObjectConnectedLogic1.GetComponent<ElectricExtent>();
                RopeConnectable otherrc = ropeConnectable1.GetOtherConnectable();
                ElectricExtentSecond.GetOtherConnection(otherrc, this, ref FarEndObjectConnectedLogic1, ref FarEnd1RopeConnectedTo);
            }

            // A type that is still ElectricExtent means the far extent has nothing on its other
            // side yet, so only a log line is written and no component is stored.
            if (FarEnd1RopeConnectedTo == RopeConnectable.RopeConnectedTo.ElectricExtent)
            {
                Debug.Log("Extent sie nie przedluzyl do innego " + gameObject.name);
            }
            else if (FarEnd1RopeConnectedTo == RopeConnectable.RopeConnectedTo.PowerStationOut)
            {
                PowerStationController1 = FarEndObjectConnectedLogic1.GetComponent<PowerStationController>();
            }
            else if (FarEnd1RopeConnectedTo != RopeConnectable.RopeConnectedTo.Nothing)
            {

                PowerConsumer1 = FarEndObjectConnectedLogic1.GetComponent<PowerConsumer>();
            }
        }
        else
        {
            ropeConnectable2 = ropeConnectable;
            FarEndObjectConnectedLogic2 = ropeConnectable.GetOtherConnectionLogic();
            FarEnd2RopeConnectedTo = ropeConnectable.GetOtherConnectionType();
            if (FarEnd2RopeConnectedTo == RopeConnectable.RopeConnectedTo.ElectricExtent)
            {
                ElectricExtent ElectricExtentSecond = FarEndObjectConnectedLogic2.GetComponent<ElectricExtent>();
                RopeConnectable otherrc = ropeConnectable2.GetOtherConnectable();
                ElectricExtentSecond.GetOtherConnection(otherrc, this, ref FarEndObjectConnectedLogic2, ref FarEnd2RopeConnectedTo);
            }

            if (FarEnd2RopeConnectedTo == RopeConnectable.RopeConnectedTo.ElectricExtent)
            {
                Debug.Log("Extent sie nie przedluzyl do innego " + gameObject.name);
            }
            else if (FarEnd2RopeConnectedTo == RopeConnectable.RopeConnectedTo.PowerStationOut)
            {
                PowerStationController2 = FarEndObjectConnectedLogic2.GetComponent<PowerStationController>();
            }
            else if (FarEnd2RopeConnectedTo != RopeConnectable.RopeConnectedTo.Nothing)
            {

                PowerConsumer2 = FarEndObjectConnectedLogic2.GetComponent<PowerConsumer>();
            }
        }
        //powiazanie consumenta z generatorem
        if (PowerConsumer1 != null && PowerStationController2 != null)
        {
            PowerConsumer1.ConnectWithPowerStation(PowerStationController2);
            HasConnection = true;
        }
        else if (PowerConsumer2 != null && PowerStationController1 != null)
        {
            PowerConsumer2.ConnectWithPowerStation(PowerStationController1);
            HasConnection = true;
        }

    }

    public void GetOtherConnection(RopeConnectable otherConnectable, ElectricExtent sender, ref GameObject farEndObjectConnectedLogic, ref RopeConnectable.RopeConnectedTo farEndRopeConnectedTo)
    {
        // When the sender is this extent, the ref arguments are left unchanged.
        if (sender == this)
        {
            return;
        }
        else
        {
            // If the connectable is the slot 1 rope, the caller sits across that rope, so the far
            // end of slot 2 is returned, and the same holds the other way round.
            if (otherConnectable == ropeConnectable1)
            {
                farEndObjectConnectedLogic = FarEndObjectConnectedLogic2;
                farEndRopeConnectedTo = FarEnd2RopeConnectedTo;
            }
            else if (otherConnectable == ropeConnectable2)
            {
                farEndObjectConnectedLogic = FarEndObjectConnectedLogic1;
                farEndRopeConnectedTo = FarEnd1RopeConnectedTo;
            }
        }
    }

    /// <summary>
    /// Slot 1's consumer takes precedence. The out type is the far-end type of the returned
    /// consumer, and it is Nothing with a null result when neither slot has a consumer.
    /// </summary>
    public PowerConsumer GetPowerConsumer(out RopeConnectable.RopeConnectedTo powerConsumerType)
    {
        powerConsumerType = RopeConnectable.RopeConnectedTo.Nothing;
        if (PowerConsumer1 != null)
        {
            powerConsumerType = FarEnd1RopeConnectedTo;
            return PowerConsumer1;
        }
        else if (PowerConsumer2 != null)
        {
            powerConsumerType = FarEnd2RopeConnectedTo;
            return PowerConsumer2;
        }
        return null;
    }

    internal void Disconnect(RopeConnectable ropeConnectable, RopeHolder ropeHolder)
    {
        // The station link is broken before any slot fields are cleared, because the check needs
        // both the consumer and the station references. It runs whichever slot is disconnecting.
        if (PowerConsumer1 != null && PowerStationController2 != null)
        {
            PowerConsumer1.DisconnectWithPowerStation();
            HasConnection = false;
        }
        else if (PowerConsumer2 != null && PowerStationController1 != null)
        {
            PowerConsumer2.DisconnectWithPowerStation();
            HasConnection = false;

        }
        if (ropeHolder == RopeHolder1)
        {
            PowerConsumer1 = null;
            PowerStationController1 = null;
            ropeConnectable1 = null;
            FarEndObjectConnectedLogic1 = null;
            FarEnd1RopeConnectedTo = RopeConnectable.RopeConnectedTo.Nothing;
        }
        else
        {
            PowerConsumer2 = null;
            PowerStationController2 = null;
            ropeConnectable2 = null;
            FarEndObjectConnectedLogic2 = null;
            FarEnd2RopeConnectedTo = RopeConnectable.RopeConnectedTo.Nothing;
        }
    }
}
}
