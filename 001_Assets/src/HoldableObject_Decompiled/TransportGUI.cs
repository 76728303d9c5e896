/*
 * Runs a transport screen that moves sellable objects between claims using two facing panels, Left
 * and Right, each showing one claim from LaptopGlobalManager.TransportClaim. Planned moves are not
 * applied right away. Each one is stored in TransportCandidates, a dictionary owned by the outer
 * GUI, which both panels reach through ITransportClass.GetDictionary. Each panel rebuilds its list
 * from the claim's own objects, adjusted by those pending moves. Selecting an item in one panel
 * clears the other panel's selection, and Transport records a move toward the other panel's claim.
 * Submit charges the summed price and teleports every moved object to its destination depot. Show
 * must run first, because it links the panels and clears the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaveSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GoldDigger;

public class TransportGUI : ShopGUI, ITransportClass
{
	/// <summary>
	/// One of the two panels. SecondList is the opposite panel and MyTransportClass is the owner
	/// that holds the shared candidate dictionary; Show assigns both before any SetupList call.
	/// </summary>
	[Serializable]
	public class TransportList
	{
		public ITransportClass MyTransportClass;

		public Transform MyObjects;

		public Text MyName;

		public GameObject CurrentSelected;

		public GameObject ItemPrefab;

		public int CurrentNum;

		public List<GameObject> MyObjectsList;

		public Button Next;

		public Button Prev;

		public TransportList SecondList;

		public GameObject UpgradePlus1;

		public Text SlotsText;

		/// <summary>
		/// Rebuilds this panel for claim whichNum. It starts from a copy of the claim's
		/// ObjectsInClaim, adds objects planned to arrive, removes objects planned to leave, and
		/// creates one button per remaining object. Example: claim 0 holds A and B, with planned
		/// moves A 0→1 and C 1→0; claim 0 then lists B and C.
		/// </summary>
		public void SetupList(int whichNum)
		{
			((UnityEvent)Next.onClick).RemoveAllListeners();
			((UnityEvent)Next.onClick).AddListener((UnityAction)delegate
			{
				NextList();
			});
			((UnityEvent)Prev.onClick).RemoveAllListeners();
			((UnityEvent)Prev.onClick).AddListener((UnityAction)delegate
			{
				PrevList();
			});
			// The i-- undoes the index shift caused by RemoveAt, so every old button is destroyed
			// and the list ends empty.
			for (int i = 0; i < MyObjectsList.Count; i++)
			{
				UnityEngine.Object.Destroy(MyObjectsList[i]);
				MyObjectsList.RemoveAt(i);
				i--;
			}
			CurrentNum = whichNum;
			// A copy is used so that adding and removing entries below leaves the claim's own list
			// untouched.
			List<SellableObject> list = new List<SellableObject>(GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[whichNum].ObjectsInClaim);
			foreach (KeyValuePair<SellableObject, TransportCandidate> incoming in MyTransportClass.GetDictionary().Where((KeyValuePair<SellableObject, TransportCandidate> p) => p.Value.DestinationTransportClaim == CurrentNum))
			{
				// Entries whose destination was set back to their origin are not listed as
				// incoming.
				if (incoming.Value.OrignalTransportClaim != incoming.Value.DestinationTransportClaim)
				{
					list.Add(incoming.Key);
				}
			}
			// Objects that originate here but are now headed elsewhere are hidden from this claim.
			foreach (KeyValuePair<SellableObject, TransportCandidate> outgoing in MyTransportClass.GetDictionary().Where((KeyValuePair<SellableObject, TransportCandidate> p) => p.Value.OrignalTransportClaim == CurrentNum && p.Value.DestinationTransportClaim != CurrentNum))
			{
				list.Remove(outgoing.Key);
			}
			foreach (SellableObject sellable in list)
			{
				// After SetParent, the local position, scale and rotation are reset so each button
				// sits at the layout origin at unit size.
				GameObject listItem = UnityEngine.Object.Instantiate(ItemPrefab);
				listItem.transform.SetParent(MyObjects);
				listItem.transform.localPosition = Vector3.zero;
				listItem.transform.localScale = Vector3.one;
				listItem.transform.localRotation = Quaternion.identity;
				listItem.GetComponentInChildren<Text>(true).text = new LocalizationKey(sellable.MyDescriptor.ItemName).GetLocalized();
				((Component)listItem.transform.Find("Image")).gameObject.SetActive(MyTransportClass.GetDictionary().ContainsKey(sellable) && MyTransportClass.GetDictionary()[sellable].DestinationTransportClaim != MyTransportClass.GetDictionary()[sellable].OrignalTransportClaim);
				// Any previous selection is dropped when the list is rebuilt with items; an empty
				// list leaves CurrentSelected as it was.
				CurrentSelected = null;
				((UnityEvent)listItem.GetComponent<Button>().onClick).AddListener((UnityAction)delegate
				{
					OnSelect(((Component)sellable).gameObject, listItem.GetComponent<Button>());
				});
				listItem.gameObject.SetActive(true);
				MyObjectsList.Add(listItem);
			}
			((Component)MyObjects).GetComponent<RectTransform>().sizeDelta = new Vector2(((Component)MyObjects).GetComponent<RectTransform>().sizeDelta.x, (float)MyObjectsList.Count * 112f);
			MyName.text = new LocalizationKey(GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[whichNum].Name).GetLocalized();
			AreaStreamer areaSteamer = GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[whichNum]._areaSteamer;
			// The capacity-upgrade widget is hidden for the Town scene and in season 1.
			if (areaSteamer.sceneName == "Town" || GoldDigger.Singleton<GameStateManager>.Instance.Season == 1)
			{
				UpgradePlus1.gameObject.SetActive(false);
			}
			else
			{
				UpgradePlus1.gameObject.SetActive(true);
			}
			UpdateSlotsText();
		}

		public GameObject GetSelectedObject()
		{
			return CurrentSelected;
		}

		public SellableObject GetSelectedObjectSellable()
		{
			// Returns null when nothing is selected.
			return (!((Object)(object)CurrentSelected != (Object)null)) ? null : CurrentSelected.GetComponent<SellableObject>();
		}

		/// <summary>
		/// Resets the button style in both panels, highlights the pressed button, and clears the
		/// other panel's selection. At most one side therefore holds a selection, which
		/// RefreshTransportButton relies on.
		/// </summary>
		public void OnSelect(GameObject sellected, Button btn)
		{
			foreach (GameObject listObject in MyObjectsList)
			{
				listObject.GetComponent<BoldTextButton>().SetNormal();
			}
			foreach (GameObject secondObject in SecondList.MyObjectsList)
			{
				secondObject.GetComponent<BoldTextButton>().SetNormal();
			}
			CurrentSelected = sellected;
			((Component)btn).GetComponent<BoldTextButton>().SetDisabled();
			SecondList.CurrentSelected = null;
			MyTransportClass.RefreshTransportButton();
		}

		public void Refresh()
		{
			SetupList(CurrentNum);
		}

		/// <summary>
		/// Moves forward with wrap-around and skips the claim the other panel shows. With 4 claims,
		/// current 1 and other 2, it goes to 3. With only 2 claims, (0+2)%2 returns to 0.
		/// </summary>
		public void NextList()
		{
			if (SecondList.CurrentNum != (CurrentNum + 1) % GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count)
			{
				SetupList((CurrentNum + 1) % GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count);
			}
			else
			{
				SetupList((CurrentNum + 2) % GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count);
			}
		}

		/// <summary>
		/// Moves backward with wrap-around, skipping the other panel's claim. With 4 claims,
		/// current 0 and the other panel on 3, the result is 2.
		/// </summary>
		public void PrevList()
		{
			int prevNum = ((CurrentNum != 0) ? (CurrentNum - 1) : (GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count - 1));
			if (SecondList.CurrentNum != prevNum)
			{
				SetupList(prevNum);
				return;
			}
			int whichNum = ((prevNum != 0) ? (prevNum - 1) : (GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count - 1));
			SetupList(whichNum);
		}

		/// <summary>
		/// If the OPTIONS_ONE_PROMO setting is 1, the result is 1. Otherwise obj's TransportCost is
		/// raised by half when the currently selected object's ShovelHoldable has a holder, so a
		/// cost of 100 becomes 150.
		/// </summary>
		public float GetTransportPrice(SellableObject obj)
		{
			ShovelHoldable shovelHoldable = GetObjectHoldable(GetSelectedObjectSellable());
			SaveData settingsData = SaveManager.GetSettingsData();
			if (settingsData.HasKey("OPTIONS_ONE_PROMO") && settingsData.GetInt("OPTIONS_ONE_PROMO") == 1)
			{
				return 1f;
			}
			if ((Object)shovelHoldable != (Object)null && (Object)shovelHoldable.MyHolder != (Object)null)
			{
				return obj.TransportCost * 1.5f;
			}
			return obj.TransportCost;
		}

		public ShovelHoldable GetObjectHoldable(SellableObject obj)
		{
			ShovelHoldable holdable = ((Component)obj).GetComponentInChildren<ShovelHoldable>();
			return holdable;
		}

		public void UpdateCostText()
		{
			MyTransportClass.RefreshPrices();
		}

		/// <summary>
		/// Checks whether this panel's selection may go to the claim shown by SecondList. The
		/// result is true when nothing is selected or the destination is Town. It is false when the
		/// destination area has no GameplayObjects, and false in any season other than 1 or 2.
		/// </summary>
		public bool CanTransport()
		{
			if ((Object)CurrentSelected != (Object)null)
			{
				AreaStreamer areaSteamer = GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[SecondList.CurrentNum]._areaSteamer;
				if (areaSteamer.sceneName != "Town")
				{
					if ((Object)areaSteamer.GameplayObjects == (Object)null)
					{
						return false;
					}
					SellableObject selected = CurrentSelected.GetComponent<SellableObject>();
					List<SellableObject> list = new List<SellableObject>(areaSteamer.GameplayObjects.GetComponentsInChildren<SellableObject>());
					Dictionary<SellableObject, TransportCandidate> dictionary = MyTransportClass.GetDictionary();
					LotDescriptor lotDescriptor = GoldDigger.Singleton<LaptopGlobalManager>.Instance.LotList.Find((LotDescriptor p) => p.Terrains.Contains(((Component)GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[SecondList.CurrentNum].Terrain).gameObject));
					// In season 1, a destination may hold only one object per item name. That
					// count includes objects already there that are not leaving and objects
					// already planned to arrive.
					if (GoldDigger.Singleton<GameStateManager>.Instance.Season == 1)
					{
						foreach (SellableObject existing in list)
						{
							// An object found at the destination that is planned to go elsewhere
							// does not block a duplicate.
							bool isLeaving = dictionary.ContainsKey(existing) && dictionary[existing].DestinationTransportClaim != SecondList.CurrentNum;
							if (!isLeaving && existing.MyDescriptor.ItemName == selected.MyDescriptor.ItemName)
							{
								return false;
							}
						}
						foreach (KeyValuePair<SellableObject, TransportCandidate> candidate in dictionary)
						{
							if (candidate.Key.MyDescriptor.ItemName == selected.MyDescriptor.ItemName && candidate.Value.DestinationTransportClaim == SecondList.CurrentNum)
							{
								return false;
							}
						}
					}
					else if (GoldDigger.Singleton<GameStateManager>.Instance.Season == 2)
					{
						// Only objects whose item name matches a part in Machines count toward
						// capacity.
						list.RemoveAll((SellableObject p) => !GoldDigger.Singleton<LaptopGlobalManager>.Instance.Machines.Exists((BuyablePart pp) => pp.PartPrefab.GetComponent<SellableObject>().MyDescriptor.ItemName == p.MyDescriptor.ItemName));
						int machineCount = list.Count;
						// Every candidate headed to the destination adds one, and every candidate
						// leaving it subtracts one.
						foreach (KeyValuePair<SellableObject, TransportCandidate> candidate in dictionary)
						{
							if (candidate.Value.DestinationTransportClaim == SecondList.CurrentNum)
							{
								machineCount++;
							}
							else if (candidate.Value.OrignalTransportClaim == SecondList.CurrentNum && candidate.Value.DestinationTransportClaim != SecondList.CurrentNum)
							{
								machineCount--;
							}
						}
						// Example: 3 machines present, 1 incoming and TransportPlace 4 give 4,
						// which is not below 4, so the move is refused.
						if (machineCount < lotDescriptor.TransportPlace)
						{
							return true;
						}
						return false;
					}
					else
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// If the selected object already has a candidate, only its destination changes, so its
		/// original claim is kept across chained moves. Otherwise a new candidate is added with
		/// this panel's claim as origin. Both panels are then rebuilt and the totals refreshed.
		/// </summary>
		public void Transport()
		{
			if ((Object)CurrentSelected != (Object)null && CanTransport())
			{
				SellableObject selectedObjectSellable = GetSelectedObjectSellable();
				if (MyTransportClass.GetDictionary().ContainsKey(selectedObjectSellable))
				{
					MyTransportClass.GetDictionary()[selectedObjectSellable].DestinationTransportClaim = SecondList.CurrentNum;
				}
				else
				{
					TransportCandidate transportCandidate = new TransportCandidate();
					transportCandidate.DestinationTransportClaim = SecondList.CurrentNum;
					transportCandidate.OrignalTransportClaim = CurrentNum;
					MyTransportClass.GetDictionary().Add(selectedObjectSellable, transportCandidate);
				}
				Refresh();
				SecondList.Refresh();
				// This clears the selection even when the rebuilt list is empty, where SetupList
				// leaves it untouched.
				CurrentSelected = null;
				UpdateCostText();
			}
		}

		/// <summary>
		/// Shows "machines/capacity" for this panel's claim: machine objects in the streamed area,
		/// minus planned departures, plus planned arrivals. Example: 5 present, 1 leaving and 2
		/// arriving with TransportPlace 8 show 6/8. With no Terrain the text is emptied.
		/// </summary>
		public void UpdateSlotsText()
		{
			AreaStreamer areaSteamer = GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[CurrentNum]._areaSteamer;
			List<SellableObject> list = new List<SellableObject>(areaSteamer.GameplayObjects.GetComponentsInChildren<SellableObject>());
			list.RemoveAll((SellableObject p) => !GoldDigger.Singleton<LaptopGlobalManager>.Instance.Machines.Exists((BuyablePart pp) => pp.PartPrefab.GetComponent<SellableObject>().MyDescriptor.ItemName == p.MyDescriptor.ItemName));
			if ((Object)GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[CurrentNum].Terrain != (Object)null)
			{
				LotDescriptor lotDescriptor = GoldDigger.Singleton<LaptopGlobalManager>.Instance.LotList.Find((LotDescriptor p) => p.Terrains.Contains(((Component)GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[CurrentNum].Terrain).gameObject));
				int machineCount = list.Count;
				Dictionary<SellableObject, TransportCandidate> dictionary = MyTransportClass.GetDictionary();
				foreach (KeyValuePair<SellableObject, TransportCandidate> candidate in dictionary)
				{
					if (candidate.Value.OrignalTransportClaim == CurrentNum && candidate.Value.DestinationTransportClaim != CurrentNum)
					{
						machineCount--;
					}
					else if (candidate.Value.OrignalTransportClaim != CurrentNum && candidate.Value.DestinationTransportClaim == CurrentNum)
					{
						machineCount++;
					}
				}
				SlotsText.text = (new LocalizationKey("TRANSPORT_MACHINES_COUNTER").GetLocalized() + " " + machineCount + "/" + lotDescriptor.TransportPlace);
				// The upgrade button is hidden once capacity reaches 18 or in season 1.
				if (lotDescriptor.TransportPlace >= 18 || GoldDigger.Singleton<GameStateManager>.Instance.Season == 1)
				{
					((Component)UpgradePlus1.GetComponentInChildren<Button>(true)).gameObject.SetActive(false);
				}
				else
				{
					((Component)UpgradePlus1.GetComponentInChildren<Button>(true)).gameObject.SetActive(true);
				}
			}
			else
			{
				SlotsText.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Shown by Submit when cash cannot cover the price.
	/// </summary>
	public PromptGUI NoMoney;

	public TransportList Left;

	public TransportList Right;

	public Text PriceText;

	public Text TransportObjectCount;

	public Button TransportButton;

	public Button ConfirmButton;

	public PromptUnlockMachinePlace MyTransportBuyTab;

	/// <summary>
	/// Maps each object to its origin and destination claim indices. Entries are not removed when
	/// an object is sent back to its origin; such entries are treated as no move.
	/// </summary>
	public Dictionary<SellableObject, TransportCandidate> TransportCandidates = new Dictionary<SellableObject, TransportCandidate>();

	/// <summary>
	/// The order matters. Candidates are cleared and claims refreshed through FindDepots and
	/// AssingItemsToClaims before SetupList reads ObjectsInClaim. The panels are linked before
	/// SetupList uses MyTransportClass and SecondList. With one claim, Right is not built and its
	/// name is blanked.
	/// </summary>
	public override void Show()
	{
		base.Show();
		TransportCandidates.Clear();
		GoldDigger.Singleton<LaptopGlobalManager>.Instance.FindDepots();
		GoldDigger.Singleton<LaptopGlobalManager>.Instance.AssingItemsToClaims();
		Left.SecondList = Right;
		Right.SecondList = Left;
		Left.MyTransportClass = this;
		Right.MyTransportClass = this;
		Left.SetupList(0);
		if (GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim.Count > 1)
		{
			Right.SetupList(1);
		}
		else
		{
			Right.MyName.text = string.Empty;
		}
		RefreshPrices();
	}

	/// <summary>
	/// Updates the move count and the price label, rounded up so 150.5 shows 151. The confirm
	/// button is disabled when no object would move, and the slot counters are refreshed too.
	/// </summary>
	public void RefreshPrices()
	{
		TransportObjectCount.text = GetTransportObjects().ToString();
		PriceText.text = Mathf.CeilToInt(GetTransportPrice()).ToString();
		if ((Object)ConfirmButton != (Object)null && GetTransportObjects() == 0)
		{
			((Component)ConfirmButton).GetComponent<BoldTextButton>().SetDisabled();
		}
		else
		{
			((Component)ConfirmButton).GetComponent<BoldTextButton>().SetNormal();
		}
		UpdateSlots();
	}

	/// <summary>
	/// Counts only entries whose destination differs from their origin.
	/// </summary>
	public int GetTransportObjects()
	{
		int count = 0;
		foreach (KeyValuePair<SellableObject, TransportCandidate> transportCandidate in TransportCandidates)
		{
			if (transportCandidate.Value.DestinationTransportClaim != transportCandidate.Value.OrignalTransportClaim)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Sums TransportCost over every real move, plus half the cost for objects whose ShovelHoldable
	/// has a holder. Costs of 100 (attached) and 40 give 190. With the OPTIONS_ONE_PROMO setting at
	/// 1, the first real move returns 1. With no moves the result is 0.
	/// </summary>
	public float GetTransportPrice()
	{
		float price = 0f;
		SaveData settingsData = SaveManager.GetSettingsData();
		foreach (KeyValuePair<SellableObject, TransportCandidate> transportCandidate in TransportCandidates)
		{
			if (transportCandidate.Value.DestinationTransportClaim != transportCandidate.Value.OrignalTransportClaim)
			{
				if ((Object)Left.GetObjectHoldable(transportCandidate.Key) != (Object)null)
				{
					ShovelHoldable objectHoldable = Left.GetObjectHoldable(transportCandidate.Key);
					if ((Object)objectHoldable.MyHolder != (Object)null)
					{
						if (settingsData.HasKey("OPTIONS_ONE_PROMO") && settingsData.GetInt("OPTIONS_ONE_PROMO") == 1)
						{
							return 1f;
						}
						price += transportCandidate.Key.TransportCost * 0.5f;
					}
				}
				if (settingsData.HasKey("OPTIONS_ONE_PROMO") && settingsData.GetInt("OPTIONS_ONE_PROMO") == 1)
				{
					return 1f;
				}
				price += transportCandidate.Key.TransportCost;
			}
		}
		return price;
	}

	/// <summary>
	/// Pays the total, then sends each really moved object to its destination claim's ClaimDepot.
	/// An attached holdable is made non-kinematic and detached, together with any objects in its
	/// water and electric holders. If cash is short, only NoMoney is shown.
	/// </summary>
	public override void Submit()
	{
		if (GoldDigger.Singleton<GameStateManager>.Instance.Cash >= GetTransportPrice())
		{
			GoldDigger.Singleton<GameStateManager>.Instance.Cash -= GetTransportPrice();
			foreach (KeyValuePair<SellableObject, TransportCandidate> transportCandidate in TransportCandidates)
			{
				if (transportCandidate.Value.DestinationTransportClaim != transportCandidate.Value.OrignalTransportClaim)
				{
					GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[transportCandidate.Value.DestinationTransportClaim].ClaimDepot.Teleport(transportCandidate.Key, false);
					if ((Object)Left.GetObjectHoldable(transportCandidate.Key) != (Object)null)
					{
						ShovelHoldable objectHoldable = Left.GetObjectHoldable(transportCandidate.Key);
						((Component)objectHoldable).GetComponent<Rigidbody>().isKinematic = false;
						if ((Object)objectHoldable.MyHolder != (Object)null)
						{
							objectHoldable.Detach();
							foreach (Holder myWaterElectricHolder in objectHoldable.MyWaterElectricHolders)
							{
								if ((Object)myWaterElectricHolder.ObjectInHolder != (Object)null)
								{
									myWaterElectricHolder.ObjectInHolder.Detach();
								}
							}
						}
					}
				}
			}
			base.Submit();
		}
		else
		{
			NoMoney.Show();
		}
	}

	public override void Back()
	{
		base.Back();
	}

	/// <summary>
	/// Left is checked first. If neither side has a selection, the button keeps its current state.
	/// </summary>
	public void RefreshTransportButton()
	{
		if ((Object)Left.CurrentSelected != (Object)null)
		{
			((Behaviour)TransportButton).enabled = Left.CanTransport();
		}
		else if ((Object)Right.CurrentSelected != (Object)null)
		{
			((Behaviour)TransportButton).enabled = Right.CanTransport();
		}
	}

	public void Transport()
	{
		if ((Object)Left.CurrentSelected != (Object)null)
		{
			Left.Transport();
		}
		else if ((Object)Right.CurrentSelected != (Object)null)
		{
			Right.Transport();
		}
	}

	public Dictionary<SellableObject, TransportCandidate> GetDictionary()
	{
		return TransportCandidates;
	}

	/// <summary>
	/// Replaces the reference; both panels read through GetDictionary, so they use the new
	/// dictionary from then on.
	/// </summary>
	public void SetDictionary(Dictionary<SellableObject, TransportCandidate> dict)
	{
		TransportCandidates = dict;
	}

	/// <summary>
	/// Finds the lot whose terrains include the left claim's terrain and opens the capacity
	/// purchase prompt for it. List.Find gives null when no lot matches.
	/// </summary>
	public void UpgradeLeft()
	{
		LotDescriptor lotDesctiptor = GoldDigger.Singleton<LaptopGlobalManager>.Instance.LotList.Find((LotDescriptor p) => p.Terrains.Contains(((Component)GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[Left.CurrentNum].Terrain).gameObject));
		MyTransportBuyTab.Show(lotDesctiptor, this);
	}

	public void UpgradeRight()
	{
		LotDescriptor lotDesctiptor = GoldDigger.Singleton<LaptopGlobalManager>.Instance.LotList.Find((LotDescriptor p) => p.Terrains.Contains(((Component)GoldDigger.Singleton<LaptopGlobalManager>.Instance.TransportClaim[Right.CurrentNum].Terrain).gameObject));
		MyTransportBuyTab.Show(lotDesctiptor, this);
	}

	/// <summary>
	/// Refreshes the counters of both panels; this is called from RefreshPrices.
	/// </summary>
	public void UpdateSlots()
	{
		Left.UpdateSlotsText();
		Right.UpdateSlotsText();
	}
}
