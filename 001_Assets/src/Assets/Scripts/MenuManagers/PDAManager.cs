/*
 * Shows PDA messages on screen and keeps a diary. In Show, a non-empty summary spawns a new
 * main-quest message and hides the earlier ones, while an empty summary only rewrites the text of
 * the current ones; every call adds a DiaryMessage. AddMessage posts a timed side message and
 * skips duplicates. Hidden messages stay in MyMessages until RefreshList drops the entries that
 * are null or have no Body.
 */
using GoldDigger;
using UnityEngine;

public class PDAManager : Singleton<PDAManager> {

	public PDAMessageView MessagePrefab;
	public Transform MessagesParent;
	public System.Collections.Generic.List<PDAMessageView> MyMessages = new System.Collections.Generic.List<PDAMessageView>();
	public System.Collections.Generic.List<DiaryMessage> DiaryMessages = new System.Collections.Generic.List<DiaryMessage>();

	private void Update() {
		if(InputManager.GetButtonDown("Objective")) {
			Singleton<HUD>.Instance.ToggleControls();
		}
	}

	public void Show(LocalizationKey title, LocalizationKey summary, LocalizationKey objectiveLine, AudioClip voiceover) {
		if(summary != null && !string.IsNullOrEmpty(summary.GetKey())) {
			PDAMessageView message = Instantiate(this.MessagePrefab).GetComponent<PDAMessageView>();
			message.transform.SetParent(this.MessagesParent);
			message.transform.localScale = Vector3.one;
			message.IsMainQuest = true;
			foreach(PDAMessageView previous in this.MyMessages) {
				if(previous.IsMainQuest) {
					// Even with a delay of 0, the hiding runs through a coroutine, so the old
					// messages start hiding a frame later while the new one is added now.
					StartCoroutine(this.HideMessage(previous, 0f));
				}
			}
			this.MyMessages.Add(message);
			message.Set(objectiveLine.GetKey(), objectiveLine.GetKey(), PDAMessageView.IconColor.Yellow, summary != null, string.Empty);
		} else {
			foreach(PDAMessageView message in this.MyMessages) {
				if(message.IsMainQuest) {
					message.SwitchText(objectiveLine.GetKey());
				}
			}
		}
		if(summary != null) {
			this.DiaryMessages.Add(new DiaryMessage(title.GetKey(), summary.GetKey(), objectiveLine.GetKey()));
		} else {
			this.DiaryMessages.Add(new DiaryMessage(title.GetKey(), null, objectiveLine.GetKey()));
		}
	}

	public void AddMessage(string title, string info, PDAMessageView.IconColor color = PDAMessageView.IconColor.Blue, float duration = 5f) {
		string localInfo = LocaleManager.GetValue(info);

		foreach(PDAMessageView m in MyMessages) {
			// Duplicates are matched on localized body text, so the same info is not shown twice
			// at once.
			if(m.Body.text == localInfo)
				return;
		}

		PDAMessageView NewMessage = Instantiate(MessagePrefab).GetComponent<PDAMessageView>();
		NewMessage.transform.SetParent(MessagesParent);
		NewMessage.transform.localScale = Vector3.one;
		MyMessages.Add(NewMessage);
		NewMessage.Set(title, info, color, false, null);
		StartCoroutine(HideMessage(NewMessage, duration));
	}

	private System.Collections.IEnumerator HideMessage(PDAMessageView MessageToHide, float time) {
		// WaitForSeconds follows Time.timeScale, so while the game is paused at 0 the message is
		// not hidden.
		yield return new WaitForSeconds(time);
		this.HideMessage(MessageToHide);
	}

	public void HideMessage(PDAMessageView MessageToHide) {
		StartCoroutine(MessageToHide.PlayBackAnim());
	}

	public void RefreshList() {
		for(int i = 0; i < MyMessages.Count; i++) {
			// Unity's equality reports destroyed objects as null; the i-- revisits the index that
			// RemoveAt shifted the next entry into.
			if(MyMessages[i] == null || MyMessages[i].Body == null) {
				MyMessages.RemoveAt(i);
				i--;
			}
		}
	}
}
