using UnityEngine;

namespace GoldDigger
{
	/// <summary>
	/// Window with no behaviour beyond LaptopWindow; Start and Update are empty.
	/// </summary>
	public class LaptopShop2 : LaptopWindow
	{

		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{

		}
	}
}
