/*
 * Runs the credits menu. Awake localizes the header and back button, and each frame the credits
 * scroll by wrapping a normalized position downward from the top. While the pointer is held, its
 * drag delta replaces the automatic speed. Cancel or Back returns to the main menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CreditsMenuManager : Singleton<CreditsMenuManager>
{
	public Text Header;

	public ScrollRect Scroll;

	public Button BackButton;

	public float Speed = 0.1f;

	private float ScrollPct;

	private bool IsDragged;

	private float DragOffset;

	public float DragSpeed = 0.01f;

	public override void Awake()
	{
		base.Awake();
		Header.text = new LocalizationKey("MENU_CREDITS").GetLocalized();
		BackButton.GetComponentInChildren<Text>().text = new LocalizationKey("MENU_BUTTON_BACK").GetLocalized();
		MenuCameraManager.SetMenuActive(base.gameObject, false);
	}

	private void OnEnable()
	{
		BackButton.Select();
		BackButton.OnSelect(null);
		ScrollPct = 1f;
	}

	private void OnDisable()
	{
		ScrollPct = 1f;
	}

	public void Back()
	{
		MenuCameraManager.GoToMenu(Singleton<MainMenuManager>.Instance.gameObject);
	}

	private void Update()
	{
		if (InputManager.GetButtonDown("Cancel"))
		{
			Back();
		}
		if (base.gameObject.activeSelf)
		{
			float num = Speed;
			if (IsDragged)
			{
				// Each pointer-down frame uses only that frame's drag delta. It is cleared
				// afterwards, so holding still stops the scroll instead of repeating the last
				// movement.
				num = DragOffset * DragSpeed;
				DragOffset = 0f;
			}
			// Mathf.Repeat keeps the value in [0,1), so going below the bottom jumps back to the
			// top. At Speed 0.1 one pass takes 10 seconds.
			ScrollPct = Mathf.Repeat(ScrollPct - num * Time.deltaTime, 1f);
		}
		// This is applied even when the object is inactive, which keeps the view at the reset
		// value of 1 (top).
		Scroll.verticalNormalizedPosition = ScrollPct;
	}

	public void OnHover(BaseEventData ev)
	{
		PointerEventData pointerEventData = (PointerEventData)ev;
		Button button = pointerEventData.pointerCurrentRaycast.gameObject.GetComponent<Button>();
		if (button == null)
		{
			// When the raycast hit has no Button, the parent of the last hovered object is used
			// instead.
			button = pointerEventData.hovered[pointerEventData.hovered.Count - 1].transform.parent.gameObject.GetComponent<Button>();
		}
		button.Select();
		button.OnSelect(ev);
	}

	public void OnMouseDrag(BaseEventData ev)
	{
		PointerEventData pointerEventData = (PointerEventData)ev;
		DragOffset = pointerEventData.delta.y;
	}

	public void OnMouseDown(BaseEventData ev)
	{
		IsDragged = true;
	}

	public void OnMouseUp(BaseEventData ev)
	{
		IsDragged = false;
	}
}
