/*
 * Runs the in-world laptop screen. Awake hooks each ShopGUI window's show and close events so that
 * the main window hides while a sub-window is open, then deactivates the laptop. OnEnable switches
 * the game into menu mode: cursor, HUD faded out, pause menu blocked, and the first button
 * selected. OnDisable restores the HUD and the pause menu. OnExit leaves through a coroutine that
 * returns the camera to the player and turns off the laptop's UI input. The camera object is
 * captured in OnEnable, so ExitLaptop relies on the laptop having been enabled first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class LaptopManager : MonoBehaviour
{
	public enum LaptopWindowType
	{
		Start,
		Exchange,
        Notification
    }
    /// <summary>
    /// Window index must match LaptopWindowType: Start is 0, Exchange is 1 and Notification is 2,
    /// because ChangeWindow converts the enum straight to an index.
    /// </summary>
    public List<ShopGUI> LaptopWindows;

	public GameObject MainWindow;
    public GameObject MyLaptopObject;

    GameObject MainCamera;
    MouseLook MainMouseLook;
    
    public ItemDescriptor[] ItemsList;

    void Awake()
    {
        foreach (var window in LaptopWindows)
        {
            window.InLaptop = true;
            window.OnClose += OnDisableLaptopWindow;
            window.OnShow += OnEnableLaptopWindow;
        }

        // Subscriptions are made before the object is deactivated; OnEnable runs later, when the
        // laptop is opened.
        this.gameObject.SetActive(false);
    }

    void OnDisableLaptopWindow()
    {        
        MainWindow.SetActive(true);
    }

    void OnEnableLaptopWindow()
    {
        MainWindow.SetActive(false);
    }
    
	void OnEnable()
	{
		Singleton<HUD>.Instance.InLaptop = true;
		Singleton<CursorManager>.Instance.SetCursorMenu(true);
		InputManager.UpdatePlayerState();

        MainCamera = Camera.main.gameObject;
        MainMouseLook = MainCamera.GetComponent<MouseLook>();

	    if (gameObject.GetComponentInChildren<Button>() != null && FindObjectOfType<EventSystem>() != null)
	    {
            FindObjectOfType<EventSystem>().SetSelectedGameObject(gameObject.GetComponentInChildren<Button>().gameObject);
        }

        MainWindow.SetActive(true);

		// Fades the HUD out instead of disabling it; OnDisable puts the alpha back to 1.
		if(Singleton<HUD>.IsInstanced())
		{
			Singleton<HUD>.Instance.GetComponent<CanvasGroup>().alpha = 0f;
		}
		
		// The pause-menu block uses the "Laptop" key, so OnDisable releases the same key.
		InputManager.SetPauseMenuBlocked(true, "Laptop");

    }

    void OnDisable()
    {
        if (Singleton<HUD>.IsInstanced())
        {
            Singleton<HUD>.Instance.GetComponent<CanvasGroup>().alpha = 1f;
        }

        InputManager.SetPauseMenuBlocked(false, "Laptop");
    }

    public void PrepareNavigationForButtons(Button[] allbuttons)
    {
		// With fewer than two buttons, there is nothing to link.
		if (allbuttons.Length <= 1)
			return;

        // Navigation is a struct, so each button's value is copied, changed and assigned back. For
        // three buttons, 0 goes down to 1, 1 goes up to 0 and down to 2, and 2 goes up to 1. The
        // first button's up link and the last button's down link are left as they were.
        Navigation nav = allbuttons[0].navigation;
		nav.selectOnDown = allbuttons[1];
		allbuttons[0].navigation = nav;
		
		for (int i = 1; i < allbuttons.Length - 1; i++ )
		{
			nav = allbuttons[i].navigation;
			nav.selectOnDown = allbuttons[i + 1];
			nav.selectOnUp = allbuttons[i - 1];
			allbuttons[i].navigation = nav;
		}		 

		 nav = allbuttons[allbuttons.Length - 1].navigation;
		 nav.selectOnUp = allbuttons[allbuttons.Length - 2];
		 allbuttons[allbuttons.Length - 1].navigation = nav;		
	}

	public void OnParcelTabClick(int i)
    {			
        for (int x = 0; x < LaptopWindows.Count; x++)
		{
		  if (i == x)
          {
              // Shows only the window at index i; an index out of range shows nothing. Other
              // windows are not hidden here.
              LaptopWindows[x].Show();
          }
		}
	}

    public void ChangeWindow(LaptopWindowType window)
    {
        OnParcelTabClick((int)window);
    }

   public void OnExit()
   {    
		StartCoroutine(ExitLaptop());
   }

    IEnumerator ExitLaptop()
    {        
		Singleton<HUD>.Instance.InLaptop = false;
		Singleton<CursorManager>.Instance.SetCursorMenu(false);
		InputManager.UpdatePlayerState();
        // Player state and cursor are switched first; the camera is handed back after a short 0.1
        // s wait.
        yield return new WaitForSeconds(0.1f);
      
        if (Singleton<Player>.IsInstanced())
        {
            MainCamera.transform.parent = Singleton<Player>.Instance.transform;
            // Re-parents the camera to the player at a local height of 1.4 with no rotation, and
            // clears mouse look so that it starts fresh.
            MainCamera.transform.localPosition = new Vector3(0f, 1.4f, 0f);
            MainCamera.transform.localRotation = Quaternion.identity;
            MainMouseLook.enabled = true;
            MainMouseLook.Clear();
            gameObject.SetActive(false);
            if (MyLaptopObject)
            {
                // Makes the laptop usable again, undoing the Default layer that UseLaptop set.
                MyLaptopObject.layer = LayerMask.NameToLayer("Usable");
            }
            Singleton<Player>.Instance.gameObject.SetActive(true);
        }
		
        // includeInactive is needed because this object was just deactivated; the search starts at
        // this object, so it finds this LaptopManager.
        GetComponentInChildren<LaptopManager>(true).GetComponent<CanvasGroup>().interactable = false;
        GetComponentInChildren<LaptopManager>(true).GetComponent<CanvasGroup>().blocksRaycasts = false;
        Rewired.ReInput.players.Players[0].controllers.maps.SetMapsEnabled(false, "UI");
	}
}
