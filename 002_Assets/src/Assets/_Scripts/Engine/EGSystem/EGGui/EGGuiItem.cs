using System.Security;
using UnityEngine;
using System.Reflection;

namespace DalvoDor.EGSystem
{
	/// <summary>
	/// EGGui_Item - Behaviour
	/// Used for custom property drawer
	/// for list\menu of available fxs settings.
	/// </summary>
	public class EGGuiItem : MonoBehaviour
	{
		public string Name;
		public FieldInfo field;
		
		private EGGuiPanelEditor owner;
		                                
		/// <summary>
		/// Must run before Select, which uses owner and field. Needs a Text component on this same
		/// object for the label.
		/// </summary>
		public void InitItem(FieldInfo pField, EGGuiPanelEditor pOwner)
		{                                
			owner = pOwner;
			field = pField;
			Name = field.Name;
			GetComponent<UnityEngine.UI.Text>().text = Name;
		}

		public void Select()
		{
			//OnClick event in unity Inspector.
			owner.Selected(field);
		}
	}
}
