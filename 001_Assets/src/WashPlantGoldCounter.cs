/*
 * Routes dirt entering a trigger into the wash plant's outputs. OnTriggerEnter turns each
 * VirtualVolumeDirt's gold, dirt and magnetite into gold and mud on miner's moss slots, the duplex
 * jig's buckets and the nearest hog pan, then clears its gold and magnetite. UpdateHolders
 * rebuilds component references and gold ratios from whatever is mounted in the holders. The
 * UpdateMe coroutine runs it about once a second while enabled and also wears down moss that sits
 * without a grille.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace GoldDigger
{
    public class WashPlantGoldCounter : MonoBehaviour
    {
        public ShovelObjectsHolder WashplantDirtBoxHolder;
        public ShovelObjectsHolder WashplantMinerMossHolder;

        public List<ShovelObjectsHolder> WashplantShakerHolders;
        public List<ShovelObjectsHolder> WashplantDuplexHolders;
        public List<ShovelObjectsHolder> TrommelHolders;

        public ShovelObjectsHolder SluiceBox1, SluiceBox2, SluiceBox3, SluiceBox4, SluiceBox4_1;

        public WashplantDuplexJigBase WashPlantDuplex;
        public WashplantShakerBase WashPlantShaker;
        public WashplantTrommelBase Trommel;

        public HogPan MyHogPan;

        public float PctToDirtBox;
        /// <summary>
        /// Share of a dirt volume counted towards moss mud; OnTriggerEnter multiplies it with
        /// DirtToMossRatio.
        /// </summary>
        public float PctToMosss = 0.72f;

        public float DirtToBucketRatio = 0.02f;
        public float MagnetiteToBucketRatio = 1f;


        public float DirtToMossRatio = 0.0140625f;
        public float DirtToHogPanRatio = 0.0012f;

        /// <summary>
        /// Rebuilt by UpdateHolders as the sum of the mounted shaker's and trommel's
        /// MyGoldMultiply, so this initial value is replaced on the first refresh.
        /// </summary>
        public float GlobalWashplantGoldRatio = 0.6f;
        public float HogPanGoldRatio = 0.05f;

        public List<RepairHolder> MinerMoss;
        public List<RepairHolder> MinerGrille;
        public WashPlantSluiceBoxDirt DirtBox;

        public float DuplexJigGoldRatio;

        public void OnEnable()
        {
            StartCoroutine(UpdateMe());
        }

        public void OnDisable()
        {
            StopAllCoroutines();
        }

        public void UpdateHolders()
        {
            // Both ratios are reset and summed afresh on each call, so repeated refreshes do not
            // accumulate.
            GlobalWashplantGoldRatio = 0;
            DuplexJigGoldRatio = 0;

            // Only the first occupied shaker holder counts, both for the component reference and
            // for its gold share; the duplex holders follow the same rule.
            if (WashplantShakerHolders.Exists(p => p.ObjectInHolder != null))
            {
                this.WashPlantShaker = WashplantShakerHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponentInChildren<WashplantShakerBase>();
                GlobalWashplantGoldRatio += WashplantShakerHolders.Find(p => p.ObjectInHolder != null).MyGoldMultiply;
            }
            else
            {
                this.WashPlantShaker = null;
            }

            if (WashplantDuplexHolders.Exists(p => p.ObjectInHolder != null))
            {
                this.WashPlantDuplex = WashplantDuplexHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponentInChildren<WashplantDuplexJigBase>();
                DuplexJigGoldRatio += WashplantDuplexHolders.Find(p => p.ObjectInHolder != null).MyDuplexJigGoldMultiply;
            }
            else
            {
                this.WashPlantDuplex = null;
            }

            if (WashplantDirtBoxHolder && WashplantDirtBoxHolder.ObjectInHolder)
            {
                this.DirtBox = WashplantDirtBoxHolder.ObjectInHolder.GetComponentInChildren<WashPlantSluiceBoxDirt>();
            }
            else
            {
                this.DirtBox = null;
            }

            if (WashplantMinerMossHolder && WashplantMinerMossHolder.ObjectInHolder)
            {
                this.MinerMoss = WashplantMinerMossHolder.ObjectInHolder.GetComponent<MinersMossInfoSluice>().MinersMoss;
                this.MinerGrille = WashplantMinerMossHolder.ObjectInHolder.GetComponent<MinersMossInfoSluice>().MinersGrille;
            }
            else
            {
                // Empty lists make the moss loops in UpdateMe and OnTriggerEnter run zero times
                // when no moss frame is mounted.
                this.MinerMoss = new List<RepairHolder>();
                this.MinerGrille = new List<RepairHolder>();
            }

            // Water and trommel wiring runs only with a shaker mounted: each occupied sluice box,
            // the trommel and the duplex are pointed at that shaker's WaterConsumer. Without a
            // shaker, Trommel and its gold share are not touched, so Trommel keeps its value from
            // the previous refresh.
            if (WashplantShakerHolders.Exists(p => p.ObjectInHolder != null))
            {
                if (SluiceBox1.ObjectInHolder)
                {
                    SluiceBox1.ObjectInHolder.GetComponent<WaterChangePhysicsMaterial>().MyWaterConsumer = WashplantShakerHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterConsumer>();
                }
                if (SluiceBox2.ObjectInHolder)
                {
                    SluiceBox2.ObjectInHolder.GetComponent<WaterChangePhysicsMaterial>().MyWaterConsumer = WashplantShakerHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterConsumer>();
                }
                if (SluiceBox3.ObjectInHolder)
                {
                    SluiceBox3.ObjectInHolder.GetComponent<WaterChangePhysicsMaterial>().MyWaterConsumer = WashplantShakerHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterConsumer>();
                }
                if (SluiceBox4.ObjectInHolder)
                {
                    SluiceBox4.ObjectInHolder.GetComponent<WaterChangePhysicsMaterial>().MyWaterConsumer = WashplantShakerHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterConsumer>();
                }
                if (SluiceBox4_1.ObjectInHolder)
                {
                    SluiceBox4_1.ObjectInHolder.GetComponent<WaterChangePhysicsMaterial>().MyWaterConsumer = WashplantShakerHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterConsumer>();
                }

                if (TrommelHolders.Exists(p => p.ObjectInHolder != null))
                {
                    TrommelHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterChangePhysicsMaterial>().MyWaterConsumer = WashplantShakerHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterConsumer>();
                    Trommel = TrommelHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WashplantTrommelBase>();
                    // For example, a shaker multiply of 0.3 plus a trommel multiply of 0.3 gives a
                    // GlobalWashplantGoldRatio of 0.6.
                    GlobalWashplantGoldRatio += TrommelHolders.Find(p => p.ObjectInHolder != null).MyGoldMultiply;
                }
                else 
                {
                    Trommel = null;
                }

                if (WashplantDuplexHolders.Exists(p => p.ObjectInHolder != null))
                {
                    WashplantDuplexHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterChangePhysicsMaterial>().MyWaterConsumer = WashplantShakerHolders.Find(p => p.ObjectInHolder != null).ObjectInHolder.GetComponent<WaterConsumer>();
                }
            }
            // The nearest HogPan in the scene is found by straight-line distance and kept; while
            // none exists the search repeats on every refresh.
            if (MyHogPan == null)
            {
                var hogPans = UnityEngine.Object.FindObjectsOfType<HogPan>();

                HogPan closest = null;
                float closestDistance = float.PositiveInfinity;
                foreach (var hogPan in hogPans)
                {
                    if (Vector3.Distance(hogPan.transform.position, transform.position) < closestDistance)
                    {
                        closestDistance = Vector3.Distance(hogPan.transform.position, transform.position);
                        closest = hogPan;
                    }
                }
                this.MyHogPan = closest;
            }
        }


        public IEnumerator UpdateMe()
        {
            while (true)
            {
                // The refresh comes before the wait, so the moss check below sees references up to
                // one second old.
                UpdateHolders();
                yield return new WaitForSeconds(1);

                // Moss wears only while the plant is watered and assembled; power is not part of
                // this check.
                if (
                    WashPlantShaker != null && WashPlantShaker.Water.HaveWater &&
                    SluiceBox3.ObjectInHolder != null && Trommel != null
                    )
                {
                    for (int i = 0; i < MinerMoss.Count; i++)
                    {
                        // MinerGrille is indexed in step with MinerMoss, so both lists need
                        // matching slots. A present, active moss with no active grille loses 0.1
                        // gold and 0.001 ground per pass, clamped at zero, and the hint is shown
                        // again each second.
                        if (MinerMoss[i].ObjectInHolder != null && MinerMoss[i].ObjectInHolder.gameObject.activeSelf && (MinerGrille[i].ObjectInHolder == null || !MinerGrille[i].ObjectInHolder.gameObject.activeSelf))
                        {
                            MinersMoss minerMoss = MinerMoss[i].ObjectInHolder.GetComponent<MinersMoss>();
                            Singleton<HUD>.Instance.ShowHint("HINT_NO_MINERS_GRILLE_ON_MINERS_MOSS", string.Empty);
                            minerMoss.GoldVolume -= 0.1f;
                            minerMoss.GroundVolume -= 0.001f;
                            if (minerMoss.GoldVolume < 0)
                            {
                                minerMoss.GoldVolume = 0;
                            }
                            if (minerMoss.GroundVolume < 0)
                            {
                                minerMoss.GroundVolume = 0;
                            }
                        }
                    }
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            VirtualVolumeDirt virtualDirt = other.gameObject.GetComponent<VirtualVolumeDirt>();
            // Dirt is processed only with a powered, watered shaker, sluice box 3 occupied and a
            // powered trommel; otherwise nothing is taken from it.
            if (virtualDirt != null && this.WashPlantShaker != null &&
                this.WashPlantShaker.Power.HavePower && this.WashPlantShaker.Water.HaveWater &&
                SluiceBox3.ObjectInHolder != null && Trommel != null && Trommel.Power.HavePower)
            {
                // For example, Gold 10 with a global ratio of 0.6 gives 6 for the moss, and with a
                // jig ratio of 0.2 gives 2 for the jig.
                var goldCountShaker = this.GlobalWashplantGoldRatio * virtualDirt.Gold;
                var goldCountJig = this.DuplexJigGoldRatio * virtualDirt.Gold;

                if (this.WashPlantDuplex != null && WashPlantDuplex.Power.HavePower)
                {
                    // The volume is doubled because the jig halves it per bucket: with the default
                    // ratio, DirtVolume 100 hands over 4, so each bucket receives 2.
                    this.WashPlantDuplex.FillBucket(virtualDirt.DirtVolume * DirtToBucketRatio * 2, goldCountJig, virtualDirt.Magnetite * MagnetiteToBucketRatio);
                    if (MyHogPan != null && MyHogPan.DirtBox != null)
                    {
                        // With the defaults, the hog pan gets DirtVolume * 0.0012 mud and 5
                        // percent of the jig gold, added on top of what the buckets received.
                        MyHogPan.DirtBox.AddToPlane(virtualDirt.DirtVolume * DirtToHogPanRatio, goldCountJig * HogPanGoldRatio);
                    }
                }

                // Six portions are made for gold and for moss mud and indexed by moss slot, so
                // every MinerMoss slot needs a matching entry. With defaults, moss mud is
                // DirtVolume * 0.72 * 0.0140625, so DirtVolume 100 yields 1.0125 to split.
                List<float> splitList = Utils.GiveMeNRandomNumbersWithSum(6, goldCountShaker);
                List<float> mossList = Utils.GiveMeNRandomNumbersWithSum(6, virtualDirt.DirtVolume * this.PctToMosss * DirtToMossRatio);
                for (int i = 0; i < MinerMoss.Count; i++)
                {
                    // A slot fills only while its moss is active, the grille holder itself is
                    // active and ground is below MaxGroundVolume. The check comes before the add,
                    // so ground can exceed the maximum by one portion. Portions for skipped slots
                    // are dropped.
                    if (MinerMoss[i].ObjectInHolder != null && MinerMoss[i].ObjectInHolder.gameObject.activeSelf &&
                        MinerGrille[i].gameObject.activeSelf &&
                        MinerMoss[i].ObjectInHolder.GetComponent<MinersMoss>().GroundVolume <
                        MinerMoss[i].ObjectInHolder.GetComponent<MinersMoss>().MaxGroundVolume)
                    {
                        MinersMoss minerMoss = MinerMoss[i].ObjectInHolder.GetComponent<MinersMoss>();
                        minerMoss.GoldVolume += splitList[i];
                        minerMoss.GroundVolume += mossList[i];
                    }
                }

                // Mud is recorded against the lot closest to this counter.
                var lot = Singleton<LaptopGlobalManager>.Instance.FindClosestLot(base.transform.position);

                if (lot != null && virtualDirt != null)
                {
                    Singleton<GameStatistics>.Instance.AddMud(lot, virtualDirt.DirtVolume);
                }

                // Clearing gold and magnetite means the same dirt object yields nothing more if it
                // enters again; its DirtVolume stays as it is.
                virtualDirt.Gold = 0;
                virtualDirt.Magnetite = 0;
            }
        }
    }
}
