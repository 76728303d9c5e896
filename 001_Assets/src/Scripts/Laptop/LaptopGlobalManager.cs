/*
 * Singleton that holds the laptop's catalogs, lots and depots, and builds the transport claims
 * used to move big machines. On Start it first makes one TransportClaim per streamed area that
 * contains a Depot. It then files each big machine in an area under that area's claim, so
 * FindDepots must run before AssingItemsToClaims. AllTransportClaim keeps every claim, while
 * TransportClaim keeps only the store claim and claims whose terrain is owned. It also counts
 * owned and rented lots and saves the lot flags through the save system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoldDigger {
    public class LaptopGlobalManager : Singleton<LaptopGlobalManager>, SaveSystem.ISerializableComponent
    {
        public List<NotificationItemPattern> NotificationPatterns;

        public List<LaptopTransactionHistory> LaptopTransactionsHistory;

        public List<LotDescriptor> LotList;

        public List<BuyablePart> RepairableParts;

        public List<BuyablePart> Machines;

        public List<BuyablePart> Tools;

        public List<BuyablePart> Blueprints;

        public List<PartDepot> Depots;
        public List<TransportClaim> TransportClaim;
        public List<TransportClaim> AllTransportClaim;

        public void Start() {
            FindDepots();
            AssingItemsToClaims();
        }

        public void FindDepots() {
            TransportClaim.Clear();
            AllTransportClaim.Clear();
            foreach(AreaStreamer area in AreaStreamer.Instances)
            {
                // Areas without gameplay objects are skipped.
                if(area.GameplayObjects == null) {
                    continue;
                }
                // Only the first Depot found under the area, inactive ones included, becomes a
                // claim.
                Depot depot = area.GameplayObjects.GetComponentInChildren<Depot>(true);
                if((bool)depot) {
                    TransportClaim tc = new TransportClaim();
                    tc.ClaimDepot = depot;
                    tc.Name = depot.DepotName;
                    tc._areaSteamer = area;
                    depot.SetArea(area);
                    GoldTerrainDigger gtd = tc._areaSteamer.GameplayObjects.GetComponentInChildren<GoldTerrainDigger>(true);
                    tc.Terrain = gtd;
                    // The machine store claim, matched by its name key, is always usable. Other
                    // claims need their area's terrain to be owned. Every claim still goes into
                    // AllTransportClaim.
                    if(tc.Name == "TRANSPORT_GUI_MACHINE_STORE_NAME" || (gtd && gtd.IsOwner)) {
                        TransportClaim.Add(tc);
                    }
                    AllTransportClaim.Add(tc);
                }
            }
        }

        public void AssingItemsToClaims() {
            //Clear Prev items
            foreach(TransportClaim c in TransportClaim) {
                // Only claims in TransportClaim are cleared and refilled, so claims on unowned
                // terrain hold no objects.
                c.ObjectsInClaim.Clear();
            }

            foreach(AreaStreamer area in AreaStreamer.Instances) {
                if(area.GameplayObjects == null) {
                    continue;
                }
                SellableObject[] sellableObjects = area.GameplayObjects.GetComponentsInChildren<SellableObject>(true);
                foreach (SellableObject obj in sellableObjects) {
                    // Big machines that carry a BuyableObject are left out.
                    if(obj.IsBigMachine() && obj.GetComponent<BuyableObject>() == null) {
                        // This overload matches by area, not by distance. Machines in an area
                        // without a usable claim are skipped.
                        TransportClaim c = FindClosestClaim(area);
                        if(c != null)
                            c.ObjectsInClaim.Add(obj);
                    }
                }
            }
        }

        public bool TeleportToClosestClaim(SellableObject so) {
            TransportClaim closest = null;
            MachineController currMachine = Player.Instance.GetControlledMachine();
            closest = FindClosestClaimFromAll(so, so.transform.position);
            if(closest != null) {
                // When the player is driving this very object and the target area is not loaded,
                // the area is loaded first in a coroutine. True is returned before the teleport
                // actually happens.
                if(currMachine && !closest._areaSteamer.loaded && currMachine.gameObject == so.gameObject) {
                    StartCoroutine(ForceLoad(closest, so));
                    return true;
                } else {
                    // Otherwise the depot's Teleport result is returned directly.
                    return closest.ClaimDepot.Teleport(so, true);
                }
            }
            return false;
        }


        private IEnumerator ForceLoad(TransportClaim closest, SellableObject so) {
            // Pauses the game for the scene while its area loads, then teleports once Load
            // completes.
            PauseManager.Instance.SetGamePaused(true, closest._areaSteamer.sceneName, -1f);
            yield return StartCoroutine(closest._areaSteamer.Load());
            closest.ClaimDepot.Teleport(so, true);
        }

        public LotDescriptor FindClosestLot(Vector3 pos) {
            LotDescriptor retVal = null;

            float closestDistance = Mathf.Infinity;
            Vector3 currentPosition = pos;
            foreach (LotDescriptor desc in LotList) {
                // Distance is measured from the lot's first terrain and is a plain distance, not a
                // squared one. Ties keep the earlier lot, and an empty list returns null.
                float distanceSqr = Vector3.Distance(desc.Terrains[0].transform.position, currentPosition);
                if (distanceSqr < closestDistance) {
                    retVal = desc;
                    closestDistance = distanceSqr;
                }
            }
            return retVal;
        }

        public PartDepot FindClosestDepot(Vector3 pos) {
            PartDepot retVal = null;
            float closestDistance = Mathf.Infinity;
            Vector3 currentPosition = pos;
            foreach (PartDepot desc in Depots) {
                // Runs the same nearest search over Depots, using each depot's transform position.
                float distanceSqr = Vector3.Distance(desc.PartDepots.transform.position, currentPosition);
                if (distanceSqr < closestDistance) {
                    retVal = desc;
                    closestDistance = distanceSqr;
                }
            }
            return retVal;
        }

        public TransportClaim FindClosestClaim(Vector3 pos) {
            TransportClaim retVal = null;
            float closestDistance = float.MaxValue;
            Vector3 currentPosition = pos;
            // Searches only usable claims and returns null when there are none.
            foreach (TransportClaim desc in TransportClaim) {
                float distanceSqr = Vector3.Distance(desc.ClaimDepot.transform.position, currentPosition);
                if (distanceSqr < closestDistance) {
                    retVal = desc;
                    closestDistance = distanceSqr;
                }
            }
            return retVal;
        }

        public TransportClaim FindClosestClaimFromAll(SellableObject so, Vector3 pos) {
            SaveSystem.SaveMe sm = so.GetComponent<SaveSystem.SaveMe>();
            // A claim in the object's saved scene wins outright, whatever the distance.
            if(sm) {
                foreach (TransportClaim desc in AllTransportClaim) {
                    if(desc._areaSteamer.sceneName == sm.MySceneName) {
                        return desc;
                    }
                }
            }

            // A non-finite height falls back to the first usable claim. First() needs
            // TransportClaim to hold at least one entry.
            if (float.IsNaN(pos.y) || float.IsInfinity(pos.y))
                return TransportClaim.First();

            TransportClaim retVal = null;
            float closestDistance = float.MaxValue;
            Vector3 currentPosition = pos;
            foreach (TransportClaim desc in AllTransportClaim) {
                // Claims on unowned terrain are skipped. Claims with no terrain stay eligible.
                if(desc.Terrain && !desc.Terrain.IsOwner) {
                    continue;
                }
                float distanceSqr = Vector3.Distance(desc.ClaimDepot.transform.position, currentPosition);

                // A non-finite distance takes the same fallback as a non-finite height.
                if (float.IsNaN(distanceSqr) || float.IsInfinity(distanceSqr))
                    return TransportClaim.First();

                if (distanceSqr < closestDistance) {
                    retVal = desc;
                    closestDistance = distanceSqr;
                }
            }
            return retVal;
        }

        public TransportClaim FindClosestClaim(AreaStreamer area) {
            foreach (TransportClaim desc in TransportClaim) {
                if(desc._areaSteamer == area) {
                    return desc;
                }
            }
            return null;
        }
        //used by mission to calculate progress
        public int GetOwned() {
            // Owned means owned and not rented. For example, lots (owned), (owned, rented) and
            // (not owned) give 1 owned and 1 rented.
            return LotList.Count(d => !d.IsRented && d.IsOwner);
        }
        //used by mission to calculate progress
        public int GetRented() {
            return LotList.Count(d => d.IsRented);
        }

        public List<SaveSystem.XmlKey> Serialize() {
            List<SaveSystem.XmlKey> retVal = new List<SaveSystem.XmlKey>();
            for(int i = 0; i < LotList.Count; i ++) {
                // Writes three keys per lot with the index appended, such as LotListOwner0,
                // LotListRented0 and LotListTransportPlace0. Lot order therefore ties each saved
                // value to its lot.
                retVal.Add(new SaveSystem.XmlKey("LotListOwner" + (i).ToString(), LotList[i].IsOwner));
                retVal.Add(new SaveSystem.XmlKey("LotListRented" + (i).ToString(), LotList[i].IsRented));
                retVal.Add(new SaveSystem.XmlKey("LotListTransportPlace" + (i).ToString(), LotList[i].TransportPlace));
            }
            return retVal;
        }

        public void AfterDeserialize() {
            
        }
    }


    [System.Serializable]
    public class TransportClaim {
        public string Name;
        public Depot ClaimDepot;
        public AreaStreamer _areaSteamer;
        public GoldTerrainDigger Terrain;
        /// <summary>
        /// Starts as an empty list, so AssingItemsToClaims can clear and add to it directly.
        /// </summary>
        public List<SellableObject> ObjectsInClaim = new List<SellableObject>();
    }
}
