/*
 * Pairs a data value, or a lot descriptor, with the menu object that shows it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger {
    public class LaptopMenuItem<T> {
        public T MyData;
        public GameObject MyMenuItem; 
    }

    public class LaptopLotItem {
        public LotDescriptor MyLootInfo;
        public GameObject MyButton;
    }
}
