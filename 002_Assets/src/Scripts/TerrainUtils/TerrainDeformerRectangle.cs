/*
 * Provides oriented rectangles in the XZ plane for the terrain deformer. Each stores four 3D
 * corners, their XZ projections and two edge vectors, and can test whether a point lies inside.
 * Rectangles are built in world space and then mapped corner by corner into heightmap or splat
 * coordinates, where the corners constructor also derives an integer bounding box. BoxingRectangle
 * adds per-sample masks over that box and a height buffer read from the terrain, and it carves or
 * smooths those heights before writing the buffer back through the terrain data of Parent and the
 * shared deferred LOD coroutine.
 */
using UnityEngine;

namespace TerrainUtils
{
    public partial class TerrainDeformerBase : MonoBehaviour
    {

        public class Rectangle
        {
            /// <summary>
            /// Deformer whose terrain data and LOD coroutine the BoxingRectangle write-back methods
            /// use; none of the constructors here assign it, so it must be set before
            /// SmoothSpikesForWheel or CalculateNewHeightsForWheel.
            /// </summary>
            public TerrainDeformerBase Parent;
            public Vector3 _a;
            public Vector3 _b;
            public Vector3 _c;
            public Vector3 _d;
            /// <summary>
            /// XZ projections of _a.._d, with world x going to x and world z going to y.
            /// </summary>
            public Vector2 p1;
            public Vector2 p2;
            public Vector2 p3;
            public Vector2 p4;
            /// <summary>
            /// Edge vectors meeting at p4 (p1 - p4 and p3 - p4); ContainsPoint and GetSize rely on
            /// them being adjacent sides.
            /// </summary>
            Vector2 p1_p4;
            Vector2 p3_p4;
            public Vector3 Center;
            public Vector3 DirX;
            public Vector3 DirY;
            protected float Area;
            protected const float debugLineDuration = 0.5f;

            /// <summary>
            /// Float bounding box of p1..p4 and its integer cover (floor of the minimum, ceiling of
            /// the maximum); only the corners constructor fills these fields.
            /// </summary>
            public float Minxf;
            public float Minyf;
            public float Maxxf;
            public float Maxyf;
            public float Sizexf;
            public float Sizeyf;
            public int Minx;
            public int Miny;
            public int Maxx;
            public int Maxy;
            public int Sizex;
            public int Sizey;

            public Rectangle()
            {

            }

            public Rectangle(Vector3 center, float width, float depth, Vector3 direction)
            {
                Init(center, width, depth, direction);
            }

            /// <summary>
            /// Corners are used as given, in order around the rectangle. The integer box always
            /// covers the float box, e.g. x from 2.3 to 5.1 gives Minx 2, Maxx 6, Sizex 4.
            /// </summary>
            public Rectangle(Vector3 center, Vector3 a, Vector3 b, Vector3 c, Vector3 d)
            {
                _a = a;
                _b = b;
                _c = c;
                _d = d;
                Center = center;
                p1.x = a.x;
                p1.y = a.z;
                p2.x = b.x;
                p2.y = b.z;
                p3.x = c.x;
                p3.y = c.z;
                p4.x = d.x;
                p4.y = d.z;
                p1_p4 = p1 - p4;
                p3_p4 = p3 - p4;
                float[] xv = { p1.x, p2.x, p3.x, p4.x };
                float[] yv = { p1.y, p2.y, p3.y, p4.y };
                Minxf = Mathf.Min(xv);
                Maxxf = Mathf.Max(xv);
                Minyf = Mathf.Min(yv);
                Maxyf = Mathf.Max(yv);
                Sizexf = Maxxf - Minxf;
                Sizeyf = Maxyf - Minyf;
                Minx = Mathf.FloorToInt(Minxf);
                Miny = Mathf.FloorToInt(Minyf);
                Maxx = Mathf.CeilToInt(Maxxf);
                Maxy = Mathf.CeilToInt(Maxyf);
                Sizex = Maxx - Minx;
                Sizey = Maxy - Miny;
            }

            public Rectangle(Vector3 center, Vector3 dirX, Vector3 dirY)
            {
                Init(center, dirX, dirY);
            }


            /// <summary>
            /// Builds a rectangle in heightmap-sample units from a box collider. Its world center
            /// (position plus the rotated local center) is offset by the terrain position and
            /// scaled. Its x and z sizes are converted to samples, widened by the offsets and
            /// halved, and the rectangle is oriented along the collider's forward.
            /// </summary>
            public Rectangle(TerrainDeformerBase deformer, BoxCollider collider, int widthOffset, int heightOffset)
            {
                var pos = collider.transform.position + (collider.transform.rotation * collider.center);
                var pos2 = deformer.GetRelativeTerrainPosition(pos);
                int width = deformer.ScaleRelativeToTerrain(collider.size.x) + widthOffset;
                int height = deformer.ScaleRelativeToTerrain(collider.size.z) + heightOffset;
                Init(pos2, width * 0.5f, height * 0.5f, collider.transform.forward);
            }

            /// <summary>
            /// Product of the two adjacent edge lengths, which is the XZ area for a true rectangle.
            /// </summary>
            public float GetSize()
            {
                return p1_p4.magnitude * p3_p4.magnitude;
            }
            public Vector2 GetL()
            {
                return new Vector2(p1_p4.magnitude, p3_p4.magnitude);
            }
            /// <summary>
            /// Returns the unit direction of the diagonal from p1 to p3 and, through steps, its
            /// length rounded to a whole count; e.g. a diagonal of length 7.6 gives 8 steps.
            /// </summary>
            public Vector2 GetStep(out int steps)
            {
                Vector2 difference = p3 - p1;
                var raw = difference.magnitude;
                steps = Mathf.RoundToInt(raw);
                return (difference / raw);
            }

            /// <summary>
            /// dirX and dirY are half-extent vectors, so the rectangle spans 2·dirX by 2·dirY
            /// around center; they are stored for Expand.
            /// </summary>
            public void Init(Vector3 center, Vector3 dirX, Vector3 dirY)
            {
                Center = center;
                DirX = dirX;
                DirY = dirY;
                _a = center - dirX - dirY;
                _b = center - dirX + dirY;
                _c = center + dirX + dirY;
                _d = center + dirX - dirY;
                p1.x = _a.x;
                p1.y = _a.z;
                p2.x = _b.x;
                p2.y = _b.z;
                p3.x = _c.x;
                p3.y = _c.z;
                p4.x = _d.x;
                p4.y = _d.z;
                p1_p4 = p1 - p4;
                p3_p4 = p3 - p4;
            }
            /// <summary>
            /// Rebuilds the corners from Center, DirX and DirY, which only Init(center, dirX, dirY)
            /// assigns, pushing each corner outward by the offsets of its two sides; the
            /// bounding-box fields are not recomputed.
            /// </summary>
            public void Expand(Vector3 dirXp, Vector3 dirXn, Vector3 dirYp, Vector3 dirYn)
            {
                _a = Center - DirX - DirY + dirXn + dirYn;
                _b = Center - DirX + DirY + dirXn + dirYp;
                _c = Center + DirX + DirY + dirXp + dirYp;
                _d = Center + DirX - DirY + dirXp + dirYn;
                p1.x = _a.x;
                p1.y = _a.z;
                p2.x = _b.x;
                p2.y = _b.z;
                p3.x = _c.x;
                p3.y = _c.z;
                p4.x = _d.x;
                p4.y = _d.z;
                p1_p4 = p1 - p4;
                p3_p4 = p3 - p4;
            }

            /// <summary>
            /// width and depth are half extents, along the side and along direction. The side
            /// vector is direction turned -90° about Y, e.g. direction (0, 0, 1) gives (-1, 0, 0).
            /// </summary>
            public void Init(Vector3 center, float width, float depth, Vector3 direction)
            {
                Center = center;
                Area = width * depth;
                var right = Quaternion.Euler(0, -90, 0) * direction;
                _a = center + right * width - direction * depth;
                _b = center + right * width + direction * depth;
                _c = center - right * width + direction * depth;
                _d = center - right * width - direction * depth;
                p1.x = _a.x;
                p1.y = _a.z;
                p2.x = _b.x;
                p2.y = _b.z;
                p3.x = _c.x;
                p3.y = _c.z;
                p4.x = _d.x;
                p4.y = _d.z;
                p1_p4 = p1 - p4;
                p3_p4 = p3 - p4;
            }
            /// <summary>
            /// Maps the center and every corner through the deformer and rebuilds the rectangle via
            /// the corners constructor, so the bounding box is computed in heightmap units; the
            /// Boxing and alpha variants below work the same way.
            /// </summary>
            public Rectangle ConvertToTerrainCoords(TerrainDeformerBase myTerrainDeformer)
            {
                var rectTerrainCoords = new Rectangle((myTerrainDeformer.ConverCoordWorldToTerrain(Center)),
                    (myTerrainDeformer.ConverCoordWorldToTerrain(_a)),
                    (myTerrainDeformer.ConverCoordWorldToTerrain(_b)),
                    (myTerrainDeformer.ConverCoordWorldToTerrain(_c)),
                    (myTerrainDeformer.ConverCoordWorldToTerrain(_d)));
                return rectTerrainCoords;
            }
            public BoxingRectangle ConvertToTerrainCoordsBoxing(TerrainDeformerBase myTerrainDeformer)
            {
                var rectTerrainCoords = new BoxingRectangle((myTerrainDeformer.ConverCoordWorldToTerrain(Center)),
                    (myTerrainDeformer.ConverCoordWorldToTerrain(_a)),
                    (myTerrainDeformer.ConverCoordWorldToTerrain(_b)),
                    (myTerrainDeformer.ConverCoordWorldToTerrain(_c)),
                    (myTerrainDeformer.ConverCoordWorldToTerrain(_d)));
                return rectTerrainCoords;
            }

            public Rectangle ConvertToAlphaCoords(TerrainDeformerBase myTerrainDeformer)
            {
                var rectTerrainCoords = new Rectangle((myTerrainDeformer.ConverCoordWorldToAlphas(Center)),
                    (myTerrainDeformer.ConverCoordWorldToAlphas(_a)),
                    (myTerrainDeformer.ConverCoordWorldToAlphas(_b)),
                    (myTerrainDeformer.ConverCoordWorldToAlphas(_c)),
                    (myTerrainDeformer.ConverCoordWorldToAlphas(_d)));
                return rectTerrainCoords;
            }

            /// <summary>
            /// Tests the point against the XZ projection: doubledOffsetFromCenter is twice the
            /// offset from the midpoint of diagonal p1–p3, and each pair of dot tests keeps its
            /// projection on one edge within ±|edge|², which means within half the edge. Boundaries
            /// count as inside. Example with p1 (0,0), p3 (2,2), p4 (2,0): point (1,1) gives offset
            /// (0,0) and passes, while point (3,1) gives (4,0), and Dot((-2,0), (2,0)) = -4 fails
            /// the &gt;= 0 test.
            /// </summary>
            public bool ContainsPoint(float x, float z)
            {
                Vector2 pf;
                pf.x = x;
                pf.y = z;
                var doubledOffsetFromCenter = (2.0f * pf - p1 - p3);


                return Vector2.Dot(p3_p4, doubledOffsetFromCenter - p3_p4) <= 0 &&
                Vector2.Dot(p3_p4, doubledOffsetFromCenter + p3_p4) >= 0 &&
                Vector2.Dot(p1_p4, doubledOffsetFromCenter - p1_p4) <= 0 &&
                Vector2.Dot(p1_p4, doubledOffsetFromCenter + p1_p4) >= 0;
            }

            public Vector3 GetCenter()
            {
                return Center;
            }

            public float GetArea()
            {
                return Area;
            }
            /// <summary>
            /// Draws only the edges a–b, b–d and d–a, in the rectangle's current coordinates, for
            /// debugLineDuration seconds.
            /// </summary>
            public void DrawDebug()
            {

                Debug.DrawLine(_a, _b, Color.red, debugLineDuration);
                Debug.DrawLine(_b, _d, Color.green, debugLineDuration);
                Debug.DrawLine(_d, _a, Color.blue, debugLineDuration);
            }

            /// <summary>
            /// Treats the corners as heightmap coordinates and converts them to world space before
            /// drawing all four edges without depth testing.
            /// </summary>
            public void DrawDebugWorld(TerrainDeformerBase myTerrainDeformer)
            {
                var a = myTerrainDeformer.GetAbsoluteWorldPosition(_a);
                var b = myTerrainDeformer.GetAbsoluteWorldPosition(_b);
                var c = myTerrainDeformer.GetAbsoluteWorldPosition(_c);
                var d = myTerrainDeformer.GetAbsoluteWorldPosition(_d);
                Debug.DrawLine(a, b, Color.red, debugLineDuration, false);
                Debug.DrawLine(b, c, Color.green, debugLineDuration, false);
                Debug.DrawLine(c, d, Color.yellow, debugLineDuration, false);
                Debug.DrawLine(d, a, Color.blue, debugLineDuration, false);
            }
        }

        public class BoxingRectangle : Rectangle
        {
            /// <summary>
            /// Per-sample masks indexed [x offset, y offset] from (Minx, Miny); _bmask holds 0
            /// outside, 1 inside this rectangle only, and 2 inside the smaller box passed to
            /// ComputeRectMask.
            /// </summary>
            protected bool[,] _mask;
            protected byte[,] _bmask;

            /// <summary>
            /// Heights for the bounding box, indexed [row, column] = [y offset, x offset], which is
            /// the transpose of the mask indexing; they are written back at (Minx, Miny).
            /// </summary>
            public float[,] HeightData;

            public Vector3 _dirX;
            public Vector3 _dirY;

            public BoxingRectangle() : base()
            {

            }
            public BoxingRectangle(Vector3 center, Vector3 a, Vector3 b, Vector3 c, Vector3 d) : base(center, a, b, c, d)
            {
            }

            /// <summary>
            /// Grows the rectangle by dist edge lengths on every side around the same Center, so
            /// dist 2 turns a 1x1 box into a 5x5 box; e.g. a (0,0), b (0,1), d (1,0) give corners
            /// (-2,-2), (-2,3), (3,3), (3,-2). It also stores the growth vectors in this instance's
            /// _dirX and _dirY.
            /// </summary>
            public BoxingRectangle CreateExpanded(float dist)
            {


                _dirX = (_d - _a) * dist;
                _dirY = (_b - _a) * dist;
                return new BoxingRectangle(Center,
                    _a - _dirY - _dirX,
                    _b + _dirY - _dirX,
                    _c + _dirY + _dirX,
                    _d + _dirX - _dirY);
            }

            public void ComputeRectMask()
            {
                _mask = new bool[Sizex, Sizey];
                for (var i = 0; i < Sizex; i++)
                {

                    for (var j = 0; j < Sizey; j++)
                    {
                        if (ContainsPoint(i + Minx, j + Miny))
                            _mask[i, j] = true;
                    }
                }
            }

            /// <summary>
            /// Must run before ForEachIf or CalculateNewHeightsForWheel, which read _bmask; where
            /// both rectangles contain a sample, the small box wins.
            /// </summary>
            public void ComputeRectMask(BoxingRectangle smallBox)
            {
                _bmask = new byte[Sizex, Sizey];
                for (var i = 0; i < Sizex; i++)
                {

                    for (var j = 0; j < Sizey; j++)
                    {
                        if (smallBox.ContainsPoint(i + Minx, j + Miny))
                            _bmask[i, j] = 2;
                        else if (ContainsPoint(i + Minx, j + Miny))
                            _bmask[i, j] = 1;
                    }
                }
            }

            /// <summary>
            /// Calls action(xOffset, yOffset) for each cell whose mask value equals mask.
            /// </summary>
            private void ForEachIf(int mask, System.Action<int, int> action)
            {
                for (int i = 0; i < Sizex; i++)
                {
                    for (int j = 0; j < Sizey; j++)
                    {
                        if (_bmask[i, j] == mask)
                            action.Invoke(i, j);
                    }
                }
            }

            /// <summary>
            /// Skips the outermost cells so the 3x3 window of Smooth stays inside HeightData.
            /// Samples inside terrainBoxRect whose height lies strictly between Center.y + radius2
            /// and Center.y + radius are eased toward their neighborhood average, and the buffer is
            /// written back only if at least one sample was eased.
            /// </summary>
            public void SmoothSpikesForWheel(BoxingRectangle terrainBoxRect, float radius, float radius2)
            {
                bool smoothed = false;
                for (var i = 1; i < Sizex - 1; i++)
                {

                    for (var j = 1; j < Sizey - 1; j++)
                    {
                        if (terrainBoxRect.ContainsPoint(i + Minx, j + Miny))
                        {
                            if (HeightData[j, i] > Center.y + radius2 && HeightData[j, i] < Center.y + radius)
                            {
                                Smooth(j, i);
                                smoothed = true;
                            }
                        }
                    }
                }
                if (smoothed)
                {

                    Parent._terrainData.SetHeightsDelayLOD(this.Minx, this.Miny, this.HeightData);
                    if (!Parent._isLaterWaiting)
                        Parent.StartCoroutine(Parent.ApllayTerrainLods());
                }
            }

            /// <summary>
            /// Moves one sample toward the plain mean of its 3x3 neighborhood by at most 2 world
            /// height units per second: with deltaTime 0.02 and heightmapScale.y 600, the step is
            /// about 0.0000667 in normalized height. Neighbors eased earlier in the same pass are
            /// read with their new values.
            /// </summary>
            private void Smooth(int iy, int ix)
            {
                float[] s = new float[9];
                int k = 0;
                float f = 0;
                for (int i = ix - 1; i < (ix + 2); i++)
                {
                    for (int j = iy - 1; j < (iy + 2); j++)
                    {
                        s[k] = HeightData[j, i];
                        f += HeightData[j, i];
                        k++;
                    }
                }
                HeightData[iy, ix] = Mathf.MoveTowards(HeightData[iy, ix], f / 9f, Time.deltaTime * 2f / Parent._terrainData.heightmapScale.y);
            }

            /// <summary>
            /// Carves the inner box (mask 2) toward Center.y - depth, lowering each sample by at
            /// most depth * 0.1 per call, so about ten calls reach full depth. It first compares
            /// mean heights: if the ring (mask 1) is higher than the inner box by more than depth *
            /// depthscale, it returns false and changes nothing. Otherwise it returns true, even
            /// when no sample moved.
            /// </summary>
            public bool CalculateNewHeightsForWheel(float depth, float depthscale = 0.1f)
            {
                float terrainVolume = 0;
                float newDepth = Center.y - depth;
                bool heightsChanged = false;
                float in_max = 0, in_sum = 0, out_min = 0, out_sum = 0;
                for (var i = 0; i < Sizex; i++)
                {
                    for (var j = 0; j < Sizey; j++)
                    {
                        if (_bmask[i, j] == 1)
                        {
                            in_sum += HeightData[j, i];
                            in_max++;
                        }
                        if (_bmask[i, j] == 2)
                        {
                            out_sum += HeightData[j, i];
                            out_min++;
                        }
                    }
                }
                // A region with no cells divides 0 by 0 and gives NaN; the comparison below is
                // then false and carving goes ahead.
                in_sum = in_sum / in_max;
                out_sum = out_sum / out_min;
                // Example: depth 0.01 and depthscale 0.1 give a threshold of 0.001; a ring mean of
                // 0.505 against an inner mean of 0.5 differs by 0.005, so the call returns false.
                if (((in_sum - out_sum) > (depth * depthscale)))
                    return false;
                // canGoUp is false, so UpdateMaps only lowers samples and terrainVolume sums the
                // positive amounts removed.
                ForEachIf(2, (int ix, int iy) =>
                    terrainVolume += Parent.UpdateMaps(
                    HeightData, ix, iy, newDepth, ref heightsChanged, false, terrainVolume, depth * 0.1f)
                 );

                if (heightsChanged)
                {
                    Parent._terrainData.SetHeightsDelayLOD(this.Minx, this.Miny, this.HeightData);
                    if (!Parent._isLaterWaiting)
                        Parent.StartCoroutine(Parent.ApllayTerrainLods());
                }
                return true;
            }
        }
    }
}
