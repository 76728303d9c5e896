/*
 * Keeps the parent's layout current when the language or the active controller type changes, and
 * once at Start. It does this by forcing an immediate layout rebuild of the parent RectTransform,
 * which only happens while this object is active in the hierarchy.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeWidthLikeChildren : MonoBehaviour
{
	public float Difference = 40f;

	private void Start()
	{
		Singleton<LocaleManager>.Instance.OnLanguageChangeEvent += UpdateText;
		Singleton<InputManager>.Instance.onUsedControllerChange += UpdateTextOnControllerChange;
		UpdateText();
	}

	private void UpdateTextOnControllerChange(global::Rewired.ControllerType controllerType)
	{
		UpdateText();
	}

	public void UpdateText()
	{
		try
		{
			if (base.gameObject.activeInHierarchy)
			{
				base.StartCoroutine(RebuildNextFrame());
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex.ToString());
		}
	}

	private IEnumerator RebuildNextFrame()
	{
		// Waiting for the end of the frame lets changed text settle before the parent layout is
		// measured again.
		yield return new WaitForEndOfFrame();
		try
		{
			if (base.transform.parent != null && base.transform.parent.GetComponent<RectTransform>())
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(base.transform.parent.GetComponent<RectTransform>());
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex.ToString());
		}
	}
}
