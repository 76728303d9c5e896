/*
 * Tracks how many rope holders on this object and on the linked excavator are occupied, then sets
 * the tank's rigidbody mass and reports progress to MissionManager. Awake subscribes this object's
 * own holders and Start subscribes the excavator's, so every attach or detach on either side
 * reruns the same recount. A recount sets mass to 2000 if any own holder is empty. It then sets
 * mass to 200 if every excavator holder is filled or no excavator is linked, so that later check
 * wins.
 */
using System.Linq;
using UnityEngine;

namespace GoldDigger
{
    public class FuelTankQuest : MonoBehaviour
    {
        /// <summary>
        /// Static handle set in each Awake, so the last instance to wake is the one stored.
        /// </summary>
        public static FuelTankQuest questinstance = null;
        Holder[] _MyHolders;
        Holder[] _ExcavatorHolders;

        private Rigidbody _myRigid;

        public Koparka MyExcavator;

        // Use this for initialization
        void Awake()
        {
            questinstance = this;
            _MyHolders = GetComponentsInChildren<ShovelRopeHolder>();
            foreach (var item in _MyHolders)
            {
                item.OnAttach += CheckIsAttached;
                item.OnDetach += CheckIsAttached;
            }
            _myRigid= GetComponent<Rigidbody>();
        }

        void Start()
        {
            if (MyExcavator)
            {
                // Only excavator holders whose grandparent is named Hooks take part; other holders
                // on the excavator are ignored.
                _ExcavatorHolders = MyExcavator.GetComponentsInChildren<ShovelRopeHolder>().Where(d => d.transform.parent.parent.name == "Hooks").ToArray();
                foreach (var item in _ExcavatorHolders)
                {
                    item.OnAttach += CheckIsAttached;
                    item.OnDetach += CheckIsAttached;
                }
            }
        }

        private void CheckIsAttached()
        {
            bool bi = false;
            int myCount = 0;
            int excavatorCount = 0;
            foreach (var item in _MyHolders)
            {
                bi |= item.IsEmpty();
                if (!item.IsEmpty())
                {
                    myCount++;
                }
            }
            if (bi && _myRigid)
            {
                _myRigid.mass = 2000;
            }

            if (MyExcavator)
            {
                bool col = false;
                foreach (var item in _ExcavatorHolders)
                {
                    col |= item.IsEmpty();
                    if (!item.IsEmpty())
                    {
                        excavatorCount++;
                    }
                }
                if (!col && _myRigid)
                {
                    _myRigid.mass = 200;
                }
            }
            else if (_myRigid)
            {
                _myRigid.mass = 200;
            }
            // The reported stage is the smaller count: 3 own and 2 excavator holders filled raise
            // FuelTankConnected2, while 0 or more than 4 raise nothing.
            switch (Mathf.Min(myCount, excavatorCount))
            {
                case 1:
                    Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FuelTankConnected1, null);
                    break;
                case 2:
                    Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FuelTankConnected2, null);
                    break;
                case 3:
                    Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FuelTankConnected3, null);
                    break;
                case 4:
                    Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FuelTankConnected4, null);
                    break;
                default:
                    break;
            }
            // With no excavator linked this count stays 0, so every recount raises
            // RopesDisconnected.
            if (excavatorCount == 0)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.RopesDisconnected, null);
            }
        }

    }

}
