/*
 * Fills a worker card from a Worker with name, daily price, performance as a percent and rest time
 * as hours and minutes. It also builds the portrait from WorkersManager sprite sets using the
 * worker's image indices. In the hire menu, new workers show a warning in color while others are
 * grayscaled. Elsewhere, workers without a UsedObject are grayscaled with a "not assigned"
 * warning.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	public class WorkerCard : MonoBehaviour
	{
		public bool IsViewed;

		public Image WarningImage;

		public Text Name;

		public Text Price;

		public Text Work;

		public Text Time;

		public Text Warning;

		public Image Outline;

		public Image Background;

		public Image Eyes;

		public Image Hair;

		public Image Head;

		public Image Nose;

		public Image Mouth;

		public Image Clothes;

		public Material GrayscaleMaterial;

		/// <summary>
		/// Worked values: Price 12.5 shows "12.50$/day", Preformance 0.856 shows "86%", and Rest
		/// 7.75 gives 7 hours and 45 minutes, shown as "07:45h". Setup always hides the outline.
		/// </summary>
		public void Setup(Worker w, bool InHireMenu = true)
		{
			Name.text = w.Name;
			Price.text = string.Format("{0:0.00}", w.Price) + "$/day";
			Work.text = Mathf.RoundToInt(w.Preformance * 100f).ToString() + "%";
			int hours = Mathf.FloorToInt(w.Rest);
			int minutes = Mathf.FloorToInt((w.Rest - (float)hours) * 60f);
			Time.text = string.Format("{0:00}:{1:00}", hours, minutes) + "h";
			// Setting material to null puts each portrait layer back on the default UI material.
			if (InHireMenu)
			{
				if (w.IsNewWorker)
				{
					Warning.text = new LocalizationKey("WORKER_CARD_NEW_WORKER").GetLocalized();
					((Component)Warning).gameObject.SetActive(true);
					((Component)WarningImage).gameObject.SetActive(true);
					((Graphic)Eyes).material = null;
					((Graphic)Hair).material = null;
					((Graphic)Head).material = null;
					((Graphic)Nose).material = null;
					((Graphic)Mouth).material = null;
					((Graphic)Clothes).material = null;
					((Graphic)Background).material = null;
				}
				else
				{
					((Component)Warning).gameObject.SetActive(false);
					((Component)WarningImage).gameObject.SetActive(false);
					((Graphic)Eyes).material = GrayscaleMaterial;
					((Graphic)Hair).material = GrayscaleMaterial;
					((Graphic)Head).material = GrayscaleMaterial;
					((Graphic)Nose).material = GrayscaleMaterial;
					((Graphic)Mouth).material = GrayscaleMaterial;
					((Graphic)Clothes).material = GrayscaleMaterial;
					((Graphic)Background).material = GrayscaleMaterial;
				}
			}
			else if ((Object)w.UsedObject == (Object)null)
			{
				Warning.text = new LocalizationKey("WORKER_CARD_NOT_ASSIGN").GetLocalized();
				((Component)Warning).gameObject.SetActive(true);
				((Component)WarningImage).gameObject.SetActive(true);
				((Graphic)Eyes).material = GrayscaleMaterial;
				((Graphic)Hair).material = GrayscaleMaterial;
				((Graphic)Head).material = GrayscaleMaterial;
				((Graphic)Nose).material = GrayscaleMaterial;
				((Graphic)Mouth).material = GrayscaleMaterial;
				((Graphic)Clothes).material = GrayscaleMaterial;
				((Graphic)Background).material = GrayscaleMaterial;
			}
			else
			{
				((Component)Warning).gameObject.SetActive(false);
				((Component)WarningImage).gameObject.SetActive(false);
				((Graphic)Eyes).material = null;
				((Graphic)Hair).material = null;
				((Graphic)Head).material = null;
				((Graphic)Nose).material = null;
				((Graphic)Mouth).material = null;
				((Graphic)Clothes).material = null;
				((Graphic)Background).material = null;
			}
			((Behaviour)Outline).enabled = false;
			// The Woman set is used when IsMen is false, the Men set otherwise.
			SexImageSet sexImageSet = ((!w.IsMen) ? Singleton<WorkersManager>.Instance.Woman : Singleton<WorkersManager>.Instance.Men);
			// Unique workers and women use one Unique sprite, drawn in the Eyes image, plus a
			// background. The other layers are disabled and the method returns early.
			if (w.IsUnique || !w.IsMen)
			{
				Eyes.sprite = sexImageSet.Unique[w.ImageInfo.Unique];
				Background.sprite = sexImageSet.Background[w.ImageInfo.Background];
				((Behaviour)Hair).enabled = false;
				((Behaviour)Head).enabled = false;
				((Behaviour)Nose).enabled = false;
				((Behaviour)Mouth).enabled = false;
				((Behaviour)Clothes).enabled = false;
				return;
			}
			Eyes.sprite = sexImageSet.Eyes[w.ImageInfo.Eyes];
			Hair.sprite = sexImageSet.Hair[w.ImageInfo.Hair];
			((Behaviour)Hair).enabled = true;
			Head.sprite = sexImageSet.Head[w.ImageInfo.Head];
			// A null head sprite in the set hides the Head layer instead of drawing an empty
			// image.
			if ((Object)Head.sprite != (Object)null)
			{
				((Behaviour)Head).enabled = true;
			}
			else
			{
				((Behaviour)Head).enabled = false;
			}
			Nose.sprite = sexImageSet.Nose[w.ImageInfo.Nose];
			Mouth.sprite = sexImageSet.Mouth[w.ImageInfo.Mouth];
			Clothes.sprite = sexImageSet.Clothes[w.ImageInfo.Clothes];
			((Behaviour)Nose).enabled = true;
			((Behaviour)Mouth).enabled = true;
			((Behaviour)Clothes).enabled = true;
			Background.sprite = sexImageSet.Background[w.ImageInfo.Background];
		}

		/// <summary>
		/// Clears only the three stat texts; the name and portrait stay as they are.
		/// </summary>
		public void CleanData()
		{
			Price.text = string.Empty;
			Work.text = string.Empty;
			Time.text = string.Empty;
		}

		public void SetOutline(bool SetToEnabled)
		{
			((Behaviour)Outline).enabled = SetToEnabled;
		}

		public void SetMaterial(Material mat)
		{
		}
	}
}
