/*
 * When OnPicked runs, each RopeHolder child collected in Awake that holds a RopeConnectableType2
 * has it detached and then dropped.
 */
using UnityEngine;

namespace GoldDigger
{
    public class AttachedRopesController : MonoBehaviour
    {
        RopeHolder[] _MyHolders;

        private void Awake()
        {
            _MyHolders = GetComponentsInChildren<RopeHolder>();
        }

        void HolderAttach()
        {
        }

        void HolderDetach()
        {
        }

        void OnPicked()
        {
            foreach (RopeHolder holder in _MyHolders) {
                RopeConnectableType2 rh = holder.ObjectInHolder as RopeConnectableType2 ;
                if (rh != null)
                {
                    rh.Detach();
                    rh.Droped();
                }
            }
        }
    }
}
