/*
 * Switches between tab windows in one shop panel: each button opens its paired window, closes the
 * window that was open before and shows its own button as disabled. Showing the panel resets it to
 * the first entry's window before the shared fade-in runs.
 */
using UnityEngine;
using UnityEngine.UI;
using GoldDigger;
using System.Collections.Generic;

public class TabGUI : ShopGUI
{
	public TabWindowGUI CurrentOpenTab;

	public List<TabGUIButton> MyButtons = new List<TabGUIButton>();
	
	[System.Serializable]
	public class TabGUIButton
	{
		public Button Btn;
		public TabWindowGUI TabWindow;
	}
	
	protected override void Awake() {
		base.Awake();
        
		foreach (var obj in MyButtons) {
			obj.Btn.onClick.AddListener(() => ShowTab(obj.TabWindow));
			obj.TabWindow.MyGUIParent = this;
		}
	
		// Uses the nearest CanvasGroup on this object or a parent, replacing the one that base
		// initialization found.
		MyCanvasGroup = GetComponentInParent<CanvasGroup>();
		MyCanvasGroup.alpha = 0f;
		MyCanvasGroup.interactable = false;
		MyCanvasGroup.blocksRaycasts = false;
		MyCanvasGroup.gameObject.SetActive(false);
	}

	public void ShowTab(TabWindowGUI tab) {
		foreach (var obj in MyButtons) {
			if (obj.TabWindow == tab) {
				obj.Btn.GetComponent<BoldTextButton>().SetDisabled();
			}
			else {
				obj.Btn.GetComponent<BoldTextButton>().SetNormal();
			}
		}

		if (CurrentOpenTab) {
			CurrentOpenTab.CloseTab();
		}
    
		CurrentOpenTab = tab;
		CurrentOpenTab.Show();
	}

	public override void Show() {
		// Requires at least one entry in MyButtons.
		ShowTab(MyButtons[0].TabWindow);
		base.Show();
	}
}
