using TerrainUtils;
using UnityEngine;

// A box under a machine (layer "NoColisions"): dirt dropped there must not raise the terrain
// inside the box. MyRect is the box's footprint in world coordinates.
[RequireComponent(typeof(BoxCollider))]
public class CantDigUnderMachine : MonoBehaviour
{
    public bool HasPreciseTerrainCuts = true;

    public TerrainDeformerBase.Rectangle MyRect
    {
        get
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box == null)
                return null;
            Transform t = box.transform;
            Vector3 scale = t.lossyScale;
            Vector3 dirX = t.right * (box.size.x * scale.x * 0.5f);
            Vector3 dirY = t.forward * (box.size.z * scale.z * 0.5f);
            return new TerrainDeformerBase.Rectangle(t.TransformPoint(box.center), dirX, dirY);
        }
    }
}
