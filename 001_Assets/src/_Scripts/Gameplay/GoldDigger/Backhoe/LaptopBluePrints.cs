/*
 * Declares a laptop window type that adds nothing to LaptopWindow: its constructor, Start and
 * Update are all empty.
 */
using UnityEngine.UI;
using UnityEngine;

namespace GoldDigger
{
	public class LaptopBluePrints : LaptopWindow
    {
        public LaptopBluePrints()
        {
        }
        void Start()
        {
        }

        
        void Update()
        {
        
        }
    }
}
