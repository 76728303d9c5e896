/*
 * Groups the power sockets under one generator. HavePower follows MyPower.IsWorking, and
 * DisableAll raises OnGeneratorDisable, which each socket answers by pressing stop.
 * IsKinematicRefresh freezes the rigidbody while any socket holds a plug. RefreshSockets
 * re-resolves every socket's consumer and label one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
    public class PowerGenerator : MonoBehaviour
    {
        public PowerStationController MyPower;
        
        public System.Action OnGeneratorDisable;

        public List<PowerGeneratorSocket> MySockets = new List<PowerGeneratorSocket>();

        private void Awake()
        {
            // Includes inactive children and appends to whatever the inspector list already holds.
            MySockets.AddRange(GetComponentsInChildren<PowerGeneratorSocket>(true));
        }

        public bool HavePower
        {
            get { return MyPower.IsWorking; }
        }

        public void DisableAll()
        {
            if (OnGeneratorDisable != null)
            {
                OnGeneratorDisable();
            }
        }

        public void IsKinematicRefresh()
        {
            // Any socket with an object in its holder is enough to make the body kinematic; only
            // all-empty sockets release it.
            if (MySockets.Exists(p => p.PluginHolder.ObjectInHolder != null))
            {
                GetComponent<Rigidbody>().isKinematic = true;
            }
            else
            {
                GetComponent<Rigidbody>().isKinematic = false;
            }
        }

        internal void RefreshSockets()
        {
            // The coroutine runs on the checkpoint manager singleton, so it does not depend on
            // this generator's GameObject being active.
            SaveSystem.Singleton<CheckPointManagerBase>.Instance.StartCoroutine(RefreshAfterFrame());
        }

        IEnumerator RefreshAfterFrame()
        {
            // Resumes on the next frame before refreshing.
            yield return null;
            foreach (var socket in MySockets)
            {
                // Consumer first: RefreshName reads MyConsumer and the connection type that
                // RefreshPowerConsumer sets.
                socket.RefreshPowerConsumer();
                socket.RefreshName();
            }
        }
    }
}
