/*
 * Drives a two-pane transport screen that moves sellable objects between claims. Show recomputes
 * depots and claim contents on the shared LaptopGlobalManager, links the two panes to each other
 * through SecondList and opens claims 0 and 1. Each pane lists one claim's objects as buttons, and
 * a click stores the real object in CurrentSelected. Transport on a pane checks CanTransport
 * against the other pane's claim and teleports through that claim's depot. Only if the teleport
 * succeeds does it charge cash, move the object between the two ObjectsInClaim lists and rebuild
 * both panes. Update rewrites both cost labels every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class LaptopTransport : LaptopWindow
    {
        /// <summary>
        /// One pane of the window; it holds one claim index in CurrentNum and reads the opposite
        /// pane through SecondList for navigation, pricing and transport.
        /// </summary>
        [System.Serializable]
        public class List
        {
            public Transform MyObjects;
            public Text MyName;
            public GameObject CurrentSelected;
            public GameObject ItemPrefab;
            public int CurrentNum;
            public List<GameObject> MyObjectsList;
            public Button Next;
            public Button Prev;
            /// <summary>
            /// Set by Show to the opposite pane; NextList, PrevList, CanTransport and Transport
            /// read its CurrentNum.
            /// </summary>
            public List SecondList;
            public Text TransportCost;
       

        public void SetupList(int whichNum)
        {
            Next.onClick.RemoveAllListeners();
            Next.onClick.AddListener(() => NextList());
            Prev.onClick.RemoveAllListeners();
            Prev.onClick.AddListener(() => PrevList());
            // i-- then i++ leaves i at 0, so each pass destroys and removes the first button until
            // the list is empty.
            for (int i = 0; i < MyObjectsList.Count; i--, i++)
            {
                Destroy(MyObjectsList[i]);
                MyObjectsList.RemoveAt(i);
            }
            int cnt = 0;
            CurrentNum = whichNum;
            // Builds one button per object in the chosen claim; the click handler stores the
            // object itself, not the button, as CurrentSelected.
            foreach (SellableObject o in Singleton<LaptopGlobalManager>.Instance.TransportClaim[whichNum].ObjectsInClaim)
            {
                GameObject go = Instantiate(ItemPrefab);
                go.transform.SetParent(MyObjects);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.transform.localRotation = Quaternion.identity;

                go.GetComponentInChildren<Text>(true).text = o.OrginalPrefabName;
                CurrentSelected = null;
                go.GetComponent<Button>().onClick.AddListener(() => CurrentSelected = o.gameObject);
                MyObjectsList.Add(go);
                    cnt++;
            }
            // Content height is 61 units per row, e.g. 4 objects give a height of 244.
            MyObjects.GetComponent<RectTransform>().sizeDelta = new Vector2(MyObjects.GetComponent<RectTransform>().sizeDelta.x, MyObjectsList.Count * 61f);
            MyName.text = Singleton<LaptopGlobalManager>.Instance.TransportClaim[whichNum].Name;
            }

            public GameObject GetSelectedObject()
        {
            return CurrentSelected;
        }

        public SellableObject GetSelectedObjectSellable()
        {
            // Unity's boolean conversion treats a destroyed or missing object as false, giving
            // null here.
            return CurrentSelected ? CurrentSelected.GetComponent<SellableObject>() : null;
        }

        public void Refresh()
        {
            SetupList(CurrentNum);
        }

        public void NextList()
        {
            // Advances with wraparound but skips the claim the other pane shows: with 3 claims,
            // this pane on 0 and the other on 1, it moves to 2. With 2 claims the skip lands back
            // on the same index, since (0 + 2) % 2 = 0.
            if (SecondList.CurrentNum != ((CurrentNum + 1) % Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count))
            {
                SetupList((CurrentNum + 1) % Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count);
            }
            else
            {
                SetupList((CurrentNum + 2) % Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count);
            }
        }

        public void PrevList()
        {
            // Steps back with wraparound from 0 to the last claim and, like NextList, skips the
            // other pane's claim: with 3 claims, this pane on 0 and the other on 2, it lands on 1.
            int prev = CurrentNum == 0 ? Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count - 1 : CurrentNum - 1;
            if (SecondList.CurrentNum != prev)
            {
                SetupList(prev);
            }
            else
            {
                int prevprev = prev == 0 ? Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count - 1 : prev - 1;
                SetupList(prevprev);
            }
        }

        public float GetTransportPrice(SellableObject obj)
        {
            // The surcharge depends on the currently selected object's ShovelHoldable, while the
            // base cost comes from obj; a held object costs 1.5 times as much, e.g. 10 becomes 15.
            ShovelHoldable holdable = GetObjectHoldable(GetSelectedObjectSellable());
            if (holdable != null && holdable.MyHolder != null)
            {
                return obj.TransportCost * 1.5f;
            }
            return obj.TransportCost;
        }

        public ShovelHoldable GetObjectHoldable(SellableObject obj)
        {
            ShovelHoldable h = obj.GetComponentInChildren<ShovelHoldable>();
            return h;
        }

        public void UpdateCostText()
        {
            
            // Three outcomes: a formatted price when transport is allowed and the selection is
            // sellable, the already-in-claim message whenever CanTransport is false, and an empty
            // label otherwise.
            if ((CanTransport()) && CurrentSelected && CurrentSelected.GetComponent<SellableObject>())
            {
                // {0:0.00} gives two decimals, e.g. a price of 15 shows as "Transport price:
                // 15.00$".
                TransportCost.text = "Transport price: " + string.Format("{0:0.00}", GetTransportPrice(CurrentSelected.GetComponent<SellableObject>())) + "$";
            }
            else
                if (!CanTransport())
            {
                TransportCost.text = "Object is alredy in claim!";
            }
                else
            {
                TransportCost.text =string.Empty;
            }
        
        }

        /// <summary>
        /// Checks the selection against the claim shown by the other pane, which is the
        /// destination. Transport is allowed when nothing is selected or when the destination is in
        /// the Town scene.
        /// </summary>
        public bool CanTransport()
        {
            if (CurrentSelected)
            {
                SellableObject so = CurrentSelected.GetComponent<SellableObject>();
                AreaStreamer curr_lot = Singleton<LaptopGlobalManager>.Instance.TransportClaim[SecondList.CurrentNum]._areaSteamer;
                if (curr_lot.sceneName != "Town")
                {
                    LotDescriptor dsc = Singleton<LaptopGlobalManager>.Instance.LotList
                                .Find(p => p.Terrains.Contains(Singleton<LaptopGlobalManager>.Instance.TransportClaim[SecondList.CurrentNum].Terrain.gameObject));
                    List<SellableObject> temp_list = new List<SellableObject>(curr_lot.GameplayObjects.GetComponentsInChildren<SellableObject>());
                    // Season 1 refuses a destination that already holds an object with the same
                    // OrginalPrefabName. Season 2 allows transport only while the destination's
                    // SellableObject count is below the lot's TransportPlace, e.g. 3 objects with
                    // TransportPlace 4 pass and 4 do not. Any other season, or no LotDescriptor
                    // owning the claim's terrain, refuses.
                    if (Singleton<GameStateManager>.Instance.Season == 1)
                    {
                    if (temp_list.Exists(p => p.OrginalPrefabName == so.OrginalPrefabName))
                    {
                        return false;
                    }
                    }
                    else
                    {
                        if ((Singleton<GameStateManager>.Instance.Season == 2) && (dsc!=null)&&(temp_list.Count < dsc.TransportPlace))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    }
                }
                return true;
        }


        public void Transport()
        {
            // Teleport is the last test in the condition, so it only runs after the other checks
            // pass, and cash and claim lists change only when it returns true.
            if (CurrentSelected && CanTransport() &&
                 Singleton<LaptopGlobalManager>.Instance.TransportClaim[SecondList.CurrentNum].ClaimDepot.Teleport(GetSelectedObjectSellable(), false))
            {
                // Every ShovelHoldable gets physics back. If it also has a holder, it is detached
                // together with whatever sits in its water and electric holders, and it costs an
                // extra half TransportCost, matching the 1.5 multiplier from GetTransportPrice.
                if (GetObjectHoldable(GetSelectedObjectSellable()))
                {
                    ShovelHoldable h = GetObjectHoldable(GetSelectedObjectSellable());
                    h.GetComponent<Rigidbody>().isKinematic = false;
                    if (h.MyHolder != null)
                    {
                        h.Detach();
                        foreach (Holder _h in h.MyWaterElectricHolders)
                        {
                            if (_h.ObjectInHolder)
                            {
                                _h.ObjectInHolder.Detach();
                            }
                        }
                        Singleton<GameStateManager>.Instance.Cash -= CurrentSelected.GetComponent<SellableObject>().TransportCost * 0.5f;
                    }
                }
                Singleton<GameStateManager>.Instance.Cash -= CurrentSelected.GetComponent<SellableObject>().TransportCost;
                // The object leaves this pane's claim and joins the other pane's claim, then both
                // panes rebuild from the updated lists.
                Singleton<LaptopGlobalManager>.Instance.TransportClaim[CurrentNum].ObjectsInClaim
                    .Remove(GetSelectedObject().GetComponent<SellableObject>());
                Singleton<LaptopGlobalManager>.Instance.TransportClaim[SecondList.CurrentNum].ObjectsInClaim
                    .Add(GetSelectedObject().GetComponent<SellableObject>());
                Refresh();
                SecondList.Refresh();
                // SetupList clears the selection only when it lists at least one object, so it is
                // cleared here as well.
                CurrentSelected = null;
            }
        }
    }
        public List Left;
        public List Right;

        public override void Show()
        {
            base.Show();
            // Depots and claim contents are recomputed before the panes read TransportClaim. Left
            // opens claim 0 and Right claim 1, so at least two claims must exist.
            Singleton<LaptopGlobalManager>.Instance.FindDepots();
            Singleton<LaptopGlobalManager>.Instance.AssingItemsToClaims();
            Left.SecondList = Right;
            Right.SecondList = Left;
            Left.SetupList(0);
            Right.SetupList(1);
        }
        public void Update()
        {
            // Both labels are rebuilt every frame, so they follow selection changes without any
            // other call.
            Right.UpdateCostText();
            Left.UpdateCostText();
        }
        public override void Hide()
        {
            base.Hide();
        }

        public void TransportToRight()
        {
            // Moves Left's selection into the claim Right shows, because Transport targets
            // SecondList.
            Left.Transport();
        }

        public void TransportToLeft()
        {
            Right.Transport();
        }
    }
}
