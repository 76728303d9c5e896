/*
 * Highlights the places where the object the player is holding can be used. When the GravityGun
 * holds a Holdable, empty holders of the same type within 300 units are outlined and get their
 * triggers enabled. When the ToolGun holds a PlayerTool, matching ToolUseComponents are outlined.
 * Once nothing is held, every outline is cleared a single time. Other code can subscribe to
 * OnPickedNewHolder to react each time a new holdable is picked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger {

    public class HolderObjectsManager : Singleton<HolderObjectsManager>
    {
        /// <summary>
        /// Maximum distance between the player and a holder or tool target for it to be outlined.
        /// </summary>
        const float HighLightDistance = 300f;
        int _frameCounter = 0;
        /// <summary>
        /// Tells Update whether highlights are active, so clearing runs once after a drop rather
        /// than every frame.
        /// </summary>
        bool IsPicked = false;
        Holdable currentholdable = null;
        public List<Holder> HolderObjects = new List<Holder>();
        public List<ToolUseComponent> ToolUse = new List<ToolUseComponent>();
        int _frameRefreshCount = 10;
        public event System.Action<Holder.HolderType> OnPickedNewHolder;

        void Start()
        {
            DisableAllHighLight();
        }

        void Update()
        {
            if (Singleton<GravityGun>.Instance.PickedObject != null && Singleton<GravityGun>.Instance.PickedObject.GetComponent<Holdable>() != null)
            {
                Holdable gHold = Singleton<GravityGun>.Instance.PickedObject.GetComponent<Holdable>();
                // Holder highlighting is recomputed only when the held object changes, so the
                // distance check reflects the player's position at pick-up time.
                if (gHold != currentholdable)
                {
                    currentholdable = gHold;
                    RefreshShapeshiftingHolders();
                    CheckHighLightObjects(currentholdable);
                    IsPicked = true;
                }
            }
            else if (Singleton<ToolGun>.Instance.PickedObject != null)
            {
                // Unlike the gravity-gun branch, tool highlighting is recomputed on every frame
                // while the tool is held.
                currentholdable = null;
                IsPicked = true;
                CheckHighLightObjects(Singleton<ToolGun>.Instance.PickedObject.GetComponent<PlayerTool>());
            }
            else if (IsPicked == true)
            {
                currentholdable = null;
                DisableAllHighLight();
                IsPicked = false;
            }
        }

        void RefreshShapeshiftingHolders()
        {
            if(OnPickedNewHolder != null)
            {
                OnPickedNewHolder(currentholdable.Type);
            }
        }

        /// <summary>
        /// Outlines each enabled ToolUseComponent whose ToolTypeToUnscrew matches the tool and that
        /// lies within range. Every other target that has an outline mesh is cleared.
        /// </summary>
        void CheckHighLightObjects(PlayerTool tool)
        {
            foreach(ToolUseComponent tb in ToolUse)
            {
                if (tb.enabled && tb.ToolTypeToUnscrew == tool.ToolType
                    && (Vector3.Distance(Singleton<Player>.Instance.transform.position, tb.transform.position) <= HighLightDistance)
                    && tb.GetComponent<OutlineData>() != null && tb.GetComponent<OutlineData>().OutlinedMesh != null)
                {
                    tb.GetComponent<OutlineData>().OutlineHolder();
                }
                else if (tb.GetComponent<OutlineData>() != null && tb.GetComponent<OutlineData>().OutlinedMesh != null)
                {
                    tb.GetComponent<OutlineData>().ClearOutlineHolder();
                }
            }
        }

        /// <summary>
        /// Outlines the empty, enabled holders whose type matches the holdable and which lie within
        /// range, and enables their triggers. When the held object is a RepairHoldable of a type
        /// other than the two miner types, or carries a CarJack, the holder's outline also takes on
        /// the held object's mesh and material.
        /// </summary>
        void CheckHighLightObjects(Holdable holdable)
        {
            bool ShouldReplaceMesh = false;
            OutlineData hOut = holdable.GetComponent<OutlineData>();

            RepairHoldable repa = holdable as RepairHoldable;
            // ShouldReplaceMesh stays false when the held object has no OutlineData, so
            // ReplaceMeshAndMaterial is never given a null source.
            if (hOut)
            {
                if ((repa != null && repa.Type != Holder.HolderType.MinerMossHogPan && repa.Type != Holder.HolderType.MinerMoss) || holdable.GetComponent<CarJack>())
                {
                    ShouldReplaceMesh = true;
                }
            }

            foreach (Holder item in HolderObjects) {
                if (item != null)
                {
                    if (item.enabled && holdable != null && holdable.Type == item.Type && item.IsEmpty()
                        && ExclusiveConnect(holdable, item)
                        && (Vector3.Distance(Singleton<Player>.Instance.transform.position, item.transform.position) <= HighLightDistance)
                        && item.GetComponent<OutlineData>() != null && item.GetComponent<OutlineData>().OutlinedMesh != null)
                    {
                        var r = item.GetComponent<OutlineData>();
                        r.OutlineHolder();
                        if (ShouldReplaceMesh)
                        {
                            r.ReplaceMeshAndMaterial(hOut);
                        }

                        if (item.MyTrigger != null)
                        {
                            item.MyTrigger.enabled = true;
                        }
                    }
                    else if (item.GetComponent<OutlineData>() != null && item.GetComponent<OutlineData>().OutlinedMesh != null)
                    {
                        item.GetComponent<OutlineData>().ClearOutlineHolder();
                        item.GetComponent<OutlineData>().ClearOutline();

                        if (item.MyTrigger)
                        {
                            item.MyTrigger.enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An ExclusiveConnection holdable fits only the holder whose PutOnlyThere is that exact
        /// object. Every other holdable passes this check.
        /// </summary>
        bool ExclusiveConnect(Holdable holdable, Holder holder)
        {
            if(holdable.Type == Holder.HolderType.ExclusiveConnection)
            {
                return holder.PutOnlyThere == holdable;
            }
            return true;
        }

        /// <summary>
        /// Clears holder and tool outlines and turns off holder triggers. Start calls it so that no
        /// holder begins highlighted.
        /// </summary>
        public void DisableAllHighLight()
        {
            foreach (Holder item in HolderObjects) {
                if (item != null)
                {
                    if (item.GetComponent<OutlineData>() != null && item.GetComponent<OutlineData>().OutlinedMesh != null)
                    {
                        item.GetComponent<OutlineData>().ClearOutlineHolder();

                        if (item.MyTrigger)
                        {
                            item.MyTrigger.enabled = false;
                        }
                    }
                }
            }
            foreach (ToolUseComponent item in ToolUse)
            {
                if(item != null)
                {
                    if(item.GetComponent<OutlineData>() != null && item.GetComponent<OutlineData>().OutlinedMesh != null)
                    {
                        item.GetComponent<OutlineData>().ClearOutlineHolder();
                    }
                }
            }
        }
    }
}
