/*
 * Keeps a gold pan's mosses, indicators and holders in step as sluices and mud boxes are placed or
 * removed. Holder events drive everything. Sluice events rebuild the MinerMoss list, freeze or
 * free the sluice bodies, and show the mud box holders only while Sluice1 is filled. Mud box
 * events bind a HogPanDirtBox to this pan and hide the other holder. Update shows each moss's
 * fill, and ProcessVolumeDirt shares dirt chunks among the mosses.
 */
using Railgun;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoldDigger
{
    public class HogPan : MonoBehaviour
    {
        /// <summary>
        /// Holds the mosses on this object and its parents, plus those inside any held sluice.
        /// AttachSluice and DetachSluice rebuild it.
        /// </summary>
        public List<MinersMoss> MinerMoss;
        /// <summary>
        /// Update reads this by index alongside MinerMoss, so it needs at least as many entries. A
        /// null entry only skips that moss.
        /// </summary>
        public List<Indicator> MinerMossIndicator;
        public Holder MudBox;
        public Holder MudBox2;
        public Holder Sluice1;
        public Holder Sluice2;
        /// <summary>
        /// Cached so DetachSluice can still reach a sluice's Rigidbody after its holder has let go
        /// of it.
        /// </summary>
        public Holdable Sluice1Object;
        public Holdable Sluice2Object;
        public Indicator DirtIndicator;
        public Indicator WaterIndicator;
        public HogPanDirtBox DirtBox;
        public GameObject Indicators; 
        /// <summary>
        /// Both mud box holders share one pair of handlers, and both sluice holders another.
        /// OnDestroy removes the same eight subscriptions.
        /// </summary>
        public void Awake()
        {
            MudBox.OnAttach += OnAtachMudBox;
            MudBox.OnDetach += OnDetachMudBox;
            MudBox2.OnAttach += OnAtachMudBox;
            MudBox2.OnDetach += OnDetachMudBox;
            Sluice1.OnDetach += DetachSluice;
            Sluice1.OnAttach += AttachSluice;
            Sluice2.OnDetach += DetachSluice;
            Sluice2.OnAttach += AttachSluice;
            MudBox.gameObject.SetActive(Sluice1.ObjectInHolder != null);
            MudBox2.gameObject.SetActive(Sluice1.ObjectInHolder != null);
            Indicators.gameObject.SetActive(false);
        }

        public virtual void Start()
        {
            MudBox.gameObject.SetActive(Sluice1.ObjectInHolder != null);
            MudBox2.gameObject.SetActive(Sluice1.ObjectInHolder != null);
        }

        private void OnDestroy()
        {
            MudBox.OnAttach -= OnAtachMudBox;
            MudBox.OnDetach -= OnDetachMudBox;
            MudBox2.OnAttach -= OnAtachMudBox;
            MudBox2.OnDetach -= OnDetachMudBox;
            Sluice1.OnDetach -= DetachSluice;
            Sluice1.OnAttach -= AttachSluice;
            Sluice2.OnDetach -= DetachSluice;
            Sluice2.OnAttach -= AttachSluice;
        }

        public virtual void AttachSluice()
        {
            // Rebuilt from scratch: first the mosses here and in parents, inactive ones included,
            // then those under each held sluice.
            MinerMoss.Clear();
            MinerMoss.AddRange(GetComponentsInParent<MinersMoss>(true));
     
            MudBox.gameObject.SetActive(Sluice1.ObjectInHolder != null);
            MudBox2.gameObject.SetActive(Sluice1.ObjectInHolder != null);
            if (Sluice1.ObjectInHolder)
            {
                MinerMoss.AddRange(Sluice1.ObjectInHolder.GetComponentsInChildren<MinersMoss>(true));
                // Held sluices stay kinematic so physics no longer moves them. DetachSluice turns
                // this back off.
                Sluice1.ObjectInHolder.GetComponent<Rigidbody>().isKinematic = true;
                Sluice1Object = Sluice1.ObjectInHolder;
                Sluice1Object.GetComponent<Rigidbody>().isKinematic = true;
            }
            else
            {
                Sluice1Object = null;
            }
            if (Sluice2.ObjectInHolder)
            {
                MinerMoss.AddRange(Sluice2.ObjectInHolder.GetComponentsInChildren<MinersMoss>(true));
                Sluice2Object = Sluice2.ObjectInHolder;
                Sluice2Object.GetComponent<Rigidbody>().isKinematic = true;
            } else
            {
                Sluice2Object = null;
            }
        }

        public virtual void DetachSluice()
        {
            MinerMoss.Clear();
            MinerMoss.AddRange(GetComponentsInParent<MinersMoss>(true));
            MudBox.gameObject.SetActive(Sluice1.ObjectInHolder != null);
            MudBox2.gameObject.SetActive(Sluice1.ObjectInHolder != null);
            // A cached sluice whose holder is now empty is the one just removed, so it gets
            // physics back and leaves the cache. A sluice still held re-adds its mosses.
            if (Sluice1Object && Sluice1.ObjectInHolder == null)
            {
                Sluice1Object.GetComponent<Rigidbody>().isKinematic = false;
                Sluice1Object = null;
            }
            else if (Sluice1Object)
            {
                MinerMoss.AddRange(Sluice1.ObjectInHolder.GetComponentsInChildren<MinersMoss>(true));
            }
            if (Sluice2Object && Sluice2.ObjectInHolder == null)
            {
                Sluice2Object.GetComponent<Rigidbody>().isKinematic = false;
                Sluice2Object = null;
            }
            else if (Sluice2Object)
            {
                MinerMoss.AddRange(Sluice2.ObjectInHolder.GetComponentsInChildren<MinersMoss>(true));
            }
            // Sorting by name decides which indicator each moss drives in Update after a detach.
            MinerMoss = MinerMoss.OrderBy(o => o.gameObject.name).ToList();
        }

        public virtual void OnDetachMudBox()
        {
            // Returns the Sluice1 sluice to the Pickable layer that OnAtachMudBox moved it from.
            Sluice1.ObjectInHolder.gameObject.layer = LayerMask.NameToLayer("Pickable");
            DirtBox.OnDetach();
            DirtBox = null;
            DirtIndicator.SetState(Indicator.State.Gray);
            MudBox2.gameObject.SetActive(true);
            MudBox.gameObject.SetActive(true);
            Indicators.gameObject.SetActive(false);
           
        }

        /// <summary>
        /// Shared by both mud box holders, so it checks each one. A filled holder binds its dirt
        /// box to this pan and hides the other holder. The water indicator is shown only for
        /// MudBox.
        /// </summary>
        public virtual void OnAtachMudBox()
        {
            if (MudBox.ObjectInHolder)
            {
                Sluice1.ObjectInHolder.gameObject.layer = LayerMask.NameToLayer("Default");
                DirtBox = MudBox.ObjectInHolder.GetComponent<HogPanDirtBox>();
                DirtBox.OnAttach(this);
                DirtBox.UpdatePlane();
                WaterIndicator.gameObject.SetActive(true);
                MudBox2.gameObject.SetActive(false);
                Indicators.gameObject.SetActive(true);
            }
            if (MudBox2.ObjectInHolder)
            {
                Sluice1.ObjectInHolder.gameObject.layer = LayerMask.NameToLayer("Default");
                DirtBox = MudBox2.ObjectInHolder.GetComponent<HogPanDirtBox>();
                DirtBox.OnAttach(this);
                DirtBox.UpdatePlane();
                WaterIndicator.gameObject.SetActive(false);
                MudBox.gameObject.SetActive(false);
                Indicators.gameObject.SetActive(true);
            }
        }

        public virtual void Update()
        {
            // Active mosses show green with their fill fraction, e.g. GroundVolume 3 of
            // MaxGroundVolume 12 gives 0.25. Inactive ones show gray.
            for (int i=0;i<MinerMoss.Count;i++)
            {
                if (MinerMoss[i].gameObject.activeSelf && MinerMossIndicator[i] != null)
                {
                    MinerMossIndicator[i].SetState(Indicator.State.Green);
                    MinerMossIndicator[i].SetPerc(MinerMoss[i].GroundVolume / MinerMoss[i].MaxGroundVolume);
                }
                else if (MinerMossIndicator[i] != null)
                {
                    MinerMossIndicator[i].SetState(Indicator.State.Gray);
                }
            }
            // Hidden only while MudBox, not MudBox2, holds a box whose water consumer has water.
            if (MudBox.ObjectInHolder && DirtBox && DirtBox.MyWaterConsumer && DirtBox.MyWaterConsumer.HaveWater)
            {
                DirtIndicator.gameObject.SetActive(false);
            }
            else
            {
                DirtIndicator.gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// Each active moss that is not yet full gets a quarter of the chunk. For example, Gold 8
        /// and DirtVolume 2 give each moss 2 gold and 0.5 dirt. Fullness is checked before adding,
        /// so a moss at 9.8 of 10 still ends at 10.3. The chunk is destroyed either way.
        /// </summary>
        public virtual void ProcessVolumeDirt(VirtualVolumeDirt vol)
        {
            if (vol)
            {
                for (int i = 0; i < MinerMoss.Count; i++)
                {
                    var gold = vol.Gold / 4f;
                    var dirt = vol.DirtVolume / 4f;
                    if (MinerMoss[i].gameObject.activeSelf && MinerMoss[i].GroundVolume < MinerMoss[i].MaxGroundVolume)
                    {
                        MinerMoss[i].GoldVolume += gold;
                        MinerMoss[i].GroundVolume += dirt;
                    }

                }
                Destroy(vol.gameObject);
            }
        }
    }
}
