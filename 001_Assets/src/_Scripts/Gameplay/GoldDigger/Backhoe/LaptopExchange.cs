/*
 * Declares a LaptopWindow subclass whose constructor, Start and Update are all empty.
 */
using UnityEngine.UI;
using UnityEngine;

namespace GoldDigger
{
    public class LaptopExchange : LaptopWindow
    {
        public LaptopExchange()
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
