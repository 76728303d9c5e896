/*
 * Drives a Button's look through normal, highlighted and disabled states by swapping fonts,
 * colours and sprites on a list of Text elements and an optional Image, with a separate selected
 * overlay on a background image. Pointer enter/exit and select/deselect switch between normal and
 * highlight while the Button is interactable. In this class only SetDisabled turns interactable
 * off, since SetNormal and SetHighLight both force it on. Each state change raises its matching
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
	[RequireComponent(typeof(Button))]
	public class BoldTextButton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		public bool IsHightlight;
		public bool IsSelected;
		/// <summary>
		/// _isClickPressed tracks pointer down/up; _isButtonPressed is refreshed every frame in
		/// Update from Submit while the button is highlighted.
		/// </summary>
		private bool _isClickPressed;
		private bool _isButtonPressed;
		public Action<BoldTextButton> OnHighlight;
		public Action<BoldTextButton> OnNormal;
		public Action<BoldTextButton> OnDisabled;
		public Action<BoldTextButton> OnDoubleClick;
		[Header("Text")]
		public Text TextChange;
		public Font TextFontNormal;
		public Font TextFontHighlight;
		public Font TextFontDisabled;
		public Color TextColorNormal;
		public Color TextColorHighlight;
		public Color TextColorDisabled;
		public List<Text> OtherTextToChange;

		[Header("Image")]
		public Image ImageChange;
		public Color ImageNormal;
		public Color ImageHighlight;
		public Color ImageDisabled;
		public Sprite ImageNormalSprite;
		public Sprite ImageHighlightSprite;
		public Sprite ImageDisabledSprite;
		public Image BackGroundImage;
		public Color BackGroundImageColorSelected;
		public Color TextColorSelected;
		private Color BackGroundImageColorOld;

		public bool IsPressed
		{
			get
			{
				return _isButtonPressed || _isClickPressed;
			}
		}

		public virtual void Awake()
		{
			if (TextChange == null)
			{
				TextChange = GetComponentInChildren<Text>();
			}
			if (ImageChange == null)
			{
				ImageChange = GetComponent<Image>();
			}
			// This is read before SetNormal, because SetNormal forces the Button interactable; the
			// saved value lets a button authored as non-interactable end Awake disabled.
			bool wasInteractable = GetComponent<Button>() == null || GetComponent<Button>().interactable;
			SetNormal();
			if (TextChange != null)
			{
				// TextChange joins OtherTextToChange so every state method restyles it together
				// with the extra texts.
				OtherTextToChange.Add(TextChange);
			}
			SetNormal();
			if (BackGroundImage)
			{
				BackGroundImageColorOld = BackGroundImage.color;
			}
			if (!wasInteractable)
			{
				SetDisabled();
			}
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			if (GetComponent<Button>().interactable)
			{
				SetHighLight();
			}
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			if (GetComponent<Button>().interactable)
			{
				SetNormal();
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// A clickCount of 2 or more counts as a double click; single clicks are left to the
			// Button's own onClick.
			if (OnDoubleClick != null && eventData.clickCount >= 2)
			{
				OnDoubleClick(this);
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			if (GetComponent<Button>().interactable)
			{
				SetHighLight();
			}
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			if (GetComponent<Button>().interactable)
			{
				SetNormal();
			}
		}

		public virtual void OnDisable()
		{
			if (GetComponent<Button>().interactable)
			{
				SetNormal();
			}
		}

		public virtual void SetNormal()
		{
			using (List<Text>.Enumerator enumerator = OtherTextToChange.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Text current = enumerator.Current;
					current.font = TextFontNormal;
					current.color = TextColorNormal;
				}
			}
			if (ImageChange != null)
			{
				ImageChange.color = ImageNormal;
				if (ImageNormalSprite != null)
				{
					ImageChange.sprite = ImageNormalSprite;
				}
			}
			IsHightlight = false;
			if (OnNormal != null)
			{
				OnNormal(this);
			}
			// Re-enables the Button each time it is styled normal, then reapplies the selected
			// overlay so it stays on top of the normal styling.
			GetComponent<Button>().interactable = true;
			if (IsSelected)
			{
				SetSelected();
			}
		}

		public void SetSelected(bool selected = true)
		{
			// Without a background image the call does nothing, leaving IsSelected unchanged.
			if (!BackGroundImage)
			{
				return;
			}
			IsSelected = selected;
			// Deselecting restores the saved background colour and falls back to whichever of
			// highlight or normal the button was in; SetHighLight(false) is used so focus is not
			// moved.
			if (!selected)
			{
				BackGroundImage.color = BackGroundImageColorOld;
				if (IsHightlight)
				{
					SetHighLight(false);
				}
				else
				{
					SetNormal();
				}
				return;
			}
			using (List<Text>.Enumerator enumerator = OtherTextToChange.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Text current = enumerator.Current;
					current.font = TextFontHighlight;
					current.color = TextColorSelected;
				}
			}
			BackGroundImage.color = BackGroundImageColorSelected;
		}

		public virtual void SetHighLight(bool setSelected = true)
		{
			// A non-interactable button is not highlighted; it is set to normal instead, which
			// also makes it interactable again.
			if (!GetComponent<Button>().interactable)
			{
				SetNormal();
				return;
			}
			using (List<Text>.Enumerator enumerator = OtherTextToChange.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Text current = enumerator.Current;
					current.font = TextFontHighlight;
					current.color = TextColorHighlight;
				}
			}
			if (ImageChange != null)
			{
				ImageChange.color = ImageHighlight;
				if (ImageHighlightSprite != null)
				{
					ImageChange.sprite = ImageHighlightSprite;
				}
			}
			// With setSelected true the Button also takes EventSystem focus; callers pass false to
			// get only the look while focus stays elsewhere.
			if (setSelected)
			{
				GetComponent<Button>().Select();
				GetComponent<Button>().OnSelect(null);
			}
			if (IsSelected)
			{
				SetSelected();
			}
			IsHightlight = true;
			if (OnHighlight != null)
			{
				OnHighlight(this);
			}
			GetComponent<Button>().interactable = true;
		}

		public virtual void SetDisabled()
		{
			using (List<Text>.Enumerator enumerator = OtherTextToChange.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Text current = enumerator.Current;
					current.font = TextFontDisabled;
					current.color = TextColorDisabled;
				}
			}
			if (ImageChange != null)
			{
				ImageChange.color = ImageDisabled;
				if (ImageDisabledSprite != null)
				{
					ImageChange.sprite = ImageDisabledSprite;
				}
			}
			IsHightlight = false;
			if (OnDisabled != null)
			{
				OnDisabled(this);
			}
			GetComponent<Button>().interactable = false;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			_isClickPressed = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			_isClickPressed = false;
		}

		private void Update()
		{
			if (IsHightlight)
			{
				// Submit is polled only while highlighted, so IsPressed picks up a held Submit
				// only on the highlighted button.
				_isButtonPressed = InputManager.GetButton("Submit");
				return;
			}
			_isButtonPressed = false;
		}
	}
}
