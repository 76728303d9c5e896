/*
 * Joins two rope holders into a relay so that water can pass through chained extents. Connect
 * records, for the side whose holder was used, the rope end, the object at the rope's far end and
 * its kind. If that far end is another extent, Connect asks that extent for whatever lies past its
 * opposite side. Once one side resolves to a consumer and the other to a water station output, the
 * consumer is linked to the station, and Disconnect unlinks it and clears that side.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WaterExtent : MonoBehaviour
    {
        public RopeHolder RopeHolder1;
        public RopeHolder RopeHolder2;

        #region private
        /// <summary>
        /// These hold what each side's far end resolved to: side 1 belongs to RopeHolder1 and side
        /// 2 to RopeHolder2.
        /// </summary>
        private RopeConnectable.RopeConnectedTo FarEnd1RopeConnectedTo;
        private RopeConnectable.RopeConnectedTo FarEnd2RopeConnectedTo;

        private WaterConsumer WaterConsumer1;
        private WaterConsumer WaterConsumer2;

        private WaterStationController WaterStationController1;
        private WaterStationController WaterStationController2;

        private RopeConnectable ropeConnectable1;
        private RopeConnectable ropeConnectable2;

        private GameObject FarEndObjectConnectedLogic1;
        private GameObject FarEndObjectConnectedLogic2;

        private bool HasConnection = true;

        #endregion
        #region Methods
        void Awake()
        {
        }

        internal void Connect(RopeConnectable ropeConnectable, RopeHolder ropeHolder)
        {
            // Any holder other than RopeHolder1 is treated as side 2.
            if (ropeHolder == RopeHolder1)
            {
                ropeConnectable1 = ropeConnectable;

                FarEndObjectConnectedLogic1 = ropeConnectable.GetOtherConnectionLogic();
                FarEnd1RopeConnectedTo = ropeConnectable.GetOtherConnectionType();
                // When the far end is another extent, GetOtherConnection overwrites this side's
                // far-end fields with what that extent holds on its opposite side; for example, if
                // the rope's other plug sits in extent E's side 1, this side takes E's side-2 far
                // end and type.
                if (FarEnd1RopeConnectedTo == RopeConnectable.RopeConnectedTo.WaterExtent)
                {
                    WaterExtent waterExtent = FarEndObjectConnectedLogic1.GetComponent<WaterExtent>();
                    RopeConnectable connectable = ropeConnectable1.GetOtherConnectable();
                    waterExtent.GetOtherConnection(connectable, this, ref FarEndObjectConnectedLogic1, ref FarEnd1RopeConnectedTo);
                }
                // A type still equal to WaterExtent means the far extent gave no other kind back,
                // and only a log message follows.
                if (FarEnd1RopeConnectedTo == RopeConnectable.RopeConnectedTo.WaterExtent)
                {
                    Debug.Log("Extent sie nie przedluzyl do innego " + gameObject.name);
                }
                else if (FarEnd1RopeConnectedTo == RopeConnectable.RopeConnectedTo.WaterStationOut)
                {
                    WaterStationController1 = FarEndObjectConnectedLogic1.GetComponent<WaterStationController>();
                }
                else if (FarEnd1RopeConnectedTo != RopeConnectable.RopeConnectedTo.Nothing)
                {
                    // Any other kind except Nothing is treated as a consumer, and WaterConsumer1
                    // stays null if the far object lacks that component.
                    WaterConsumer1 = FarEndObjectConnectedLogic1.GetComponent<WaterConsumer>();
                }

                // A station on side 1 immediately tags the opposite holder as water, though Update
                // rewrites that tag every frame.
                if (WaterStationController1 != null)
                {
                    RopeHolder2.gameObject.tag = "Water";
                }
            }
            else
            {
                ropeConnectable2 = ropeConnectable;

                FarEndObjectConnectedLogic2 = ropeConnectable.GetOtherConnectionLogic();
                FarEnd2RopeConnectedTo = ropeConnectable.GetOtherConnectionType();
                if (FarEnd2RopeConnectedTo == RopeConnectable.RopeConnectedTo.WaterExtent)
                {
                    WaterExtent waterExtent = FarEndObjectConnectedLogic2.GetComponent<WaterExtent>();
                    RopeConnectable connectable = ropeConnectable2.GetOtherConnectable();
                    waterExtent.GetOtherConnection(connectable, this, ref FarEndObjectConnectedLogic2, ref FarEnd2RopeConnectedTo);
                }
                if (FarEnd2RopeConnectedTo == RopeConnectable.RopeConnectedTo.WaterExtent)
                {
                    Debug.Log("Extent sie nie przedluzyl do innego " + gameObject.name);
                }
                else if (FarEnd2RopeConnectedTo == RopeConnectable.RopeConnectedTo.WaterStationOut)
                {
                    WaterStationController2 = FarEndObjectConnectedLogic2.GetComponent<WaterStationController>();
                }
                else if (FarEnd2RopeConnectedTo != RopeConnectable.RopeConnectedTo.Nothing)
                {
                    WaterConsumer2 = FarEndObjectConnectedLogic2.GetComponent<WaterConsumer>();
                }
            }

            // Pairing works only across sides, consumer on one side with station on the other, so
            // both on the same side link nothing.
            if (WaterConsumer1 != null && WaterStationController2 != null)
            {
                WaterConsumer1.ConnectWithWaterStation(WaterStationController2);
                HasConnection = true;

            }
            else if (WaterConsumer2 != null && WaterStationController1 != null)
            {
                WaterConsumer2.ConnectWithWaterStation(WaterStationController1);
                HasConnection = true;
            }
        }

        private void Update()
        {
            // Each holder's tag is rewritten every frame from whether the opposite side's far plug
            // IsInWater, which overrides the tags set in Connect and Disconnect.
            if (ropeConnectable1 && ropeConnectable1.GetOtherConnectable().IsInWater)
            {
                RopeHolder2.gameObject.tag = "Water";
            }
            else
            {
                RopeHolder2.gameObject.tag = "Untagged";
            }

            if (ropeConnectable2 && ropeConnectable2.GetOtherConnectable().IsInWater)
            {
                RopeHolder1.gameObject.tag = "Water";
            }
            else
            {
                RopeHolder1.gameObject.tag = "Untagged";
            }

        }

        /// <summary>
        /// Another extent calls this to continue a chain: given the plug that reaches this extent,
        /// it returns the far end of this extent's other side. The sender check stops an extent
        /// from answering itself, and a plug that matches neither side leaves both refs unchanged.
        /// </summary>
        public void GetOtherConnection(RopeConnectable otherConnectable, WaterExtent sender, ref GameObject farEndObjectConnectedLogic, ref RopeConnectable.RopeConnectedTo farEndRopeConnectedTo)
        {
            if (sender == this)
                return;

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

        /// <summary>
        /// Side 1 wins when both sides have consumers, and with none the out value is Nothing and
        /// the result null.
        /// </summary>
        public WaterConsumer GetPowerConsumer(out RopeConnectable.RopeConnectedTo powerConsumerType)
        {
            powerConsumerType = RopeConnectable.RopeConnectedTo.Nothing;
            if (WaterConsumer1 != null)
            {
                powerConsumerType = FarEnd1RopeConnectedTo;
                return WaterConsumer1;
            }
            else if (WaterConsumer2 != null)
            {
                powerConsumerType = FarEnd2RopeConnectedTo;
                return WaterConsumer2;
            }
            return null;
        }

        internal void Disconnect(RopeConnectable ropeConnectable, RopeHolder ropeHolder)
        {

            // The link is broken before the side's fields are cleared because this check reads
            // both sides, so a disconnect on either side ends an existing pair.
            if (WaterConsumer1 != null && WaterStationController2 != null)
            {
                WaterConsumer1.DisconnectWithWaterStation();
                HasConnection = false;

            }
            else if (WaterConsumer2 != null && WaterStationController1 != null)
            {
                WaterConsumer2.DisconnectWithWaterStation();
                HasConnection = false;
            }

            // Only the given side is reset to Nothing and nulls, and the other side keeps its
            // far-end data.
            if (ropeHolder == RopeHolder1)
            {
                if (WaterStationController1 != null)
                {
                    RopeHolder2.gameObject.tag = "Untagged";
                }
                WaterConsumer1 = null;
                WaterStationController1 = null;
                ropeConnectable1 = null;
                FarEndObjectConnectedLogic1 = null;
                FarEnd1RopeConnectedTo = RopeConnectable.RopeConnectedTo.Nothing;

            }
            else
            {
                if (WaterStationController2 != null)
                {
                    RopeHolder1.gameObject.tag = "Untagged";
                }

                WaterConsumer2 = null;
                WaterStationController2 = null;
                ropeConnectable2 = null;
                FarEndObjectConnectedLogic2 = null;
                FarEnd2RopeConnectedTo = RopeConnectable.RopeConnectedTo.Nothing;

            }
        }
        #endregion
    }
}
