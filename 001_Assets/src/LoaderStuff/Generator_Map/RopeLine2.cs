/*
 * Draws a rope as a tube through points taken from a PlayerRopeSpawner: its start object, each
 * rope segment object in order, and its end object. BuildRope adds a TubeRenderer child once, sets
 * the material tiling and, when segments exist, gives the tube its first points. LateUpdate then
 * copies the current positions into the tube's vertices every frame and flags a refresh.
 * LateUpdate reads the TubeRenderer that BuildRope adds.
 */
using GoldDigger;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class RopeLine2 : MonoBehaviour
{
    public PlayerRopeSpawner MyPlayerRopeSpawner;
    public Material material;

    public float ropeWidth = 0.5f;
    public Transform target;

    public float ropeDrag = 0.1f;
    public float ropeMass = 0.5f;
    public bool startRestrained = true;
    public bool endRestrained;
    public List<Vector3> joints;
    private int segments = 4;
    public int radialSegments = 6;
    public bool useMeshCollision = false;
    public GameObject tubeRenderer;

    public Vector3 swingAxis = new Vector3(0, 1, 0);
    public float swing1Limit = 20; // how far the rope can swing side to side
    private Vector3[] segmentPos; // Not being used
    private TubeRenderer line;
    private bool rope = false;
    public float lowTwistLimit;
    public float highTwistLimit;
    Vector3[] positions;
    /// <summary>
    /// Editor gizmos: a line and a midpoint sphere between this object and target, a green sphere
    /// at the start and a red one at target. Without a target, only the start sphere is drawn.
    /// </summary>
    void OnDrawGizmos()
    {
        if (target != null)
        {
            Gizmos.color = Color.yellow;

            Gizmos.DrawLine(transform.position, target.position);
            Gizmos.DrawWireSphere((transform.position + target.position) / 2, ropeWidth);


            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, ropeWidth);
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(target.position, ropeWidth);
        }
        else
        {
            Gizmos.color = Color.green;

            Gizmos.DrawWireSphere(transform.position, ropeWidth);


        }     
    }

    void Awake()
    {
    }

    void LateUpdate()
    {
        List<GameObject> gameObjects = MyPlayerRopeSpawner.RopeGameobjects;
        // Vertex 0 is the start, 1 to Count are the segments and the last is the end. For example,
        // 3 segments give 5 vertices with the end at index 4, matching the array size set in
        // BuildRope2.
        if (MyPlayerRopeSpawner.RopeGameobjects != null && MyPlayerRopeSpawner.RopeGameobjects.Count > 0 && line.vertices != null)
        {
            line.vertices[0].point = MyPlayerRopeSpawner._StartRope.transform.position;
            for (int i = 0; i < gameObjects.Count; i++)
            {
                line.vertices[i + 1].point = gameObjects[i].transform.position;
            }
            line.vertices[line.vertices.Length - 1].point = MyPlayerRopeSpawner._EndRope.transform.position;
            line.refresh = true;
        }

    }

    public void BuildRope()
    {
        if (tubeRenderer == null)
        {
            tubeRenderer = new GameObject("TubeRenderer_" + this.gameObject.name);
            tubeRenderer.transform.SetParent(this.transform);
            line = tubeRenderer.AddComponent<TubeRenderer>();
            line.useMeshCollision = useMeshCollision;


        }

        if (material != null)
        {
            // The texture repeats segments + 2 times along the tube, which is 6 with 4 segments,
            // and the bump map repeats the same when present.
            material.SetTextureScale("_MainTex", new Vector2(1, segments + 2));
            if (material.GetTexture("_BumpMap"))
            {
                material.SetTextureScale("_BumpMap", new Vector2(1, segments + 2));
            }

        }
        
        
        if (MyPlayerRopeSpawner.RopeGameobjects != null && MyPlayerRopeSpawner.RopeGameobjects.Count > 0)
        {
            BuildRope2();
        }

        rope = true;
      
    }
    void BuildRope2()
    {
        List<GameObject> gameObjects = MyPlayerRopeSpawner.RopeGameobjects;
        // Two extra slots hold the start and end points around the segment positions.
        positions = new Vector3[gameObjects.Count + 2];
        positions[0] = MyPlayerRopeSpawner._StartRope.transform.position;
        for (int i = 0;i < gameObjects.Count; i++)
        {
            positions[i + 1] = gameObjects[i].transform.position;

        }
        positions[gameObjects.Count + 1] = MyPlayerRopeSpawner._EndRope.transform.position;

        line.SetPoints(positions, ropeWidth, Color.white);
    }
    void FixedUpdate()
    {
    }
}
