/*
 * Base tab window: Show activates its object and CloseTab hides it. Close and Submit go back
 * through the parent tab, if one is set.
 */
using UnityEngine;

public class TabWindowGUI : MonoBehaviour
{
	[HideInInspector]
	public TabGUI MyGUIParent;

	public virtual void Show()
	{
		((Component)this).gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		if ((Object)(object)MyGUIParent != (Object)null)
		{
			MyGUIParent.Back();
		}
	}

	public virtual void CloseTab()
	{
		((Component)this).gameObject.SetActive(false);
	}

	public virtual void Submit()
	{
		Close();
	}
}
