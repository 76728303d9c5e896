using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalvoDor.EGSystem
{
	/// <summary>
	/// EGGui main panel - Behaviour.
	/// </summary>
	public class EGGuiMainPanel : MonoBehaviour
	{
		//Scroll list of buttons.
		public List<GameObject> Buttons;
		
		private void Start()
		{
			//Set the scroll left.
			GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.0f;
		}

		/// <summary>
		/// Sets the buttons.
		/// </summary>
		public void SetButtons(bool devMode)
		{
			if (devMode)
			{	//Full HUD.
				foreach(GameObject go in Buttons)
				{
					go.GetComponent<Button>().interactable = true;
				}
			}
			else
			{	//Show overview only.
				foreach(GameObject go in Buttons)
				{
					// Matched by GameObject name. A button named exactly "Overview" is left
					// unchanged rather than set interactable, so it keeps whatever state it
					// already had.
					if (go.name != "Overview")
					{
						go.GetComponent<Button>().interactable = false;
					}
				}
			}
		}
	}
}
