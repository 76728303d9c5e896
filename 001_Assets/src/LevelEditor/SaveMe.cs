/*
 * Caches this object's SellableObject component in Awake, then runs the base class's Awake.
 */
using UnityEngine;
using ParkingAmericaEngine;

namespace GoldDiggerS {
	public class SaveMe : SaveSystem.SaveMe {

        public SellableObject MysellableObject;
        public override void Awake()
        {
            MysellableObject = GetComponent<SellableObject>();
            base.Awake();
        }
    }
}
