/*
 * Plays a timed splash sequence of two logos behind a full-screen overlay, then asks the mission
 * loading manager for the main menu. Each step schedules the next with Invoke: black screen,
 * overlay fades out over the first logo, hold, fade back in, pause, the same for the second logo,
 * then a last pause. Escape stops all pending invokes and fades and goes straight to the menu
 * request. The load itself is issued from Update through a flag.
 */
using UnityEngine;
using System.Collections;

public class Logos : MonoBehaviour
{
	public CanvasGroup		FadeScreenGroup;
	public CanvasGroup		BelroRaGroup;
	public CanvasGroup		AlvaVikGroup;

	public float			BlackScreenTime = 3.0f;
	public float			FadeTime = 1.0f;
	public float			LogoTime = 3.0f;
	public float			BetweenLogosTime = 1.0f;
	public float			AfterLogosTime = 1.0f;

	bool					ShouldLoadMainMenu;
	bool					AllowCancel = true;

	void Start()
	{
		FadeScreenGroup.alpha = 1.0f;
		BelroRaGroup.alpha = 0.0f;
		AlvaVikGroup.alpha = 0.0f;

		Invoke("ShowBelroRaLogo", BlackScreenTime);
	}

	void ShowBelroRaLogo()
	{
		BelroRaGroup.alpha = 1.0f;
		AlvaVikGroup.alpha = 0.0f;

		StartCoroutine(FadeGroup(FadeScreenGroup, false, FadeTime));

		// The next step fires after the fade plus the hold; with defaults that is 1 + 3 = 4
		// seconds after the logo appears.
		Invoke("HideBelroRaLogo", FadeTime + LogoTime);
	}

	void HideBelroRaLogo()
	{
		StartCoroutine(FadeGroup(FadeScreenGroup, true, FadeTime));

		Invoke("ShowAlvaVikLogo", FadeTime + BetweenLogosTime);
	}

	void ShowAlvaVikLogo()
	{
		BelroRaGroup.alpha = 0.0f;
		AlvaVikGroup.alpha = 1.0f;

		StartCoroutine(FadeGroup(FadeScreenGroup, false, FadeTime));

		Invoke("HideAlvaVikLogo", FadeTime + LogoTime);
	}

	void HideAlvaVikLogo()
	{
		StartCoroutine(FadeGroup(FadeScreenGroup, true, FadeTime));

		Invoke("LoadMainMenu", FadeTime + AfterLogosTime);
	}

	void LoadMainMenu()
	{
		ShouldLoadMainMenu = true;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && AllowCancel)
		{
			AllowCancel = false;
			StopAllCoroutines();
			CancelInvoke();
			LoadMainMenu();
		}

		// The flag is cleared and AllowCancel turned off here, so a later Escape cannot request
		// the menu a second time.
		if (ShouldLoadMainMenu)
		{
			AllowCancel = false;
			ShouldLoadMainMenu = false;

			Singleton<MissionLoadingManager>.Instance.LoadMainMenu(false);
		}
	}

	/// <summary>
	/// Moves alpha linearly from 0 to 1 when fadeIn is set, or from 1 to 0 otherwise, over duration
	/// seconds. With a duration of zero or less the loop never runs and alpha is left as it was.
	/// </summary>
	IEnumerator FadeGroup(CanvasGroup group, bool fadeIn, float duration)
	{
		float timer = 0.0f;
		while (timer < duration)
		{
			timer += Time.deltaTime;

			if (fadeIn)
				group.alpha = timer / duration;
			else
				group.alpha = 1.0f - (timer / duration);
							
			yield return null;
		}
	}
}
