/*
 * Scrolls a list so that a selected button stays in view, then clicks it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSelected : MonoBehaviour, ISelectHandler 
{
	public int id;
	public int count = 1;
	public Scrollbar myScroll;
    Button _myButton;

    void Awake()
    {
        _myButton = GetComponent<Button>();
    }

	public void OnSelect(BaseEventData eventData)
	{
        if (this.myScroll)
		{ 
			// Maps the index onto a scrollbar where the first item is at the top (value 1). With
			// count 5, id 0 gives 1, id 2 gives 0.5, and id 4 gives 0.
			myScroll.value = 1f - (float)id / (count-1);
            if (this._myButton)
            {
                // Selecting a button also fires its click, so moving the selection activates the
                // item.
                _myButton.onClick.Invoke();
            }
		}
    }
}
