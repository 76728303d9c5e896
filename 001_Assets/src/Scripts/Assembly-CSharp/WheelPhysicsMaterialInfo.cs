using UnityEngine;

namespace GoldDigger {
	/// <summary>
	/// Tracks whether the wheel is touching terrain.
	/// </summary>
	public class WheelPhysicsMaterialInfo : MonoBehaviour {

		/// <summary>
		/// The index of the wheel.
		/// </summary>
		public int wheelIndex;
		/// <summary>
		/// Whether the wheel is touching terrain
		/// </summary>
		public bool TerrainCollide = false;

		// Called when the collider that is parented by this trigger collider is entering into a collition state
		void OnTriggerEnter(Collider col) {

            // Only objects with a TerrainCollider count. Leaving any terrain clears the flag, even
            // while another terrain still overlaps.
            if (col.gameObject.GetComponent<TerrainCollider>() != null)
                TerrainCollide = true;

            
		}

        void OnTriggerExit(Collider col)
        {
            if (col.gameObject.GetComponent<TerrainCollider>() != null)
                TerrainCollide = false;
        }
	}
}
