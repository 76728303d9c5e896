/*
 * Shows one radial-menu slot. SetState picks a sprite and text key from the assigned Icons entry
 * by state index. On every frame the slot is selected, the selection handlers copy that key's
 * localized text into the CircleMenu label, so the label follows state changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace GoldDigger {
	public class CircleMenuIcon : MonoBehaviour, ISelectHandler, IUpdateSelectedHandler, IEventSystemHandler {
		public Image MyImage;
		public CircleMenu.Icons MyIcon;
		public string currentText;

		/// <summary>
		/// i indexes both Img and Text; a missing sprite hides the image and clears the text.
		/// Example: Lights state 2 shows Img[2] with Text[2].
		/// </summary>
		public void SetState(int i) {
			if (MyIcon.Img[i]) {
				MyImage.gameObject.SetActive(true);
				MyImage.sprite = MyIcon.Img[i];
				MyImage.SetNativeSize();
				currentText = MyIcon.Text[i];
			} else {
				MyImage.gameObject.SetActive(false);
				currentText = string.Empty;
			}
		}

		public void SetState(bool i) {
			SetState(i ? 1 : 0);
		}

		public void OnSelect(BaseEventData eventData) {
			if (!string.IsNullOrEmpty(currentText)) {
				Singleton<CircleMenu>.Instance.MyText.text = LocaleManager.GetValue(currentText);
			} else {
				Singleton<CircleMenu>.Instance.MyText.text = string.Empty;
			}
		}

		public void OnUpdateSelected(BaseEventData eventData) {
			OnSelect(eventData);
		}

	}

}
