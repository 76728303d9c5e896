/*
 * Digs into terrain. While this trigger stays inside a collider whose object has a Terrain tagged
 * "DynamicTerrain", ComputeNewHeights takes the closest points on that collider's bounds to start
 * and end. It converts them to heightmap samples and walks the samples between them. Each sample
 * above the two points' mean height is lowered, and alphamap layer 1 is painted over layer 0. Then
 * the patch is written back.
 */
using UnityEngine;

public class Kopanie : MonoBehaviour
{
    public Terrain teren;
    TerrainData tdata;
    public Transform start, end;
    Vector3 p1, p2;
    /// <summary>
    /// Lowered samples end this far below the dig depth.
    /// </summary>
    const float Epsilon = 0.0005f;

    Transform myTransform;
    float often;

    private Vector3 _oldPoint1;
    private Vector3 _oldPoint2;

    HingeJoint _joint;

    void Awake()
    {
        myTransform = transform;
        often = Time.time;
        _joint = GetComponentInChildren<HingeJoint>();
    }

    void ConverCoord(ref Vector3 point)
    {
        Vector3 relative = teren.transform.InverseTransformPoint(point);

        // Dividing by heightmapScale turns x and z into sample indices and y into a normalized 0–1
        // height, which matches what GetHeights returns.
        point.x = (relative.x / tdata.heightmapScale.x);
        point.y = (relative.y / tdata.heightmapScale.y);
        point.z = (relative.z / tdata.heightmapScale.z);
    }

    void ComputeNewHeights(Collider other)
    {
        tdata = teren.terrainData;

        p1 = start.position;
        p2 = end.position;

        Vector3 pointClosestToA = other.ClosestPointOnBounds(p1);
        Vector3 pointClosestToB = other.ClosestPointOnBounds(p2);

        ConverCoord(ref pointClosestToA);
        ConverCoord(ref pointClosestToB);

        // Skips all terrain work while both sample points are unchanged.
        if (pointClosestToA == _oldPoint1 && pointClosestToB == _oldPoint2)
        {
            return;
        }

        _oldPoint1 = pointClosestToA;
        _oldPoint2 = pointClosestToB;

        int x_0, x_1, y_0, y_1;
        float depth;
        x_0 = (int)pointClosestToA.x;
        x_1 = (int)pointClosestToB.x;
        y_0 = (int)pointClosestToA.z;
        y_1 = (int)pointClosestToB.z;
        // The dig depth is the mean normalized height of the two points.
        depth = (pointClosestToA.y + pointClosestToB.y) / 2f;

        int x_lenght = Mathf.Abs(x_1 - x_0);
        int y_lenght = Mathf.Abs(y_1 - y_0);

        int x_min = Mathf.Min(x_0, x_1);
        int y_min = Mathf.Min(y_0, y_1);

        // Reads a patch that spans both points, inclusive. Indices below are relative to x_min and
        // y_min.
        float[,] heigths2 = tdata.GetHeights(x_min, y_min, x_lenght + 1, y_lenght + 1);
        float[,,] alphamaps = tdata.GetAlphamaps(x_min, y_min, x_lenght + 1, y_lenght + 1);

        int maxLenght = Mathf.Max(x_lenght, y_lenght);

        // Per-step increments along the longer axis. From (10,5) to (14,7): maxLenght 4, xdiff 1,
        // zdiff 0.5.
        float xdiff = (float)(x_1 - x_0) / (float)maxLenght;
        float zdiff = (float)(y_1 - y_0) / (float)maxLenght;

        // When an increment is below 1, which includes negative values, the ceiling neighbour is
        // also dug so the line has no gaps. In the example, only z gets the extra cell.
        bool x_diff = xdiff < 1f ? true : false;
        bool z_diff = zdiff < 1f ? true : false;

        // A negative direction starts at the far end of the patch and counts down.
        float xi = xdiff > 0f ? 0 : x_lenght;
        float yi = zdiff > 0f ? 0 : y_lenght;

        // When both points fall in one cell, maxLenght is 0 and nothing is dug.
        for (int i = 0; i < maxLenght; i++)
        {
            int x_mmax = Mathf.FloorToInt(xi);
            int z_mmax = Mathf.FloorToInt(yi);

            UpdateMaps(heigths2, alphamaps, x_mmax, z_mmax, depth);

            if (x_diff)
            {
                UpdateMaps(heigths2, alphamaps, Mathf.CeilToInt(xi), z_mmax, depth);
            }

            if (z_diff)
            {
                UpdateMaps(heigths2, alphamaps, x_mmax, Mathf.CeilToInt(yi), depth);
            }

            xi += xdiff;
            yi += zdiff;
        }

        tdata.SetHeights(x_min, y_min, heigths2);

        tdata.SetAlphamaps(x_min, y_min, alphamaps);
    }

    private void UpdateMaps(float[,] heigths2, float[,,] alphamaps, int xi, int yi, float depth)
    {
        // The arrays are indexed [z, x]. Only samples above the depth are changed, so digging
        // never raises terrain. At least two alphamap layers are needed.
        if (depth < heigths2[yi, xi])
        {
            heigths2[yi, xi] = depth - Epsilon;
            alphamaps[yi, xi, 0] = 0f;
            alphamaps[yi, xi, 1] = 1f;
        }
    }

    void OnTriggerStay(Collider other)
    {
        // The entered collider's own object must carry the Terrain.
        teren = other.gameObject.GetComponent<Terrain>();

        if (teren == null || teren.tag != "DynamicTerrain")
            return;

        if (start == null || end == null)
            return;

        ComputeNewHeights(other);
    }

    void OnTriggerExit(Collider other)
    {
    }

    void FixedUpdate()
    {
    }
}
