/*
 * Moves the menu camera between fixed poses, one per menu, and cross-fades the menus'
 * CanvasGroups. Menus switch indirectly: GoToMenu turns blocksRaycasts on for the target, and
 * Update sees that the current group no longer blocks raycasts and picks the place whose group
 * does. MoveCamera then restores input only when the move ends. At most one place's group may
 * block raycasts at a time, since SingleOrDefault throws when several match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class MenuPlace 
{
	public Transform CameraTransform;
	public GameObject MenuObject;
	public float TransitionDuration = 2.0f;
}

public class MenuCameraManager : Singleton<MenuCameraManager>
{
    public List<MenuPlace> MenuPlaces;
    public float MenuFadeDuration = 0.1f;

    private MenuPlace CurrentPlace;
	private CanvasGroup CurrentCG;
    private CanvasGroup PrevCG;
	/// <summary>
	/// This stays true for the whole coroutine, so Update cannot start a second move over the
	/// first.
	/// </summary>
	private bool InTransition;


	public override void Awake ()
	{
		base.Awake ();
		
        CurrentPlace = MenuPlaces[0];
		CurrentCG = CurrentPlace.MenuObject.GetComponent<CanvasGroup>();
	}

    private void Update ()
	{
		if (InTransition)
			return;
		
		if (!CurrentCG.blocksRaycasts)
		{
			MenuPlace newPlace = MenuPlaces.SingleOrDefault(p => p.MenuObject.GetComponent<CanvasGroup>().blocksRaycasts);
			// Input stays off on the new menu until MoveCamera finishes.
			newPlace.MenuObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

			float duration = newPlace.TransitionDuration;
			if (Singleton<MainMenuManager>.Instance.SkipNextCameraTransition)
			{
				duration = 0.0f;
				Singleton<MainMenuManager>.Instance.SkipNextCameraTransition = false;
			}

			CurrentPlace = newPlace;
			PrevCG = CurrentCG;
			CurrentCG = CurrentPlace.MenuObject.GetComponent<CanvasGroup>();

			StartCoroutine(MoveCamera(CurrentPlace.CameraTransform, duration));
		}
	}
	
	private IEnumerator MoveCamera (Transform destination, float duration)
	{
		InTransition = true;
		
		FastTransform from = new FastTransform(Camera.main.transform, Space.World);
		FastTransform to = new FastTransform(destination, Space.World);
		
		//if camera moved just a tiny bit, just show the menu
		if (Vector3.Distance(from.Position, to.Position) < 0.1f)
			duration = 0.0f;

		bool menuEnabled = false;
		
		float timer = 0.0f;
		while (timer <= duration)
		{
			timer += Time.deltaTime;
			float pct = Mathf.Min(timer / duration, 1.0f);

            // MenuFadeDuration is a fraction of the move. With 0.1 the previous menu fades over
            // the first 10 percent and the new one over the last 10 percent, so at pct 0.95,
            // currPct is (0.95 - 0.9) / 0.1 = 0.5.
            float prevPct = Mathf.Clamp01(pct / MenuFadeDuration);
            PrevCG.alpha = Mathf.Lerp(1.0f, 0.0f, prevPct);

            float currPct = Mathf.Clamp01((pct - (1f - MenuFadeDuration)) / MenuFadeDuration);
            CurrentCG.alpha = Mathf.Lerp(0.0f, 1.0f, currPct);

            if (currPct > 0.0f && !menuEnabled)
			{
				//force disabled menu to enable itself again, this fixes challenge description not showing up correctly
				CurrentCG.gameObject.SetActive(false);
				// Toggling the object off and on reruns its OnDisable and OnEnable, for example
				// MainMenuManager.OnEnable choosing its default button.
				CurrentCG.gameObject.SetActive(true);
				menuEnabled = true;
			}
			
			pct = EaseInOutQuad(timer, 0, 1, duration);
			
			Camera.main.transform.position = Vector3.Lerp(from.Position, to.Position, pct);
			Camera.main.transform.rotation = Quaternion.Slerp(from.Rotation, to.Rotation, pct);
			
			yield return null;
		}
		
		// The exact pose is set after the loop, because the last eased value can stop short of 1.
		// With zero duration the loop runs for one frame and this step makes the whole move.
		Camera.main.transform.position = to.Position;
		Camera.main.transform.rotation = to.Rotation;

		CurrentCG.blocksRaycasts = true;
		InTransition = false;
	}
	
	private float EaseInOutQuad (float time, float from, float delta, float duration)
	{
		// This is a quadratic ease in-out over the duration: with duration 2, time 0.5 gives
		// 0.125, time 1 gives 0.5 and time 1.5 gives 0.875.
		time /= duration * 0.5f;
		if (time < 1)
			return delta * 0.5f * time * time + from;
		time--;
		return -delta * 0.5f * (time * (time - 2) - 1) + from;
	}
	
	public static void SetMenuActive (GameObject menu, bool active)
	{
		CanvasGroup cg = menu.GetComponent<CanvasGroup>();
		cg.blocksRaycasts = active;
		cg.alpha = active ? 1.0f : 0.0f;
	}

	public static void GoToMenu(GameObject menu)
	{
        // The target is shown at full alpha, but when Update next runs, the first coroutine step
        // resets it to 0 for the fade.
        MenuPlace place = Singleton<MenuCameraManager>.Instance.MenuPlaces.SingleOrDefault(p => p.MenuObject.GetComponent<CanvasGroup>().blocksRaycasts);
        if (place != null)
            SetMenuActive(place.MenuObject, false);

	    SetMenuActive(menu, true);
	}
}
