using GoldDigger;
using UnityEngine;

public class PDAManager : Singleton<PDAManager> {

	public PDAMessage MessagePrefab;
	public Transform MessagesParent;
	public System.Collections.Generic.List<PDAMessage> MyMessages = new System.Collections.Generic.List<PDAMessage>();
	public System.Collections.Generic.List<DiaryMessage> DiaryMessages = new System.Collections.Generic.List<DiaryMessage>();

	private void Update() {
		if(InputManager.GetButtonDown("Objective")) {
			Singleton<HUD>.Instance.ToggleControls();
		}
	}

	public void Show(LocalizationKey title, LocalizationKey summary, LocalizationKey objectiveLine, AudioClip voiceover) {
		if(summary != null && !string.IsNullOrEmpty(summary.GetKey())) {
			PDAMessage message = Instantiate(this.MessagePrefab).GetComponent<PDAMessage>();
			message.transform.SetParent(this.MessagesParent);
			message.transform.localScale = Vector3.one;
			message.IsMainQuest = true;
			foreach(PDAMessage previous in this.MyMessages) {
				if(previous.IsMainQuest) {
					StartCoroutine(this.HideMessage(previous, 0f));
				}
			}
			this.MyMessages.Add(message);
			message.Set(objectiveLine.GetKey(), objectiveLine.GetKey(), PDAMessage.IconColor.Yellow, summary != null, string.Empty);
		} else {
			foreach(PDAMessage message in this.MyMessages) {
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

	public void AddMessage(string title, string info, PDAMessage.IconColor color = PDAMessage.IconColor.Blue, float duration = 5f) {
		string localInfo = LocaleManager.GetValue(info);

		foreach(PDAMessage m in MyMessages) {
			if(m.Body.text == localInfo)
				return;
		}

		PDAMessage NewMessage = Instantiate(MessagePrefab).GetComponent<PDAMessage>();
		NewMessage.transform.SetParent(MessagesParent);
		NewMessage.transform.localScale = Vector3.one;
		MyMessages.Add(NewMessage);
		NewMessage.Set(title, info, PDAMessage.IconColor.Yellow, false, null);
		StartCoroutine(HideMessage(NewMessage, duration));
	}

	private System.Collections.IEnumerator HideMessage(PDAMessage MessageToHide, float time) {
		yield return new WaitForSeconds(time);
		this.HideMessage(MessageToHide);
	}

	public void HideMessage(PDAMessage MessageToHide) {
		StartCoroutine(MessageToHide.PlayBackAnim());
	}

	public void RefreshList() {
		for(int i = 0; i < MyMessages.Count; i++) {
			if(MyMessages[i] == null || MyMessages[i].Body == null) {
				MyMessages.RemoveAt(i);
				i--;
			}
		}
	}
}
