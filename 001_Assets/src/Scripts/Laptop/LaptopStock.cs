/*
 * An empty laptop window that adds nothing to LaptopWindow.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	public class LaptopStock : LaptopWindow
	{
	}
}
