/*
 * Picks the Image sprite once in Awake: Game when the menu manager reports an in-game menu,
 * otherwise Menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	[RequireComponent(typeof(Image))]
	public class MenuImageChanger : MonoBehaviour
	{
		public Sprite Menu;
		public Sprite Game;

		private void Awake()
		{
			GetComponent<Image>().sprite = ((!Singleton<MenuManager>.Instance.InGameMenu) ? Menu : Game);
		}
	}
}
