/*
 * Pauses the game and hides the HUD by named reasons. Each caller adds or removes its own reason
 * string, and a reason is stored only once however often it is added. The game stays paused, and
 * the HUD hidden, while any reason remains. DontDestroyOnLoad keeps the manager across scene
 * loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseManager : Singleton<PauseManager> {

	private float Target;
	private float Speed;
	private Coroutine MyCor;
	private List<string> PauseReasons = new List<string>();
	private List<string> HideHUDReasons = new List<string>();

	public override void Awake() {
		DontDestroyOnLoad(this);
		base.Awake();
	}

	public void SetGamePaused(bool pause, string reason, float speed = -1f) {
		if(pause) {
			if(!PauseReasons.Contains(reason)) {
				PauseReasons.Add(reason);
			}
		} else {
			if(PauseReasons.Contains(reason)) {
				PauseReasons.Remove(reason);
			}
		}

		// Any smooth time change still running is stopped so it cannot work against the new state.
		if(MyCor != null) {
			StopCoroutine(MyCor);
			MyCor = null;
		}

		// A positive speed eases Time.timeScale toward the target frame by frame; the default of
		// -1 sets it at once.
		if(speed > 0f) {
			Target = PauseReasons.Count > 0 ? 0f : 1f;
			Speed = speed * PauseReasons.Count > 0 ? -1f : 1f;
			MyCor = StartCoroutine(SlowTimeSmooth());
		} else {
			Time.timeScale = PauseReasons.Count > 0 ? 0f : 1f;
		}

		Singleton<MusicManager>.Instance.SetPaused(PauseReasons.Count > 0, false);
	}

	private System.Collections.IEnumerator SlowTimeSmooth() {
		while(Time.timeScale != Target) {
			yield return new WaitForEndOfFrame();
			Time.timeScale = Mathf.MoveTowards(Time.timeScale, Target, Time.unscaledDeltaTime * Speed);
		}
	}

	public static bool IsPaused() {
		return Singleton<PauseManager>.Instance.PauseReasons.Count > 0;
	}

	public void SetHUDHidden(bool hidden, string reason) {
		if(hidden) {
			if(!HideHUDReasons.Contains(reason)) {
				HideHUDReasons.Add(reason);
			}
		} else {
			if(HideHUDReasons.Contains(reason)) {
				HideHUDReasons.Remove(reason);
			}
		}
		
		if(Singleton<HUD>.IsInstanced()) {
			// The HUD is toggled only when one exists in the scene.
			Singleton<HUD>.Instance.gameObject.SetActive(HideHUDReasons.Count == 0);
		}
	}

	public bool IsPaused(string reason) {
		return this.PauseReasons.Contains(reason);
	}

}
