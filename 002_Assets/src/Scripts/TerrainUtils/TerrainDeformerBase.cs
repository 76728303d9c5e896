/*
 * Deforms a Unity terrain by reading and writing rectangular blocks of its heightmap and splat
 * (alpha) maps, clipping each block against the map edges so callers may pass areas that lie
 * partly off the map. Awake caches the map sizes and full backups, which OnDestroy and
 * OnApplicationQuit write back when RestoreOnExit is set. Height writes go through
 * SetHeightsDelayLOD, and one pending coroutine applies the deferred LOD update shortly after; the
 * nested rectangle classes share it through _isLaterWaiting. CalculateBox drives a wheel-shaped
 * imprint: it builds a rectangle from a hit point, converts it to heightmap samples, reads the
 * heights around it and carves them. Serialize and Deserialize save and restore whole maps as
 * binary strings when the save flags are on.
 */
using System.Collections;
using System.Collections.Generic;
using SaveSystem;
using UnityEngine;

namespace TerrainUtils
{
    public partial class TerrainDeformerBase : MonoBehaviour, ISerializableComponent
    {
        public Terrain myTerrain;

        public bool IsOwner;

        /// <summary>
        /// Threshold compared against height samples in UpdateAlphamap; samples above it get full
        /// weight on splat layer 0.
        /// </summary>
        [SerializeField]
        private float maxHeightToBlend = 100;

        /// <summary>
        /// Map dimensions in samples, cached in Awake and used as clipping limits by the area
        /// read/write helpers.
        /// </summary>
        protected int _heightmapWidth = 0;
        protected int _heightmapHeight = 0;
        protected int _alphamapWidth = 0;
        protected int _alphamapHeight = 0;
        /// <summary>
        /// Full-map copies taken in Awake; written back on destroy or quit when RestoreOnExit is
        /// true.
        /// </summary>
        protected float[,] _heightsBackup = null;
        protected float[,,] _alphasBackup = null;
        /// <summary>
        /// 3x3 smoothing weights that sum to 2.0, usable as the filter argument of SetAreaHeights,
        /// which divides by the sum of the weights it actually used.
        /// </summary>
        protected float[,] _filter = new float[,]
        {
            {0.1f,0.2f,0.1f},
            {0.2f,0.8f,0.2f},
            {0.1f,0.2f,0.1f}
        };
        protected TerrainData _terrainData;
        protected int _tAreaW;
        protected int _tAreaH;
        protected int _tAreaX;
        protected int _tAreaZ;
        protected int _oldtAreaW;
        protected int _oldtAreaH;
        protected int _oldtAreaX;
        protected int _oldtAreaZ;
        protected float[,] _heights;
        protected float[,,] _alphas;
        protected bool _heightsChanged;
        protected int _nAlphas = 0;
        protected float _objectivePct = 0;
        protected bool _UpdateAlphamaps = false;


        protected bool _ShouldSaveHeights;
        protected bool _ShouldSaveAlphas;
        protected float _addScale = 0;
        /// <summary>
        /// True while an ApllayTerrainLods coroutine is pending, so height writes made during its
        /// 0.05 s wait start no second coroutine.
        /// </summary>
        protected bool _isLaterWaiting = false;
        /// <summary>
        /// Given in world units; Awake divides it by the terrain height so it can be compared to
        /// normalized heightmap samples, e.g. 0.8 on a 600-unit-tall terrain becomes about 0.00133.
        /// </summary>
        public float EdgeHeightToSmooth = 0.8f;
        /// <summary>
        /// Per-sample flags sized [height, width] of the heightmap, allocated in Awake.
        /// </summary>
        public bool[,] TerrainDataMaskStatic;
        public bool[,] TerrainDataMaskDynamic;

        public bool RestoreOnExit;
        protected float[,] _loadedHeights;

        #region Unity lifecycle

        /// <summary>
        /// Must run before any other member that uses the cached sizes, backups or _terrainData;
        /// falls back to the Terrain on the same GameObject when myTerrain is not assigned.
        /// </summary>
        protected virtual void Awake()
        {

            if (myTerrain == null) { myTerrain = GetComponent<Terrain>(); }
            _heightmapWidth = myTerrain.terrainData.heightmapWidth;
            _heightmapHeight = myTerrain.terrainData.heightmapHeight;
            _alphamapWidth = myTerrain.terrainData.alphamapWidth;
            _alphamapHeight = myTerrain.terrainData.alphamapHeight;
            _heightsBackup = myTerrain.terrainData.GetHeights(0, 0, _heightmapWidth, _heightmapHeight);
            _alphasBackup = myTerrain.terrainData.GetAlphamaps(0, 0, _alphamapWidth, _alphamapHeight);
            _terrainData = myTerrain.terrainData;
            _nAlphas = _terrainData.alphamapLayers;
            TerrainDataMaskStatic = new bool[_heightmapHeight, _heightmapWidth];
            TerrainDataMaskDynamic = new bool[_heightmapHeight, _heightmapWidth];
            EdgeHeightToSmooth /= _terrainData.heightmapScale.y;
        }
        /// <summary>
        /// Moves one sample heights[yi, xi] (row yi, column xi) toward newdepth and returns the
        /// change. Lowering is capped at maxDepth and returns the positive amount removed; raising
        /// happens only with canGoUp, is capped at volume and returns the negative amount added.
        /// Example: height 0.5, newdepth 0.3, maxDepth 0.05 lowers the sample to 0.45 and returns
        /// 0.05; height 0.3, newdepth 0.5, canGoUp, volume 0.1 raises it to 0.4 and returns -0.1.
        /// An equal height returns 0 with no change.
        /// </summary>
        public float UpdateMaps(float[,] heights, int xi, int yi, float newdepth, ref bool heightsChanged, bool canGoUp = false, float volume = 0, float maxDepth = 1)
        {
            float ret = 0;
            if (newdepth < heights[yi, xi])
            {
                ret = heights[yi, xi] - newdepth;
                ret = Mathf.Min(maxDepth, ret);
                heights[yi, xi] -= ret;
                // Only lowering sets the flag; the raising branch leaves heightsChanged as it was.
                heightsChanged = true;

            }
            else if (canGoUp)
            {
                ret = newdepth - heights[yi, xi];
                // A volume of zero or less clamps the rise to 0, so nothing is added.
                ret = Mathf.Clamp(ret, 0f, volume);
                heights[yi, xi] += ret;
                return -ret; //negative value means terrain got some dirt
            }
            return ret;
        }
        /// <summary>
        /// Writes the Awake snapshots back over the whole height and splat maps when RestoreOnExit
        /// is set; OnDestroy does the same, so both paths may run.
        /// </summary>
        protected virtual void OnApplicationQuit()
        {
            if(RestoreOnExit)
            {
                myTerrain.terrainData.SetHeights(0, 0, _heightsBackup);
                myTerrain.terrainData.SetAlphamaps(0, 0, _alphasBackup);
            }
        }

        protected virtual void OnDestroy()
        {
            if (RestoreOnExit)
            {
                myTerrain.terrainData.SetHeights(0, 0, _heightsBackup);
                myTerrain.terrainData.SetAlphamaps(0, 0, _alphasBackup);

            }
        }

        #endregion

        #region Other functions
        /// <summary>
        /// forward and right act as half-extent vectors, so the corners are hitPoint ± forward ±
        /// right. The corners are converted to heightmap sample coordinates and grown by two edge
        /// lengths on every side, so a 1x1 box becomes 5x5. The grown box is then masked into the
        /// inner box (2) and the surrounding ring (1), filled with the current heights and carved
        /// by CalculateNewHeightsForWheel.
        /// </summary>
        internal void CalculateBox(Vector3 hitPoint, Vector3 forward, Vector3 right, float force, float halfsize)
        {
            Rectangle _wheelRect = new Rectangle(hitPoint, forward, right);
            BoxingRectangle _wheelRectA = _wheelRect.ConvertToTerrainCoordsBoxing(this);
            BoxingRectangle _wheelRectNew = _wheelRectA.CreateExpanded(2f);
            _wheelRectNew.ComputeRectMask(_wheelRectA);
            var curHeights = GetAreaHeights(_wheelRectNew);
            _wheelRectNew.HeightData = curHeights;
            // Converts the world half-size into normalized height units, the same units as the
            // heights and the converted Center.y.
            float halfsize2 = halfsize / _terrainData.heightmapScale.y;
            _wheelRectNew.CalculateNewHeightsForWheel(halfsize2, 0.1f);
            
        }
        /// <summary>
        /// Does nothing unless _UpdateAlphamaps is set. heights must cover at least h rows and w
        /// columns, indexed [row, column]. Layer 0 becomes 1 or 0 by comparing each sample to
        /// maxHeightToBlend, while the other layers keep the values read from the map.
        /// </summary>
        protected void UpdateAlphamap(int startX, int startY, int w, int h, float[,] heights)
        {
            if (!_UpdateAlphamaps) return;
            _alphas = GetAreaAlphas(startX, startY, w, h);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    _alphas[y, x, 0] = heights[y, x] > maxHeightToBlend ? 1f : 0f;
                }
            }
            SetAreaAlphas(startX, startY, w, h, _alphas);
        }
        /// <summary>
        /// Adds to the _heights buffer only for indices from 1 up to but excluding _tAreaW and
        /// _tAreaH; other coordinates are ignored.
        /// </summary>
        protected void AddHeight(int x, int z, float value)
        {
            if (x > 0 && z > 0 && x < _tAreaW && z < _tAreaH)
            {
                _heights[z, x] += value;
            }
        }
        protected float[,] GetAreaHeights(Rectangle rect)
        {
            return GetAreaHeights(rect.Minx, rect.Miny, rect.Sizex, rect.Sizey);
        }

        /// <summary>
        /// Returns a buffer of the requested size [h, w]. The part that lies on the map is filled
        /// with terrain heights at its matching offset, and the rest stays 0. A block entirely off
        /// the map returns all zeros without reading the terrain.
        /// </summary>
        protected float[,] GetAreaHeights(int x, int y, int w, int h)
        {
            float[,] final = new float[h, w];
            int clampedX = 0, clampedY = 0;
            if (!ClampSectionValues(ref x, ref w, _heightmapWidth, out clampedX))
                return final;
            if (!ClampSectionValues(ref y, ref h, _heightmapHeight, out clampedY))
                return final;
            var mapheights = _terrainData.GetHeights(x, y, w, h);
            var height = mapheights.GetLength(0);
            var width = mapheights.GetLength(1);
            for (var j = 0; j < height; j++)
            {
                for (var i = 0; i < width; i++)
                {
                    // clampedX and clampedY are zero or negative, so subtracting them shifts the
                    // data right or down: for x = -3, map column 0 lands in buffer column 3.
                    final[j - clampedY, i - clampedX] = mapheights[j, i];
                }
            }
            return final;
        }

        /// <summary>
        /// Inverse of GetAreaHeights: heights is laid out for the unclipped block, and only its
        /// on-map part is written. With a filter, each sample whose 3x3 neighborhood contains a
        /// jump larger than EdgeHeightToSmooth is replaced by the weighted average of that
        /// neighborhood, dropping rows and columns outside the block.
        /// </summary>
        protected void SetAreaHeights(int x, int y, int w, int h, float[,] heights, float[,] filter = null)
        {
            int clampedX = 0, clampedY = 0;
            if (!ClampSectionValues(ref x, ref w, _heightmapWidth, out clampedX))
                return;
            if (!ClampSectionValues(ref y, ref h, _heightmapHeight, out clampedY))
                return;
            float[,] final_heights = new float[h, w];
            for (var j = 0; j < h; j++)
            {
                for (var i = 0; i < w; i++)
                {
                    final_heights[j, i] = heights[j - clampedY, i - clampedX];
                }
            }
            if (filter != null)
            {
                float sum = 0;
                float count = 0;
                for (var j = 0; j < h; j++)
                {
                    for (var i = 0; i < w; i++)
                    {
                        sum = 0;
                        count = 0;
                        int stepj, stepi, endj, endi;
                        // At block edges the kernel is cut: row or column 0 skips the -1 neighbors
                        // and the last row or column skips the +1 neighbors, so the loops stay
                        // inside final_heights.
                        if (j == 0) stepj = 1;
                        else stepj = 0;
                        if (i == 0) stepi = 1;
                        else stepi = 0;



                        if (j == h - 1) endj = 2;
                        else endj = 3;
                        if (i == w - 1) endi = 2;
                        else endi = 3;
                        if (CheckSlope(stepj, stepi, endj, endi, j, i, final_heights))
                        {
                            for (int k = stepj; k < endj; k++)
                            {
                                for (int l = stepi; l < endi; l++)
                                {
                                    sum += final_heights[j + k - 1, i + l - 1] * filter[k, l];
                                    count += filter[k, l];
                                }
                            }
                            // count is the sum of the weights actually used, e.g. 1.3 at a corner
                            // with _filter (0.8 + 0.2 + 0.2 + 0.1) and 2.0 inside. Results are
                            // written back into final_heights during the scan, so later samples
                            // average neighbors that are already smoothed.
                            final_heights[j, i] = (sum) / count;
                        }
                    }
                }
            }
            // Defers the LOD rebuild; the coroutine below applies it once for all writes made
            // during its wait.
            _terrainData.SetHeightsDelayLOD(x, y, final_heights);
            final_heights = null;
            if (!_isLaterWaiting)
                StartCoroutine(ApllayTerrainLods());
        }

        /// <summary>
        /// Returns true if any neighbor in the given kernel window differs from the center sample
        /// [i, j] by more than EdgeHeightToSmooth; the center compared with itself gives 0 and
        /// never counts.
        /// </summary>
        private bool CheckSlope(int startk,int startl, int endk, int endl, int i, int j, float[,] toSet)
        {
            float sum = 0;
            for (int k = startk; k < endk; k++)
            {
                for (int l = startl; l < endl; l++)
                {
                    if (Mathf.Abs(toSet[i, j] - toSet[i + k - 1, j + l - 1]) > EdgeHeightToSmooth)
                    {
                        sum++;
                    }
                }
            }
            return sum > 0;
        }

        /// <summary>
        /// Waits 0.05 s, then applies every deferred heightmap change at once and clears the flag
        /// so the next write schedules a new run.
        /// </summary>
        protected IEnumerator ApllayTerrainLods()
        {
            _isLaterWaiting = true;
            yield return new WaitForSeconds(0.05f);
            myTerrain.ApplyDelayedHeightmapModification();
            _isLaterWaiting = false;
        }

        /// <summary>
        /// Same clipping and zero padding as GetAreaHeights, for all _nAlphas splat layers; the
        /// result is indexed [row, column, layer].
        /// </summary>
        protected float[,,] GetAreaAlphas(int x, int y, int w, int h)
        {
            float[,,] final = new float[h, w, _nAlphas];
            int clampedX = 0, clampedY = 0;
            if (!ClampSectionValues(ref x, ref w, _alphamapWidth, out clampedX))
                return final;
            if (!ClampSectionValues(ref y, ref h, _alphamapHeight, out clampedY))
                return final;
            var mapalphas = myTerrain.terrainData.GetAlphamaps(x, y, w, h);
            var height = mapalphas.GetLength(0);
            var width = mapalphas.GetLength(1);
            for (var j = 0; j < height; j++)
            {
                for (var i = 0; i < width; i++)
                {
                    for (var k = 0; k < _nAlphas; k++)
                    {
                        final[j - clampedY, i - clampedX, k] = mapalphas[j, i, k];
                    }
                }
            }
            return final;
        }

        /// <summary>
        /// Writes the on-map part of a block laid out like the result of GetAreaAlphas; alphas must
        /// have _nAlphas layers.
        /// </summary>
        protected void SetAreaAlphas(int x, int y, int w, int h, float[,,] alphas)
        {
            int clampedX = 0, clampedY = 0;
            if (!ClampSectionValues(ref x, ref w, _alphamapWidth, out clampedX))
                return;
            if (!ClampSectionValues(ref y, ref h, _alphamapHeight, out clampedY))
                return;
            float[,,] final_alphas = new float[h, w, _nAlphas];


            for (var j = 0; j < h; j++)
            {
                for (var i = 0; i < w; i++)
                {
                    for (var k = 0; k < _nAlphas; k++)
                    {
                        final_alphas[j, i, k] = alphas[j - clampedY, i - clampedX, k];
                    }
                }
            }
            _terrainData.SetAlphamaps(x, y, final_alphas);

        }

        /// <summary>
        /// Clips a one-dimensional span [position, position + size) to [0, maxSize) and returns
        /// false when nothing remains, that is when the span ends at or before 0 or starts at or
        /// after maxSize. A negative start moves to 0, shrinks size and reports the cut as a
        /// negative clamped value: position -3, size 10, maxSize 100 gives position 0, size 7,
        /// clamped -3. An overrun at the far end only shrinks size: position 95, size 10 gives size
        /// 5, clamped 0.
        /// </summary>
        protected bool ClampSectionValues(ref int position, ref int size, int maxSize, out int clamped)
        {
            clamped = 0;
            if (position < 0)
            {
                if (position + size <= 0)
                    return false;
                size += position;
                clamped = position;
                position = 0;
            }
            if (position + size > maxSize)
            {
                if (position >= maxSize)
                    return false;
                size = maxSize - position;
            }
            return true;
        }

        /// <summary>
        /// Converts a world point to heightmap sample units using only the terrain object's
        /// position as the offset, so its rotation is not taken into account.
        /// </summary>
        protected Vector3 GetRelativeTerrainPosition(Vector3 pos)
        {
            var pos2 = pos - myTerrain.gameObject.transform.position;
            Vector3 vector3;
            vector3.x = pos2.x / myTerrain.terrainData.heightmapScale.x;
            vector3.y = pos2.y / myTerrain.terrainData.heightmapScale.y;
            vector3.z = pos2.z / myTerrain.terrainData.heightmapScale.z;
            return vector3;
        }
        /// <summary>
        /// Inverse of GetRelativeTerrainPosition; looks up the Terrain component if myTerrain is
        /// unset, so it does not depend on Awake having run.
        /// </summary>
        protected Vector3 GetAbsoluteWorldPosition(Vector3 pos)
        {
            if (!myTerrain)
            {
                myTerrain = GetComponent<Terrain>();
            }
            Vector3 vector3;
            vector3.x = pos.x * myTerrain.terrainData.heightmapScale.x;
            vector3.y = pos.y * myTerrain.terrainData.heightmapScale.y;
            vector3.z = pos.z * myTerrain.terrainData.heightmapScale.z;
            var pos2 = vector3 + myTerrain.gameObject.transform.position;
            return pos2;
        }
        /// <summary>
        /// Converts a world length along x into a rounded count of heightmap samples: with 513
        /// samples over 1000 units, 10 units gives 5.13, which rounds to 5.
        /// </summary>
        protected int ScaleRelativeToTerrain(float value)
        {
            return Mathf.RoundToInt(value * (_heightmapWidth / myTerrain.terrainData.size.x));
        }

        /// <summary>
        /// Saves full-map copies only for the enabled flags, under the keys Heights and Alphas that
        /// Deserialize reads back.
        /// </summary>
        public virtual List<XmlKey> Serialize()
        {
            List<XmlKey> keys = new List<XmlKey>();

            if (_ShouldSaveHeights)
            {
                float[,] Alltheheights = myTerrain.terrainData.GetHeights(0, 0, _heightmapWidth, _heightmapHeight);
                keys.Add(new XmlKey("Heights", SaveSystem.Utils.SerializeToBinaryString(Alltheheights)));
            }
            if(_ShouldSaveAlphas)
            {
                float[,,] alltheAlphas = myTerrain.terrainData.GetAlphamaps(0, 0, _alphamapWidth, _alphamapHeight);
                keys.Add(new XmlKey("Alphas", SaveSystem.Utils.SerializeToBinaryString(alltheAlphas)));
            }

            return keys;
        }

        /// <summary>
        /// Absent keys leave the map as it is. Errors thrown by SetHeights or SetAlphamaps are
        /// logged and do not stop the rest, and Flush runs in every case to push the data to the
        /// terrain.
        /// </summary>
        public virtual void Deserialize(List<XmlKey> data)
        {
            XmlKey heightsXK;
            if (_ShouldSaveHeights)
            {
                heightsXK = data.GetXmlKey("Heights");
                if (heightsXK != null)
                {
                    // The loaded array is kept in _loadedHeights as well as applied.
                    _loadedHeights = SaveSystem.Utils.DeserializeFromBinaryString<float[,]>(heightsXK.GetString());
                    try
                    {

                        _terrainData.SetHeights(0, 0, _loadedHeights);
                    }
                    catch (System.Exception e)
                    {

                        Debug.Log(e);
                    }
                }
            }

            if (_ShouldSaveAlphas)
            {
                heightsXK = data.GetXmlKey("Alphas");
                if (heightsXK != null)
                {
                    float[,,] loadedAlphas = SaveSystem.Utils.DeserializeFromBinaryString<float[,,]>(heightsXK.GetString());
                    try
                    {

                        _terrainData.SetAlphamaps(0, 0, loadedAlphas);
                    }
                    catch (System.Exception e)
                    {

                        Debug.Log(e);
                    }
                }
            }
            myTerrain.Flush();
        }

        public virtual void AfterDeserialize()
        {
        }
        #endregion

        /// <summary>
        /// Converts a world point into heightmap sample coordinates through the inverse of the
        /// terrain transform, so the rotation and scale of the terrain object are respected; y
        /// becomes a normalized height.
        /// </summary>
        public Vector3 ConverCoordWorldToTerrain(Vector3 point)
        {
            Vector3 pos = myTerrain.transform.InverseTransformPoint(point);
            point.x = pos.x / _terrainData.heightmapScale.x;
            point.y = pos.y / _terrainData.heightmapScale.y;
            point.z = pos.z / _terrainData.heightmapScale.z;
            return point;
        }

        /// <summary>
        /// Maps a world point to splat-map texel coordinates on x and z; y is always 0.
        /// </summary>
        public Vector3 ConverCoordWorldToAlphas(Vector3 point)
        {
            Vector3 pos = myTerrain.transform.InverseTransformPoint(point);
            Vector3 ret = new Vector3((pos.x / _terrainData.size.x) * _terrainData.alphamapResolution, 0, (pos.z / _terrainData.size.z) * _terrainData.alphamapResolution); ;
            return ret;
        }
        public Vector3 ConverCoordAlphasToWorld(Vector2 point)
        {

            Vector3 v = new Vector3((point.x / _terrainData.alphamapResolution) * _terrainData.size.x, 0, (point.y / _terrainData.alphamapResolution) * _terrainData.size.z);
            return myTerrain.transform.TransformPoint(v);
        }
        /// <summary>
        /// Rescales heightmap coordinates to splat coordinates by the resolution ratio: with
        /// heightmapResolution 513 and alphamapResolution 1024, x 256.5 becomes 512. The returned y
        /// comes from the input z.
        /// </summary>
        public Vector2 ConverCoordTerrainToAlphas(Vector3 point)
        {
            Vector2 ret = new Vector2((point.x / _terrainData.heightmapResolution) * _terrainData.alphamapResolution, (point.z / _terrainData.heightmapResolution) * _terrainData.alphamapResolution);
            return ret;
        }
        public Vector2 ConverCoordAlphasToTerrain(Vector2 point)
        {
            Vector2 ret = new Vector2((point.x / _terrainData.alphamapResolution) * _terrainData.heightmapResolution, (point.y / _terrainData.alphamapResolution) * _terrainData.heightmapResolution);
            return ret;
        }

        /// <summary>
        /// Treats each component as a fraction (0 to 1) of the terrain size and returns the
        /// matching world point.
        /// </summary>
        public Vector3 ConvertNormalizedToWorld(Vector3 pos)
        {
            Vector3 newpos = new Vector3(pos.x * _terrainData.size.x, pos.y * _terrainData.size.y, pos.z * _terrainData.size.z);
            return myTerrain.transform.TransformPoint(newpos);
        }
    }
}
