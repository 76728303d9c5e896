/*
 * Syncs the OS cursor with UI that needs it. Menu, laptop, debugger panel, bug report sheet and an
 * optional environment GUI each set a flag and call Refresh. Refresh shows the cursor only on
 * keyboard input, and only when the cursor is not disabled or one of those is open.
 */
using Rewired;
using SRDebugger.UI.Other;
using UnityEngine;

public class CursorManager : Singleton<CursorManager>
{
	private bool DisableCursor;

	public bool LastEvnGatorWashVisible;

	public bool LaptopEnabled;

	public bool Menu;

	public bool SRDebugerVisible;

	public bool SRBugReport;

	public EGGUI enviromantgatorGUI;

	/// <summary>
	/// Starts with the cursor hidden and subscribes to debugger panel and bug report visibility.
	/// </summary>
	private void Awake()
	{
		ShowCursor(false);
		SRDebug.Instance.PanelVisibilityChanged += SetSRDebuger;
		BugReportSheetController.OnOnEnable += SetBugReport;
	}

	private void Update()
	{
		// The environment GUI is polled and Refresh runs only when its visibility changes.
		if ((bool)enviromantgatorGUI && LastEvnGatorWashVisible != enviromantgatorGUI.isGuiOn)
		{
			LastEvnGatorWashVisible = enviromantgatorGUI.isGuiOn;
			Refresh();
		}
	}

	private void OnApplicationFocus()
	{
		Refresh();
	}

	public void ShowCursor(bool show)
	{
		DisableCursor = !show;
		Refresh();
	}

	public void SetCursorMenuLaptop(bool isInMenu)
	{
		LaptopEnabled = isInMenu;
		Refresh();
	}

	public void SetCursorMenu(bool isInMenu)
	{
		Menu = isInMenu;
		Refresh();
	}

	public void SetSRDebuger(bool srVisible)
	{
		SRDebugerVisible = srVisible;
		Refresh();
	}

	public void SetBugReport(bool srVisible)
	{
		SRBugReport = srVisible;
		Refresh();
	}

	public void Refresh()
	{
		Cursor.visible = InputManager.GetDevice() == InputDevice.Keyboard && (!DisableCursor || Menu || LaptopEnabled || SRBugReport || SRDebugerVisible || ((bool)enviromantgatorGUI && enviromantgatorGUI.isGuiOn));
		// A visible cursor is confined to the window; a hidden one is locked.
		if (!Cursor.visible)
		{
			Cursor.lockState = CursorLockMode.Locked;
		}
		else
		{
			Cursor.lockState = CursorLockMode.Confined;
		}
	}
}
