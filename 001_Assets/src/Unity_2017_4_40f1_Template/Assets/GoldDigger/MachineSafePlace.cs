/*
 * Keeps a static registry of every started MachineSafePlace and picks the registered place closest
 * to a given transform, accepting only places whose type matches or is Any and whose box area is
 * free of colliders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;


    public class MachineSafePlace : MonoBehaviour {
        public static List<MachineSafePlace> Instances = new List<MachineSafePlace>();
        public MachineType MyMachineType;

        private void Start() {
            if (Instances == null) Instances = new List<MachineSafePlace>();
            Instances.Add(this);
        }

        private void OnDestroy() {
            if (Instances != null) Instances.Remove(this);
        }

        public static MachineSafePlace ReturnClosestPlace(Transform other, Bounds bounds, MachineType mtype) {
            if (Instances == null) return null;
            MachineSafePlace toReturn = null;
            float dist = System.Single.MaxValue;
            for (int i = 0; i < Instances.Count; i++) {
                if (Instances[i].MyMachineType != MachineType.Any && Instances[i].MyMachineType != mtype) continue;
                // The box is centred at the place offset by bounds.center, with half extents of
                // half bounds.extents, tested against the given layer mask with triggers ignored;
                // an occupied place is skipped.
                var box = Physics.CheckBox(Instances[i].transform.position + bounds.center, bounds.extents / 2, Quaternion.identity, -5, QueryTriggerInteraction.Ignore);
                if (box) continue;
                // Squared distance is enough to compare candidates.
                float dicMagnitude = (other.position - Instances[i].transform.position).sqrMagnitude;
                if (dicMagnitude < dist) {
                    toReturn = Instances[i];
                    dist = dicMagnitude;
                }
            }
            return toReturn;
        }
    }
