/*
 * Enables each DrawInstancedObjects only while a CullingGroup finds its terrain bounds visible and
 * within MaxTerrainDrawDistance of the main camera. Awake builds one sphere per component,
 * OnEnable registers the spheres, and CullingEvent toggles the component with the same index.
 */
using UnityEngine;
using TerrainUtils;

public class RootCullingGroups : MonoBehaviour
{
    BoundingSphere[] Spheres;
    public DrawInstancedObjects[] Draws;

    CullingGroup cg;
    public float MaxTerrainDrawDistance = 100;

    private void Reset()
    {
    }

    // Use this for initialization
    void Awake()
    {
        Draws = FindObjectsOfType<DrawInstancedObjects>();
        Spheres = new BoundingSphere[Draws.Length];
        for (int i = 0; i < Draws.Length; i++)
        {
            var pos = Draws[i].MyTerrainBounds.center;
            // Radius is the horizontal half-diagonal of the bounds; extents (300, 50, 400) give
            // 500, ignoring height.
            float radius = new Vector2(Draws[i].MyTerrainBounds.extents.x, Draws[i].MyTerrainBounds.extents.z).magnitude;

            Spheres[i] = new BoundingSphere(pos, radius);
        }

    }


    void OnEnable()
    {
        cg = new CullingGroup();
        // One distance band: currentDistance 0 means within MaxTerrainDrawDistance, 1 means beyond
        // it.
        cg.SetBoundingDistances(new float[] { MaxTerrainDrawDistance });
        cg.onStateChanged = CullingEvent;
        cg.SetBoundingSpheres(Spheres);
        cg.SetBoundingSphereCount(Spheres.Length);
        cg.targetCamera = Camera.main;
        cg.SetDistanceReferencePoint(Camera.main.transform);

    }
    private void OnDisable()
    {
        // Released on disable; OnEnable builds a new group on the next enable.
        cg.Dispose();
    }

    void CullingEvent(CullingGroupEvent sphere)
    {
        int i = sphere.index;
        if (Draws[i])
        {
            Draws[i].enabled = sphere.isVisible && sphere.currentDistance == 0;
        }

    }




    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        int i = 0;
        if (cg != null)
        {
            foreach (var trans in Spheres)
            {
                if (cg.IsVisible(i))
                {
                    Gizmos.DrawWireSphere(trans.position, trans.radius);
                }
                i++;
            }
        }
    }
}
