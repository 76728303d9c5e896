/*
 * Builds the two plug ends of a rope in Awake and wires them to the rope, its spawner and its
 * drum. Both plugs are instantiated from StartPlug, parented under the rope, given the rope type
 * and kept inactive until the drum deploys them, and they are excluded from saving when a SaveMe
 * exists. Awake also sets the rope width, flags particles and shares any child filter holder with
 * both ends. OnPicked raises a mission event only for fat power ropes.
 */
using UnityEngine;

namespace GoldDigger
{
    public class RopeType2 : Rope
    {
        /// <summary>
        /// Both plugs share this flag; it turns true once one plug is attached and is cleared by
        /// each plug's BaseDetach.
        /// </summary>
        public bool OneSideConnected;
        public PlayerRopeSpawner PlayerRopeSpawner;
        public RopeTrommel RopeTrommel;
        public GameObject StartPlug;
        public GameObject EndPlug;
        public Material RopeMaterial;
        public float RopeSize = 0.01f;

        #region Methods

        public override void Awake()
        {
            SaveSystem.SaveMe saveMe = GetComponent<SaveSystem.SaveMe>();
            GameObject startItem = Instantiate<GameObject>(StartPlug);
            startItem.name = "StartPlug";
            startItem.GetComponent<RopeConnectableType2>().RopeParentType2 = this;
            PlayerRopeSpawner.StartRope = startItem;
            startItem.transform.SetParent(transform);
            startRope = startItem.GetComponent<RopeConnectable>();
            startItem.GetComponent<RopeConnectableType2>().Type = ropeType;
            startItem.SetActive(false);

            GameObject endItem = Instantiate<GameObject>(StartPlug);
            endItem.name = "EndPlug";
            endItem.GetComponent<RopeConnectableType2>().RopeParentType2 = this;
            PlayerRopeSpawner.EndRope = endItem;
            endItem.transform.SetParent(transform);
            endItem.GetComponent<RopeConnectableType2>().Type = ropeType;
            endRope = endItem.GetComponent<RopeConnectable>();
            endItem.SetActive(false);
            if (saveMe)
            {
                saveMe.GameObjectsToExclude.Add(startItem);
                saveMe.GameObjectsToExclude.Add(endItem);
            }
            RopeTrommel.Type = ropeType;
            ultimateRope = GetComponentInChildren<UltimateRope>(true);

            // A dynamic spawner also makes both plug colliders solid instead of triggers, while
            // otherwise only the rope width is set.
            if (PlayerRopeSpawner.IsDynamic)
            {
                (PlayerRopeSpawner as PlayerRopeSpawnerDynamic).RopeDynamic.ropeWidth = RopeSize;
                startItem.GetComponent<Collider>().isTrigger = false;
                endItem.GetComponent<Collider>().isTrigger = false;
            }
            else
            {
                PlayerRopeSpawner.Rope.ropeWidth = RopeSize;
            }

            if (startRope != null)
            {
                startRope.RopeParent = this;
            }

            if (endRope != null)
            {
                endRope.RopeParent = this;
            }

            // Particles are flagged only when both plugs have a WaterOut.
            if (PlayerRopeSpawner.StartRope.GetComponent<RopeConnectableType2>().WaterOut != null && PlayerRopeSpawner.EndRope.GetComponent<RopeConnectableType2>().WaterOut != null)
            {
                _HaveParticle = true;
            }

            // The first RepairHolder found among the children, if any, becomes the filter holder
            // of both ends.
            var iter = GetComponentInChildren<RepairHolder>();
            if (iter)
            {
                endRope.FilterHolder = iter;
                startRope.FilterHolder = iter;
            }
        }

        public void OnPicked()
        {
            if (ropeType == Holder.HolderType.RopePowerFat)
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.PowerRopePicked, null, null);
        }
        #endregion
    }
}
