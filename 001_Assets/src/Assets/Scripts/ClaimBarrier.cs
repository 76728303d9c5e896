/*
 * Each time this barrier becomes visible to a camera, it opens or closes. If the terrain digger
 * found under its parent reports ownership, the moving part turns -90° about Y and the collider is
 * switched off; otherwise both are reset so the barrier blocks.
 */
using UnityEngine;
namespace GoldDigger
{
    public class ClaimBarrier : MonoBehaviour
    {
        public GoldTerrainDigger MyTerrain;
        public Transform MyMovePart;
        public BoxCollider MyCollider;
        void Awake()
        {
            // The search covers the parent's whole subtree, inactive objects included, so the
            // digger may sit under any sibling.
            if (transform.parent != null && transform.parent.gameObject.GetComponentInChildren<GoldTerrainDigger>(true) != null)
            {
                MyTerrain = transform.parent.gameObject.GetComponentInChildren<GoldTerrainDigger>(true);
            }
        }
        void OnBecameVisible()
        {
            if (MyTerrain && MyTerrain.IsOwner)
            {
                MyMovePart.transform.localRotation = Quaternion.Euler(0, -90, 0);
                MyCollider.enabled = false;

               
            }
            else
            {
                MyMovePart.transform.localRotation = Quaternion.identity;
                MyCollider.enabled = true;
            }
        }
    }
}
