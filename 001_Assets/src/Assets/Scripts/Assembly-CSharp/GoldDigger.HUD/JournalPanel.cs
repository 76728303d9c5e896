/*
 * Lists repairable objects under three headings and slides the list panel in and out. Adding or
 * removing a CheckAndRepair rebuilds the whole list: old rows are destroyed, destroyed objects are
 * pruned, and each remaining item becomes a text row in the first section whose test it passes.
 * The section containers are then sized and stacked vertically. A rebuild while the panel is
 * closed opens it for four seconds, and Update slides the panel toward its open or closed X
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using GoldDigger;

[System.Serializable] public class JournalPanel
{
	public RectTransform MainPanel;

	public RectTransform ToRepair;
	public RectTransform Broken;
	public RectTransform Repairing;

	public Text ToRepairHeader;
	public Text BrokenHeader;
	public Text RepairingHeader;

	public RectTransform ToRepairEntries;
	public RectTransform BrokenEntries;
	public RectTransform RepairingEntries;

	public GameObject ToRepairEntry;
	public GameObject BrokenEntry;
	public GameObject RepairingEntry;

	/// <summary>
	/// Only the JournalEntry add and remove methods touch this list. RefreshList draws rows from
	/// repairList.
	/// </summary>
	private List<JournalEntry> entriesList = new List<JournalEntry>();
	private List<CheckAndRepair> repairList = new List<CheckAndRepair>();

	/// <summary>
	/// Gap between sections, taken from the to-repair entry list's top offset in the layout.
	/// _elementsize is the height of the row prefab.
	/// </summary>
	float _margin;
	float _elementsize;
	float _toggleXOffset;

	/// <summary>
	/// _isOpen is the state Update slides toward. The Journal button and the popup timer both set
	/// it.
	/// </summary>
	bool _isOpen = false;
	bool _isMoving = false;
	bool _popup = false;

	public float OpenSpeed = 500;
	private List<GameObject> _ToRepairHUDList = new List<GameObject>();
	private List<GameObject> _BrokenHUDList = new List<GameObject>();
	private List<GameObject> _RepairingHUDList = new List<GameObject>();
	private Coroutine PopupC;

	public void Awake()
	{
		ToRepairHeader.text = new LocalizationKey("HUD_TOREPAIR").GetLocalized();
		BrokenHeader.text = new LocalizationKey("HUD_BROKEN").GetLocalized();
		RepairingHeader.text = new LocalizationKey("HUD_REPAIRING").GetLocalized();

		RectTransform rect = ToRepairEntry.GetComponent<RectTransform>();
		_margin = Mathf.Abs(ToRepairEntries.offsetMax.y) ;
		_elementsize = rect.sizeDelta.y;

		// The panel's X position as laid out serves as the open position, and closed is x = 0.
		_toggleXOffset = MainPanel.anchoredPosition.x;

		// Builds the empty list at once, which also starts the popup.
		RefreshList();
	}

	internal void AddEntry(JournalEntry entry)
	{
		if (!entriesList.Contains(entry))
		{
			entriesList.Add(entry);
		}
	}

	internal void RemoveEntry(JournalEntry entry)
	{
		if (entriesList.Contains(entry))
		{
			entriesList.Remove(entry);
		}
	}

	internal void UpdateEntry(JournalEntry entry)
	{
	}



	internal void AddEntry(CheckAndRepair entry)
	{
		if (!repairList.Contains(entry))
		{
			repairList.Add(entry);
		}
		RefreshList();
	}

	internal void RemoveEntry(CheckAndRepair entry)
	{
		if (repairList.Contains(entry))
		{
			repairList.Remove(entry);
		}
		RefreshList();
	}

	internal void RefreshList()
	{
		ClearList(_ToRepairHUDList);
		ClearList(_BrokenHUDList);
		ClearList(_RepairingHUDList);
		int numToRepair = 0, numBroken = 0, numRepairing = 0;
		// Loops backwards so RemoveAt doesn't shift unvisited items. The bool test is Unity's
		// check for destroyed objects.
		for (int i = repairList.Count - 1; i >= 0; i--)
		{
			if (!repairList[i])
			{
				repairList.RemoveAt(i);
			}
		}
		foreach (var item in repairList)
		{
			// Order matters here. An item that is not in place always goes to the repairing
			// section. An item both close to destruction and destroyed is listed as to repair. An
			// item matching no test gets no row.
			if (!item.IsInPlace)
			{
				_RepairingHUDList.Add(AddEntryToHUD(item, RepairingEntry, RepairingEntries, numRepairing++));
			}
			else if (item.IsCloseToDestruction)
			{
				_ToRepairHUDList.Add(AddEntryToHUD(item, ToRepairEntry, ToRepairEntries, numToRepair++));
			}
			else if (item.IsDestroyed)
			{
				_BrokenHUDList.Add(AddEntryToHUD(item, BrokenEntry, BrokenEntries, numBroken++));
			}
		}

		var size = ToRepairEntries.sizeDelta;
		size.y = (numToRepair * _elementsize);
		ToRepairEntries.sizeDelta = size;

		size = BrokenEntries.sizeDelta;
		size.y = (numBroken * _elementsize);
		BrokenEntries.sizeDelta = size;

		size = RepairingEntries.sizeDelta;
		size.y = (numRepairing * _elementsize);
		RepairingEntries.sizeDelta = size;

		// Stacks the sections: Broken sits below the to-repair rows plus one margin, and Repairing
		// sits below both. Example: row height 30, margin 20, 2 to repair and 1 broken put Broken
		// at -80 and Repairing at -130.
		var pos = Broken.anchoredPosition;
		pos.y = -(numToRepair * _elementsize + _margin);
		Broken.anchoredPosition = pos;

		pos = Repairing.anchoredPosition;
		pos.y = -(numToRepair * _elementsize + _margin + numBroken * _elementsize + _margin);
		Repairing.anchoredPosition = pos;

		// PopupC holds only the latest popup coroutine.
		if (!_isOpen) {
			PopupC  = Singleton<HUD>.Instance.StartCoroutine(Popup());
		}
	}

	/// <summary>
	/// Holds the panel open for 4 seconds, then lets Update slide it shut.
	/// </summary>
	IEnumerator Popup() {
		_isOpen = true;
		yield return new WaitForSeconds(4f);
		_isOpen = false;
	}

	private void SetSize() {

	}

	private void ClearList(List<GameObject> HUDentries)
	{
		foreach (var hudentry in HUDentries)
		{
			GameObject.Destroy(hudentry);
		}
		HUDentries.Clear();
	}

	private GameObject AddEntryToHUD(CheckAndRepair item, GameObject EntryPrefab, RectTransform EntryList, int c)
	{
		GameObject g = GameObject.Instantiate(EntryPrefab);
		g.SetActive(true);
		RectTransform t = g.GetComponent<RectTransform>();
		t.SetParent(EntryList, false);
		Text text = g.GetComponent<Text>();



		// The pivot is measured in units of the row's own height, so pivot y = c + 1 puts row c
		// exactly c heights below row 0 without changing anchoredPosition.
		Vector2 pivot = t.pivot;
		pivot.y = c + 1;
		t.pivot = pivot;
		// The item's object name is the localization key. The machine name, when present, is
		// appended unchanged.
		if (string.IsNullOrEmpty(item.MyMachineName))
		{
			text.text = string.Format("● {0}", new LocalizationKey(item.name).GetLocalized());
		}
		else
		{
			text.text = string.Format("● {0} in {1}", new LocalizationKey(item.name).GetLocalized(), item.MyMachineName);
		}

		return g;
	}

	internal void Update()
	{
		if (InputManager.GetButtonDown("Journal"))
		{

			// Stops the popup so its timer can't override the manual toggle.
			if (PopupC != null)
				Singleton<HUD>.Instance.StopCoroutine(PopupC);

			_isOpen = !_isOpen;
		}
		float offsetX = (_isOpen) ? _toggleXOffset: 0f;
		Vector2 position = MainPanel.anchoredPosition;
		// MoveTowards moves at OpenSpeed units per second. The Approximately test stops the writes
		// once the panel arrives.
		if (!Mathf.Approximately(offsetX, position.x))
		{
			position.x = Mathf.MoveTowards(position.x, offsetX, OpenSpeed * Time.deltaTime);
			MainPanel.anchoredPosition = position;
		}
	}

	public class JournalEntry
	{
		public CheckAndRepair ObjectToRepair;
	}
}
