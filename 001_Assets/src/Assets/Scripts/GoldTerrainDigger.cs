/*
 * Keeps a three-dimensional grid of gold amounts laid over a Unity terrain and ties it to the
 * height editing of the base terrain deformer. Awake sizes the grid, flags voxels that overlap
 * geological colliders and fills each voxel at or below the original surface with gold, then
 * applies optional smoothing and random noise. The dig, push, shovel and dirt-drop methods lower
 * or raise heightmap cells and move gold out of or back into the voxels they touch, so the
 * grid-based methods depend on the arrays and scales built in Awake. Update draws a debug gold
 * mesh built on a worker thread and keeps running totals. Serialize and Deserialize persist
 * soft-dirt depths, the gold grid, packed dirt-texture flags and drill samples, and
 * AfterDeserialize applies the stored grid only after the base load has finished.
 */
using UnityEngine;
using System.Collections;
using TerrainUtils;
using System;
using System.Collections.Generic;
using Assets.Scripts.Utils;
using Rewired;
using System.Linq;
using GoldDigger;
using System.Xml.Serialization;
using SaveSystem;


/// <summary>
/// Terrain deformer that also owns the gold grid; DigWithBox, TryMove and RandomizeTerrain refuse
/// to work unless CheckOwnership passes, while the lower-level height methods do not check it
/// themselves.
/// </summary>
[BalanceSheet]
public class GoldTerrainDigger : TerrainDeformer
{
    /// <summary>
    /// One floating debug label for gold removed or added; DrawTextCheat counts Lifetime down from
    /// 2 seconds, and ShowCheatTextGold keeps adding into the newest label while its Lifetime is
    /// still above 1.8, so changes within about 0.2 s share one label.
    /// </summary>
    private class ShowCheatGold
    {
        public TextMesh TMesh;
        public float Lifetime;
        public float Gold;
        public bool Add;
    }

    /// <summary>
    /// Voxel counts of the gold grid across the terrain's x and z; these and GeologicalDataResY
    /// must be set before Awake, which allocates the arrays. With the defaults the grid has 100 *
    /// 40 * 100 = 400,000 voxels, and every full-grid loop in this class walks all of them.
    /// </summary>
    public int GeologicalDataResXZ = 100;
    /// <summary>
    /// Number of vertical voxel layers; layer 0 is the bottom of the terrain volume and layer
    /// GeologicalDataResY - 1 the top.
    /// </summary>
    public int GeologicalDataResY = 40;
    /// <summary>
    /// Gold per unit of volume in ordinary voxels; CreateGoldVolumesForGeologicalMap multiplies it
    /// by the voxel volume, and DigWithBox uses it directly when there is no geological data or
    /// GoldEverywhere is on.
    /// </summary>
    [BalanceSheet(DefaultKey = "PARCELS_CLAIM1_BIGDENSITY")]
    public float GoldDensity = .1f;
    /// <summary>
    /// Gold per unit of volume in voxels flagged in IsGeologicalGoldData, used in place of
    /// GoldDensity there.
    /// </summary>
    [BalanceSheet(DefaultKey = "PARCELS_CLAIM1_BIGDENSITY_EXTRA")]
    public float GoldDensityExtra = 3f;
    /// <summary>
    /// DigWithBox reports dug volume times this value as the magnetite amount in the z component of
    /// its result.
    /// </summary>
    [BalanceSheet(DefaultKey = "PARCELS_CLAIM1_BIGMAGNETITE")]
    public float MagnetiteDensity = .1f;
    /// <summary>
    /// Index of the splat layer painted by both ChangeAlphas overloads and stored bit-packed by
    /// PackAlphas.
    /// </summary>
    public int SoftDirtLayer = 2;
    /// <summary>
    /// Splat layer whose weight CheckFrozen tests; any negative value turns that check off.
    /// </summary>
    public int FrozenTextureLayer = -1;
    /// <summary>
    /// _masks, _masksums, _invmasksums and _masksizelist are parallel lists filled in Awake, so one
    /// index selects a mask, its weight sum, the reciprocal of that sum and its edge size.
    /// </summary>
    private List<float[,]> _masks = new List<float[,]>();
    private List<float> _masksums = new List<float>();
    private List<float> _invmasksums = new List<float>();
    private List<int> _masksizelist = new List<int>();
    /// <summary>
    /// Gold amount stored per voxel, indexed [x, layer, z]; values are in density times volume
    /// units, so a voxel with GoldDensity 0.1 and volume 62.5 holds 6.25.
    /// </summary>
    private float[,,] GeologicalGoldData;
    /// <summary>
    /// True where a box around the voxel overlaps a collider on the GeologicalLayer, which selects
    /// GoldDensityExtra for that voxel.
    /// </summary>
    private bool[,,] IsGeologicalGoldData;
    /// <summary>
    /// Voxels per metre along each terrain-local axis; for a terrain 500 x 100 x 500 m with the
    /// default resolution this is (0.2, 0.4, 0.2).
    /// </summary>
    private Vector3 _goldDataScale;
    /// <summary>
    /// Size of one voxel in metres, the inverse of _goldDataScale; for the same terrain it is (5,
    /// 2.5, 5).
    /// </summary>
    private Vector3 _invgoldDataScale;
    public List<Mesh> _meshes;
    /// <summary>
    /// Volume of one voxel in cubic metres, 5 * 2.5 * 5 = 62.5 in that example; it converts
    /// densities to stored amounts and back.
    /// </summary>
    internal float _goldDataVolume;
    /// <summary>
    /// Debug voxel positions drawn by OnDrawGizmos; ShovelAddHeights clears both lists each time it
    /// runs.
    /// </summary>
    private List<Vector3> _lastGolds = new List<Vector3>();
    private List<Vector3> _lastGolds2 = new List<Vector3>();
    /// <summary>
    /// Active floating labels for removed gold; the next list holds labels for added gold, and
    /// Update advances both.
    /// </summary>
    private List<ShowCheatGold> _CheatTextList = new List<ShowCheatGold>();
    private List<ShowCheatGold> _CheatTextListAdd = new List<ShowCheatGold>();
    /// <summary>
    /// Columns sampled by CheckGold; saved one JSON entry per item by Serialize and rebuilt by
    /// Deserialize.
    /// </summary>
    internal List<GoldDrillData> GoldDrillPoints = new List<GoldDrillData>();
    /// <summary>
    /// Horizontal smoothing radius in metres; Awake and Start convert it to a whole number of
    /// voxels.
    /// </summary>
    [BalanceSheet(DefaultKey = "PARCELS_CLAIM1_SMOOTH_GOLD_RANGE")]
    public float SmoothGoldRange;
    /// <summary>
    /// Truncated voxel radius, for example 12 m * 0.2 voxels per metre = 2.4, which becomes 2; zero
    /// skips smoothing entirely.
    /// </summary>
    private int _smoothGoldRangeInVoxel;
    /// <summary>
    /// Each of these two flags lets its hint show only once for the lifetime of this component.
    /// </summary>
    private bool ShowRipperMessageOnce = false;
    private bool ShowOwnerOnlyOnce;
    /// <summary>
    /// Per heightmap sample, the normalized height down to which the ground has been loosened; it
    /// starts as the original heights and the UpdateSoftDirt overloads only ever lower it. When
    /// digOnlySoft is set, digging may not go below it.
    /// </summary>
    private float[,] _softDirt;
    /// <summary>
    /// Layer index and masks resolved in Awake; the geological mask drives CreateGoldMap, the
    /// static-geometry mask the drill raycast in CheckGold.
    /// </summary>
    private int _geologicalLayerId;
    private int _geologicalLayerMask;
    private int _staticGeometryMask;
    /// <summary>
    /// Set whenever gold changes or the display range changes; Update starts a mesh rebuild only
    /// when it is set.
    /// </summary>
    private bool _refreshGoldMesh;
    /// <summary>
    /// Last voxel written by SetGoldDensity, drawn as a yellow gizmo sphere.
    /// </summary>
    private Vector3 _lastGold;
    /// <summary>
    /// Material used by Update to draw the gold meshes; Awake creates a half-transparent yellow one
    /// when none is assigned.
    /// </summary>
    public Material def;
    public Shader DebugGold;
    /// <summary>
    /// Whether the terrain has a geological collider child; without it the grid stays empty and
    /// DigWithBox falls back to a flat gold density.
    /// </summary>
    private bool _hasGeologicalData;
    /// <summary>
    /// Sum of every voxel; Update recomputes it only while ShowGoldAreas is on.
    /// </summary>
    public float TotalGold;
    /// <summary>
    /// Running terrain volume in normalized height units: lowered by ComputeNewHeights2 for each
    /// cut and raised by AddVolumeDirt for each drop.
    /// </summary>
    public float VolumeCounter;
    private Vector3 p1;
    private Vector3 p2;
    private Vector3 _oldPoint1;
    private Vector3 _oldPoint2;
    /// <summary>
    /// Dot product of the tool's movement since the previous call with its forward or up axis; a
    /// negative value means it moved backwards and no work is done.
    /// </summary>
    public float DigAngle;
    /// <summary>
    /// Last rectangles used for digging and heaping, kept for OnDrawGizmos.
    /// </summary>
    private Rectangle myRect;
    private Rectangle myRectTerrain;
    private Rectangle myRect2;
    /// <summary>
    /// Volume cut by the last dig; TryPush also spends it as the budget left to deposit in front of
    /// the blade.
    /// </summary>
    private float _terrainVolume4Heap;
    /// <summary>
    /// Previous blade centres for CheckFrozen and RandomizeTerrain respectively, used to detect a
    /// stationary blade and the direction of movement.
    /// </summary>
    private Vector3 _lastpos2;
    private Vector3 _lastpos3;
    /// <summary>
    /// When true, Serialize leaves the gold grid out of the save.
    /// </summary>
    public bool IsSmall;
    /// <summary>
    /// Parsed from the last two characters of the object name in Awake, so a name ending in "07"
    /// gives 7; if those characters are not a number, TryParse leaves it 0.
    /// </summary>
    public int AllotmentID;
    /// <summary>
    /// Largest voxel value seen after noise in SetDefaultGold; it is only ever raised through
    /// Mathf.Max.
    /// </summary>
    internal float _GoldMaxVoxelValue;
    /// <summary>
    /// Each of these keys is marked XmlIgnore, so XmlSerializer skips them.
    /// </summary>
    [BalanceSheetPropertyDrawerKey]
    [XmlIgnore]
    public string GoldDensityPropertyDrawerKey;
    [BalanceSheetPropertyDrawerKey]
    [XmlIgnore]
    public string GoldDensityExtraPropertyDrawerKey;
    [BalanceSheetPropertyDrawerKey]
    [XmlIgnore]
    public string MagnetiteDensityPropertyDrawerKey;
    [BalanceSheetPropertyDrawerKey]
    [XmlIgnore]
    public string SmoothGoldRangePropertyDrawerKey;
    private int TotalDrills;
    /// <summary>
    /// World heights of the top and bottom voxel layers; Awake sets them only when geological data
    /// exists.
    /// </summary>
    public float TopGoldPos;
    public float BottomGoldPos;
    /// <summary>
    /// Centre and radius of the last dirt drop in AddVolumeDirt, used for the machine overlap query
    /// and drawn as a gizmo.
    /// </summary>
    public Vector3 SpherePos
    {
        get; private set;
    }
    public float SphereRadius
    {
        get; private set;
    }

    /// <summary>
    /// Projector marking the 4x4-voxel square of the last drill; SetProjectorSquare sets the flag
    /// and Update applies it.
    /// </summary>
    public Projector PProjectorSquare;
    public bool PProjectorSquareActive;
    /// <summary>
    /// Non-null while a worker-thread mesh build is pending; UpdateGoldMeshOnThread will not start
    /// a second build until CheckIfMeshDone clears it.
    /// </summary>
    private Coroutine _meshCorountine;
    private MarchingCubesThread _mct;
    /// <summary>
    /// Accumulates, over every ShovelAddHeights call, the dug volume minus the volume actually
    /// placed on the heap.
    /// </summary>
    public float RoznicaWTer;
    /// <summary>
    /// Frame countdown that limits the rebuild check in Update to one frame in five.
    /// </summary>
    private int _notToOften;
    /// <summary>
    /// First TotalGold seen by Update; GoldTaken is measured against it.
    /// </summary>
    private float GoldMax;
    public float GoldTaken;
    /// <summary>
    /// Raycast result reused by CheckGold to record the depth of a drill.
    /// </summary>
    private RaycastHit Hit;
    /// <summary>
    /// The grid arrays and layer ids are set up before base.Awake, and everything that reads the
    /// terrain, heightmap sizes or backup heights comes after it because those are prepared by the
    /// base class.
    /// </summary>
    protected override  void Awake()
    {
        GeologicalGoldData = new float[GeologicalDataResXZ, GeologicalDataResY, GeologicalDataResXZ];
        IsGeologicalGoldData = new bool[GeologicalDataResXZ, GeologicalDataResY, GeologicalDataResXZ];
        RestoreOnExit = true;
        _geologicalLayerId = LayerMask.NameToLayer("GeologicalLayer");
        _geologicalLayerMask = LayerMask.GetMask("GeologicalLayer");
        _staticGeometryMask = LayerMask.GetMask("StaticGeometry");
        base.Awake();
        // Reciprocal of one heightmap cell's volume in x, z and height scale; it converts cubic
        // metres to normalized height on a single cell. With a cell of 2 x 2 m and a 600 m height
        // scale it is 1/2400, so 1 m³ raises one cell by about 0.000417.
        _addScale = 1f / (myTerrain.terrainData.heightmapScale.x * myTerrain.terrainData.heightmapScale.z * myTerrain.terrainData.heightmapScale.y);
        // Builds masks of edge 3, 5, 7, 9, 11, 13 and 15, seven entries in all, so a mask always
        // has a centre cell.
        for (int i = 3; i <= 15; i += 2)
        {
            float masksum;
            float invmasksum;
            float[,] gaussMask = ComputeGaussMask(i, out masksum, out invmasksum);
            _masks.Add(gaussMask);
            _masksums.Add(masksum);
            _invmasksums.Add(invmasksum);
            _masksizelist.Add(i);
        }

        // Derives the voxel size, its volume and the inverse scale from the terrain size and grid
        // resolution; the traced numbers are in the field comments above.
        _invgoldDataScale = Vector3.Scale(_terrainData.size, new Vector3(1f / GeologicalDataResXZ, 1f / GeologicalDataResY, 1f / GeologicalDataResXZ));
        _goldDataVolume = _invgoldDataScale.x * _invgoldDataScale.y * _invgoldDataScale.z;
        _goldDataScale = new Vector3(GeologicalDataResXZ / _terrainData.size.x, GeologicalDataResY / _terrainData.size.y, GeologicalDataResXZ / _terrainData.size.z);
        // Soft dirt starts equal to the original surface, so nothing is loosened until a dig
        // lowers it.
        _softDirt = new float[_heightmapWidth, _heightmapHeight];
        for (int i = 0; i < _heightmapWidth; i++)
            for (int j = 0; j < _heightmapWidth; j++)
            {
                _softDirt[i, j] = _heightsBackup[i, j];
            }

        // With no material assigned, tries the custom debug shader, then a stock transparent one,
        // and tints the material semi-transparent yellow.
        if (def == null)
        {
            DebugGold = Shader.Find("Custom/DebugGold");
            if (DebugGold == null)
            {
                DebugGold = Shader.Find("Unlit/Transparent");
            }
            if(DebugGold)
                def = new Material(DebugGold);
            if (def)
            {
                var color = Color.yellow;
                color.a = .5f;
                def.SetColor("_Color", color);
            }
        }
        // The order matters: the collider check decides whether any grid work runs, CreateGoldMap
        // must flag voxels before SetDefaultGold reads those flags, and the smoothing radius must
        // be known before SetDefaultGold uses it.
        _hasGeologicalData = HasGeologicalColliders();
        SetDefaultGoldMap();
        _smoothGoldRangeInVoxel = (int)(SmoothGoldRange  * _goldDataScale.x);
        SetDefaultGold();
        _meshes = new List<Mesh>();
        _refreshGoldMesh = true;
        // Any change of the display range only marks the mesh for rebuild.
        SROptions.Current.OnRangeChange += OnRangeChange;
        int.TryParse(name.Substring(name.Length - 2), out AllotmentID);
        if (_hasGeologicalData)
        {
            TopGoldPos = ConverGoldCoordToWorld(new Vector3(0f, GeologicalDataResY - 1, 0f)).y;
            BottomGoldPos = ConverGoldCoordToWorld(new Vector3(0f, 0f, 0f)).y;
        }
    }

    /// <summary>
    /// Snaps the drilled column to the corner of its 4x4 voxel block and centres the projector on
    /// it. For point (13, 22) the corner is (12, 20) and the centre voxel (14, 22); the height is
    /// the hit height plus 5. The orthographic size size.x / 50 is half of a 4-voxel block when the
    /// grid is 100 voxels wide, since a block is size.x / 25.
    /// </summary>
    internal void SetProjectorSquare(GoldDrillData lastgoldhit)
    {
        if (PProjectorSquare == null)
            return;
        if (lastgoldhit == null)
        {
            PProjectorSquareActive = false;
        }
        else
        {
            IntVector2 rounded = lastgoldhit.Point;
            rounded.x = (rounded.x / 4) * 4;
            rounded.y = (rounded.y / 4) * 4;
            Vector3 position = ConverGoldCoordToWorld(new Vector3(rounded.x + 2, 0f, rounded.y + 2));
            position.y = lastgoldhit.HitY + 5f;
            PProjectorSquare.orthographicSize = myTerrain.terrainData.size.x / 50f;
            PProjectorSquare.transform.position = position;
            PProjectorSquareActive = true;
        }
    }

    /// <summary>
    /// Runs one physics box query per voxel, 400,000 at default resolution, so it belongs in
    /// initialisation only.
    /// </summary>
    private void SetDefaultGoldMap()
    {
        if (_hasGeologicalData)
        {
            for (var i = 0; i < GeologicalDataResXZ; i++)
                for (var j = 0; j < GeologicalDataResY; j++)
                    for (var k = 0; k < GeologicalDataResXZ; k++)
                        CreateGoldMap(i, j, k);
        }
    }

    /// <summary>
    /// Three passes over the grid: base amounts from the surface height, optional horizontal
    /// smoothing, then noise with a running maximum. With fromsave the surface comes from the
    /// loaded heights rather than the original ones, so already-dug ground gets no gold.
    /// </summary>
    private void SetDefaultGold(bool fromsave = false)
    {
        if (_hasGeologicalData)
        {
            for (var i = 0; i < GeologicalDataResXZ; i++)
                for (var j = 0; j < GeologicalDataResY; j++)
                    for (var k = 0; k < GeologicalDataResXZ; k++)
                        GeologicalGoldData[i, j, k] = CreateGoldVolumesForGeologicalMap(i, j, k,fromsave);
            if (_smoothGoldRangeInVoxel > 0)
            {
                for (var i = 0; i < GeologicalDataResXZ; i++)
                    for (var j = 0; j < GeologicalDataResY; j++)
                        for (var k = 0; k < GeologicalDataResXZ; k++)
                            SmoothVoxels(i,j,k);
            }
                
            for (var i = 0; i < GeologicalDataResXZ; i++)
                for (var j = 0; j < GeologicalDataResY; j++)
                    for (var k = 0; k < GeologicalDataResXZ; k++)
                    {
                        RandomizeVoxels(i, j, k);
                        _GoldMaxVoxelValue = Mathf.Max(_GoldMaxVoxelValue,GeologicalGoldData[i, j, k]);
                    }
        }
    }

    /// <summary>
    /// For layer j, averages the positive voxels in the x/z neighbourhood around (i, k) clamped to
    /// the grid, then writes that mean back into those same voxels. Empty voxels stay zero, so air
    /// above the surface gets no gold. The pass works in place, so later voxels average values that
    /// earlier calls already changed.
    /// </summary>
    private void SmoothVoxels(int i, int j, int k)
    {
        int xmin = Mathf.Clamp(i - _smoothGoldRangeInVoxel, 0, GeologicalDataResXZ - 1);
        int xmax = Mathf.Clamp(i + _smoothGoldRangeInVoxel, 0, GeologicalDataResXZ - 1);
        int zmin = Mathf.Clamp(k - _smoothGoldRangeInVoxel, 0, GeologicalDataResXZ - 1);
        int zmax = Mathf.Clamp(k + _smoothGoldRangeInVoxel, 0, GeologicalDataResXZ - 1);
        float count = 0;
        float sum = 0;
        for (int x = xmin; x <= xmax; x++)
            for (int z = zmin; z < zmax; z++)
            {
                if (GeologicalGoldData[x,j,z] > 0)
                {
                    sum += GeologicalGoldData[x, j, z];
                    count++;
                }
            }
        float meanVolume = sum / count;
        for (int x = xmin; x <= xmax; x++)
            for (int z = zmin; z < zmax; z++)
            {
                if (GeologicalGoldData[x, j, z] > 0)
                {
                    GeologicalGoldData[x,j,z]  = meanVolume;
                }
            }
    }

    //**
    // * Listener on gizmo Range Change
    // */
    private void OnRangeChange()
    {
        _refreshGoldMesh = true;
    }
    //**
    // * Find Geological Transform
    // */
    private Transform FindGeologicalLayerTransform()
    {
        foreach (Transform child in myTerrain.transform)
        {
            if (child.gameObject.layer == _geologicalLayerId)
            {
                return child;
            }
        }
        return null;
    }
    //**
    // * Check if has geological information
    // */
    private bool HasGeologicalColliders()
    {
        var go = FindGeologicalLayerTransform();

        if (go)
        {
            var colliders = go.gameObject.GetComponent<Collider>();
            
            return (colliders != null);
        }
        return false;
    }

    private void UpdateGoldMesh2()
    {
        _refreshGoldMesh = false;
    }

    /// <summary>
    /// Starts a marching-cubes build on a new thread with thresholds converted from densities to
    /// stored amounts by the voxel volume, and starts a coroutine that waits for the result. It
    /// returns at once while a build is pending or when there is no grid.
    /// </summary>
    private void UpdateGoldMeshOnThread()
    {
        if (_meshCorountine != null)
            return;
        if(!_hasGeologicalData)
            return;
        _mct = new MarchingCubesThread(GeologicalGoldData);
        _mct.Target = SROptions.Current.RangeMin * _goldDataVolume;
        _mct.TargetMax = SROptions.Current.RangeMax * (_goldDataVolume);
        var th = new System.Threading.Thread(_mct.ThreadProc);
        Debug.Log("Thread start");
        th.Start();
        _meshCorountine = StartCoroutine(CheckIfMeshDone());
    }

    /// <summary>
    /// Copies the worker's sub-meshes into _meshes, reusing existing Mesh objects and adding new
    /// ones when needed. Surplus meshes are destroyed from the end so RemoveAt indices stay valid:
    /// with 3 old meshes and 2 new parts, meshes 0 and 1 are refilled and mesh 2 is destroyed.
    /// Clearing the handles at the end allows the next build.
    /// </summary>
    private IEnumerator CheckIfMeshDone()
    {
        yield return new UnityEngine.WaitUntil(()=> _mct.Ready);
        Debug.Log("Thread end");
        int i = 0;
        for (i = 0; i < _mct.multi_verts.Count; i++)
        {
            Mesh mesh1;
            if(i>=_meshes.Count)
            {
                mesh1 = new Mesh();
                mesh1.MarkDynamic();
                _meshes.Add(mesh1);
            } else
            {
                mesh1 = _meshes[i];
                mesh1.Clear();
            }
            mesh1.vertices = _mct.multi_verts[i].ToArray();
            mesh1.triangles = _mct.multi_index[i].ToArray();
        }

        for (int j = _meshes.Count - 1; j >= i; j--)
        {
            Destroy(_meshes[j]);
            _meshes.RemoveAt(j);
        }
        _refreshGoldMesh = false;
        _meshCorountine = null;
        _mct = null;
    }
    /// <summary>
    /// Recomputes the smoothing radius in voxels and sets the lower display threshold to the mean
    /// of the two densities, for example (0.1 + 3) / 2 = 1.55.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        _smoothGoldRangeInVoxel = (int)(SmoothGoldRange  * _goldDataScale.x);
        SROptions.Current.RangeMin = (GoldDensity + GoldDensityExtra) * .5f;

    }

    /// <summary>
    /// Creates the gold in every big voxel
    /// </summary>
    private float CreateGoldVolumesForGeologicalMap(int i, int j, int k,bool fromsave = false)
    {
        var tc = ConverGoldToTerrain(new Vector3(i, j, k));
        var center = ConverGoldCoordToWorld(new Vector3(i, j, k));
        int y = (int)tc.z;
        int x = (int)tc.x;
        if (y >= _heightmapWidth || y < 0 || x >= _heightmapHeight || x < 0)
            return 0;
        float surface = 1;
        if (fromsave)
        {
            surface = _loadedHeights[(int)tc.z, (int)tc.x];
        } else
        {
            surface = _heightsBackup[(int)tc.z, (int)tc.x];
        }
        if (surface >= tc.y)
        {
            if (IsGeologicalGoldData[i, j, k])
            {
                return GoldDensityExtra * _goldDataVolume;
            }
            else
            {
                return GoldDensity * _goldDataVolume;
            }
        } else
        {
            return 0;
        }
    }
    /// <summary>
    /// Creates noise in every small voxel
    /// </summary>
    private void RandomizeVoxels(int i, int j, int k)
    {
        GeologicalGoldData[i, j, k] += UnityEngine.Random.Range(-.2f, .2f) * GeologicalGoldData[i, j, k];
    }

    /// <summary>
    /// Marks the voxel as geological when a box overlaps the geological mask. The half extents
    /// equal one full voxel size, so the tested box spans one voxel on each side of the voxel's
    /// grid point.
    /// </summary>
    private void CreateGoldMap(int i, int j, int k)
    {
        var tc = ConverGoldToTerrain(new Vector3(i, j, k));
        var center = ConverGoldCoordToWorld(new Vector3(i, j, k));
        int y = (int)tc.z;
        int x = (int)tc.x;
        if (y >= _heightmapWidth || y < 0 || x >= _heightmapHeight || x < 0)
            return;
        var collider = Physics.CheckBox(center, _invgoldDataScale, Quaternion.identity, _geologicalLayerMask);
        if (collider)
        {   
                IsGeologicalGoldData[i, j, k] = true;
        } else
        {
            IsGeologicalGoldData[i, j, k] = false;
        }
    }

    /**
     *  Generate mask for gaussian smoothing
     */
    public float[,] ComputeGaussMask(int maskSize, out float masksum, out float invmasksum)
    {
        float[,] retval = new float[maskSize, maskSize];
        int half = maskSize / 2;
        Vector2 half2 = new Vector2(half, half);
        masksum = 0;
        for (int i = 0; i < maskSize; i++)
            for (int j = 0; j < maskSize; j++)
            {
                Vector2 pair = new Vector2(i, j);
                float distance = (pair - half2).magnitude / half2.magnitude;
                retval[i, j] = Nrand.Normdist(distance * 2f);
                masksum += retval[i, j];
            }
        invmasksum = 1f / masksum;
        return retval;
    }


    /// <summary>
    /// This function adds to heights value 
    /// </summary>
    /// <returns>The height above floor.</returns>
    /// <param name="heights">The buffor to work on - is modified out</param>
    /// <param name="xi">Index on x axis of 'heights' array</param>
    /// <param name="yi">Index on y axis of 'heights' array</param>
    /// <param name="volume">Volume to add</param>
    /// <param name="floor">Floor below which we recalculate</param>
    /// <param name="roof">Roof which we can't go over</param>
    private float Add2Maps(ref float[,] heights, int xi, int yi, float volume, float floor, float roof, out float rest, out float outvolume)
    {
        rest = volume;
        outvolume = 0f;
        if (volume > 0f && heights[yi, xi] < roof)
        {
            float prev = heights[yi, xi];
            heights[yi, xi] = Mathf.Min(heights[yi, xi] + volume,
                        roof);
            outvolume = heights[yi, xi] - prev;
            rest = volume - outvolume;
        }
        return Mathf.Clamp(heights[yi, xi] - floor, 0, 100000);
    }

    /// <summary>
    /// Digs with blades at their new location
    /// </summary>
    public Vector3 DigWithBox(ref Vector3 lastpos, BoxCollider blades, float sizex, float sizey, float addDepth, float maxDepth = 100f, bool digOnlySoft = false)
    {
        Vector3 retval = new Vector3();
        if (!CheckOwnership())
            return retval;
        var centerPos = blades.transform.TransformPoint(blades.center);
        float volume = ComputeNewHeights2(ref lastpos, blades.transform, centerPos, sizex, sizey, addDepth, false, maxDepth,digOnlySoft);
        retval.x = volume;
        if (volume > 0)
        {
            var goldpos = ConverWorldToGoldCoord(centerPos);
            if (SROptions.Current != null)
            {
                if (SROptions.Current.GoldEverywhere || !_hasGeologicalData)
                {
                    retval.y = volume * GoldDensity;
                }
                else
                {
                    retval.y = DigGold(blades, volume, addDepth);
                }
            }
            // Compares the dug volume with the product of the blade's half extents, one eighth of
            // its box volume, to scale the particle rate.
            float ratio = volume / (blades.bounds.extents.x * blades.bounds.extents.y * blades.bounds.extents.z);
            EmitParticles(centerPos, blades.transform.rotation, blades.bounds,ratio);
            retval.z = volume * MagnetiteDensity;
        }
        return retval;
    }
    /// <summary>
    /// Moves blades to new location
    /// </summary>
    public Vector2 TryMove(ref Vector3 lastpos, BoxCollider blades, float sizex, float sizey, float addDepth, float maxDepth = 100f, bool digOnlySoft = false)
    {
        Vector2 retval = new Vector3();
        if (!CheckOwnership())
            return retval;
        var centerPos = blades.transform.TransformPoint(blades.center);
        float volume = TryPush(ref lastpos, blades.transform, centerPos, sizex, sizey, addDepth, false, maxDepth, digOnlySoft);
        retval.x = volume;
        if (volume > 0)
        {
            float ratio = volume / (blades.bounds.extents.x * blades.bounds.extents.y * blades.bounds.extents.z);
            EmitParticles(centerPos, blades.transform.rotation, blades.bounds, ratio);
        }
        
        return retval;
    }
    /// <summary>
    /// Emits small cubes of dirt. Amount by how big circumference had the land
    /// </summary>
    private void EmitParticles(Vector3 center, Quaternion rotation,Bounds bounds, float ratio)
    {
        if (!MyParticleSystem)
            return;
        var em = MyParticleSystem.emission;

        ratio = Mathf.Max(0.5f, ratio);
        em.rateOverTimeMultiplier = (ratio * 100 + em.rateOverTimeMultiplier) / 2;

        var shape = MyParticleSystem.shape;
        shape.box = bounds.size;

        MyParticleSystem.transform.position = center;
        MyParticleSystem.transform.rotation = rotation;
        MyParticleSystem.Play();
    }
    /// <summary>
    /// Removes gold of a volume
    /// </summary>
    public float DigGold(BoxCollider blades, float terrainVolume,float addDepth = 0f)
    {
        Rectangle vbox = CreateRectFromBox(blades,addDepth);
        Rectangle goldBox = ConvertToGoldCoords(vbox);
        float sumofgold = 0;
        int centerHeight = Mathf.FloorToInt(goldBox.Center.y);
        centerHeight = Mathf.Clamp(centerHeight, 0, GeologicalGoldData.GetLength(1) - 1);
        float voxelsToTake = 0;
        float maksimumOfGold = 0;
        for (int i = goldBox.Minx; i < goldBox.Sizex + goldBox.Minx; i++)
        {
            for (int j = goldBox.Miny; j < goldBox.Sizey + goldBox.Miny; j++)
            {
                    float voxelVol = GeologicalGoldData[i, centerHeight, j];
                    if(voxelVol>0)
                        voxelsToTake++;
                    maksimumOfGold += voxelVol;
            }
        }

        // Example: 4 positive voxels of 62.5 give 250; a dig of 50 gives a share of 0.2; with 40
        // gold in them, 8 is due, 2 per voxel. A voxel holding only 1 gives 1, and the shortfall
        // is logged in debug builds.
        float voxelsVolume = voxelsToTake * _goldDataVolume;
        float terrainShare = Mathf.Min(terrainVolume / voxelsVolume, 1);
        float totalToTake = maksimumOfGold * terrainShare;
        float volumeToTake = totalToTake / voxelsToTake;
        for (int i = goldBox.Minx; i < goldBox.Sizex + goldBox.Minx; i++)
        {
            for (int j = goldBox.Miny; j < goldBox.Sizey + goldBox.Miny; j++)
            {
                    float sumatmp = GeologicalGoldData[i, centerHeight, j];
                    if (sumatmp > 0)
                    {
                        float tmptov = Mathf.Min(sumatmp, volumeToTake);
                        GeologicalGoldData[i, centerHeight, j] -= tmptov;
                        sumofgold += tmptov;
                    }
            }
        }
        float goldres = totalToTake - sumofgold;
        if (Debug.isDebugBuild && goldres > 0)
            Debug.Log("Wydobyto o mniej" + goldres);
        ShowCheatTextGold(blades.transform.position, sumofgold);
        return sumofgold;
    }
    /// <summary>
    /// Removes gold of a volume up
    /// </summary>
    public float DigGoldUp(IntVector goldpos, float terrainVolume)
    {
        float sumofgold = 0;
        int y = goldpos.y;
        if (IsValidGoldCoord(goldpos.x, y, goldpos.z))
        {
            while (terrainVolume > 0 && y < GeologicalDataResY)
            {
                float terrainShare = Mathf.Min(terrainVolume / _goldDataVolume, 1);
                
                float voxelVol = GeologicalGoldData[goldpos.x, y, goldpos.z];
                float helper = voxelVol * terrainShare;
                GeologicalGoldData[goldpos.x, y, goldpos.z] -= helper;
                sumofgold += helper;
                y++;
                terrainVolume -= _goldDataVolume;
            }
        }
        ShowCheatTextGold(ConverGoldCoordToWorld(goldpos), sumofgold);
        return sumofgold;
    }
    /// <summary>
    /// Adds a volume of gold
    /// </summary>
    public void AddGold(IntVector goldposstrart, IntVector goldposend, float goldVolume)
    {
        float sumofgold = 0;
        int ys = goldposstrart.y;
        int ye = goldposend.y;
        float gld = goldVolume / (ye - ys + 1);
        for (int i = ys; i <= ye; i++)
        {
            if (IsValidGoldCoord(goldposstrart.x, i, goldposstrart.z))
            {
                GeologicalGoldData[goldposstrart.x, i, goldposstrart.z] += gld;
            }
        }
        ShowCheatTextGold(ConverGoldCoordToWorld(goldposend), goldVolume, true);
    }

    /// <summary>
    /// Any positive amount marks the gold mesh for rebuild even when labels are hidden. A new label
    /// is created unless the newest one in the matching list is younger than about 0.2 s, in which
    /// case its total and text are updated. Labels are parented to this terrain.
    /// </summary>
    private void ShowCheatTextGold(Vector3 position, float goldVolumeDigged,bool add = false)
    {
        if (goldVolumeDigged>0)
        {
            _refreshGoldMesh = true;
            var prefix = add?"+ ":"- ";
            var list = add ? _CheatTextListAdd : _CheatTextList;
            if (SROptions.Current.ShowGoldAreas)
            {
                if (list.Count > 0 && list.Last().Lifetime > 1.8f)
                {
                    list.Last().Gold += goldVolumeDigged;
                    list.Last().TMesh.text = prefix + list.Last().Gold.ToString();
                }
                else
                {
                    GameObject clone = (GameObject)Instantiate(Singleton<CheatManager>.Instance.ToolTipPrefab, position, Quaternion.identity, this.transform);
                    var tmesh = clone.GetComponent<TextMesh>();
                    tmesh.text = prefix + goldVolumeDigged.ToString();
                    list.Add(new ShowCheatGold { TMesh = tmesh, Lifetime = 2f, Gold = goldVolumeDigged,Add=add });
                }
            }
        }
    }

    /// <summary>
    /// Allows the action for the owner or when the DigEverywhere option is on; otherwise shows the
    /// hint once and refuses.
    /// </summary>
    public bool CheckOwnership()
    {
        if(IsOwner||SROptions.Current.DigEverywhere)
        {
            return true;
        }
        if(!ShowOwnerOnlyOnce)
        {
            ShowOwnerOnlyOnce = true;
            Singleton<HUD>.Instance.ShowHint("CANT_DIG_OWNER", 5);
        }
        return false;
    }

    /// <summary>
    /// Uses the transform's position as the centre, with the default depth limit and without the
    /// soft-only restriction.
    /// </summary>
    public float ComputeNewHeights2(ref Vector3 lastpos, Transform blades, float sizex, float sizey, float addDepth, bool canGoUp)
    {
        return ComputeNewHeights2(ref lastpos, blades, blades.position, sizex, sizey, addDepth, canGoUp);
    }

    /// <summary>
    /// Computes the new heights2.
    /// </summary>
    /// <returns>The new heights2.</returns>
    /// <param name="lastpos">Lastpos.</param>
    /// <param name="bladesTransform">Blades.</param>
    /// <param name="sizex">Sizex.</param>
    /// <param name="sizey">Sizey.</param>
    public float ComputeNewHeights2(ref Vector3 lastpos, Transform bladesTransform, Vector3 center, float sizex, float sizey, float addDepth, bool canGoUp = false, float maxDepth = 100f, bool digOnlySoft = false)
    {
        if (Approximetly(center, lastpos, Epsilon))
        {
            lastpos = center;
            return 0f;
        }
        lastpos = center;
        if (_heightsChanged)
        {
            return 0f;
        }
        float res = 0f;

        sizex *= .5f;
        sizey *= .5f;
        // The footprint's second axis is whichever of up or forward has the longer horizontal
        // projection, so an upright blade, whose up axis projects to nothing, uses forward and a
        // flat blade uses up; either way the rectangle has area on the ground.
        Vector3 vx = bladesTransform.right * sizex;
        Vector3 vy = (bladesTransform.up) * sizey;
        Vector3 vz = (bladesTransform.forward) * sizey;
        Vector3 vyp = Vector3.ProjectOnPlane(vy, Vector3.up);
        Vector3 vzp = Vector3.ProjectOnPlane(vz, Vector3.up);
        bool greater = vzp.sqrMagnitude > vyp.sqrMagnitude;
        Vector3 vy2 = greater ? vz : vy; 
        myRect = new Rectangle(center, vx,vy2);
        myRectTerrain = myRect.ConvertToTerrainCoords(this);
        _tAreaW = myRectTerrain.Sizex;
        _tAreaH = myRectTerrain.Sizey;
        _tAreaX = myRectTerrain.Minx;
        _tAreaZ = myRectTerrain.Miny;
        _heights = GetAreaHeights(_tAreaX, _tAreaZ, _tAreaW, _tAreaH);

        // The floor is the footprint centre height minus addDepth in normalized units, clamped at
        // zero. With centre 0.30, addDepth 1.2 m and a 600 m height scale, it is 0.30 - 0.002 =
        // 0.298. maxDepth gets the same conversion.
        float cterrainHeight = myRectTerrain.Center.y;
        cterrainHeight = (cterrainHeight - addDepth / _terrainData.heightmapScale.y);
        cterrainHeight = Mathf.Max(cterrainHeight, 0);
        maxDepth /= _terrainData.heightmapScale.y;
        for (int i = 0; i < _tAreaW; i++)
        {
            for (int j = 0; j < _tAreaH; j++)
            {
                if (!myRectTerrain.ContainsPoint(i + _tAreaX, j + _tAreaZ))
                    continue;
                if (digOnlySoft)
                {
                    // In soft-only mode the floor is raised to the soft-dirt level of the cell, so
                    // only material above previously loosened ground is removed and the soft-dirt
                    // map is left alone.
                    res += UpdateMaps(_heights, i, j, Mathf.Max(cterrainHeight, _softDirt[j + _tAreaZ, i + _tAreaX]), ref _heightsChanged, canGoUp, res, maxDepth);
                } else
                {
                    res += UpdateMaps(_heights, i, j, cterrainHeight, ref _heightsChanged, canGoUp, res, maxDepth);
                    UpdateSoftDirt(_softDirt, _heights, i, j, _tAreaX, _tAreaZ, cterrainHeight);
                }
            }
        }
        _terrainVolume4Heap = res;
        VolumeCounter -= res;
        if (_heightsChanged && !digOnlySoft)
        {
            ChangeAlphas(myRect);
        }
        // Converts normalized height summed over cells to cubic metres: 0.001 over cells of 2 x 2
        // m and 600 m height gives 2.4 m³.
        return res * _terrainData.heightmapScale.x * _terrainData.heightmapScale.y * _terrainData.heightmapScale.z;
    }
    /// <summary>
    /// Pushes the terrain in front of the blades.
    /// </summary>
    /// <returns>The pushed volume.</returns>
    /// <param name="lastpos">Lastpos.</param>
    /// <param name="bladesTransform">Blades.</param>
    /// <param name="sizex">Sizex.</param>
    /// <param name="sizey">Sizey.</param>
    public float TryPush(ref Vector3 lastpos, Transform bladesTransform, Vector3 center, float sizex, float sizey, float addDepth, bool canGoUp = false, float maxDepth = 100f, bool digOnlySoft = false)
    {
        if (Approximetly(center, lastpos, Epsilon))
        {
            lastpos = center;
            return 0f;
        }
        lastpos = center;
        if (_heightsChanged)
        {
            return 0f;
        }
        float res = 0f;

        sizex *= .5f;
        sizey *= .5f;
        Vector3 vx = bladesTransform.right * sizex;
        Vector3 vy = (bladesTransform.up) * sizey;
        Vector3 vz = (bladesTransform.forward) * sizey;
        Vector3 vyp = Vector3.ProjectOnPlane(vy, Vector3.up);
        Vector3 vzp = Vector3.ProjectOnPlane(vz, Vector3.up);
        bool greater = vzp.sqrMagnitude > vyp.sqrMagnitude;
        Vector3 vy2 = greater ? vz : vy;
        myRect = new Rectangle(center, vx, vy2);
        myRectTerrain = myRect.ConvertToTerrainCoords(this);
        vx.Normalize();
        vy2.Normalize();
        myRect.Expand(vx * _terrainData.heightmapScale.x, -vx * _terrainData.heightmapScale.x, vy2 * _terrainData.heightmapScale.z, Vector3.zero);

        var prev = myRect.ConvertToTerrainCoords(this);
        myRect.Expand(vx * _terrainData.heightmapScale.x * 2, -vx * _terrainData.heightmapScale.x*2, vy2 * _terrainData.heightmapScale.z*2, Vector3.zero);
        Rectangle tmp = myRect.ConvertToTerrainCoords(this);
        _tAreaW = tmp.Sizex;
        _tAreaH = tmp.Sizey;
        _tAreaX = tmp.Minx;
        _tAreaZ = tmp.Miny;
        float[,] _heightsAfter = GetAreaHeights(_tAreaX, _tAreaZ, _tAreaW, _tAreaH);

        float cterrainHeight = myRectTerrain.Center.y;
        cterrainHeight = (cterrainHeight - addDepth / _terrainData.heightmapScale.y);
        maxDepth /= _terrainData.heightmapScale.y;
        float pixselected = 0;
        for (int i = 0; i < _tAreaW; i++)
        {
            for (int j = 0; j < _tAreaH; j++)
            {
                if (!myRectTerrain.ContainsPoint(i + _tAreaX, j + _tAreaZ))
                    continue;
                pixselected++;
                if (digOnlySoft)
                {
                    res += UpdateMaps(_heightsAfter, i, j, Mathf.Max(cterrainHeight, _softDirt[j + _tAreaZ, i + _tAreaX]), ref _heightsChanged, canGoUp, res, maxDepth);
                }
                else
                {
                    res += UpdateMaps(_heightsAfter, i, j, cterrainHeight, ref _heightsChanged, canGoUp, res, maxDepth);
                    UpdateSoftDirt(_softDirt, _heightsAfter, i, j, _tAreaX, _tAreaZ, cterrainHeight);
                }
            }
        }
        // Rejects the push when the average cut per footprint cell exceeds 2 m in normalized
        // units; at a 600 m height scale that is about 0.0033.
        if (res / pixselected > 2 / _terrainData.heightmapScale.y)
        {
            _heightsChanged = false;
            return 0;
        }
        _terrainVolume4Heap = res;
        Vector2 sideLengths = tmp.GetL();
        float longSide = Mathf.Max(sideLengths.x, sideLengths.y);
        float shortSide = Mathf.Min(sideLengths.x, sideLengths.y);
        // Splits the cut volume over roughly the front and two side lengths of the outer
        // rectangle: sides of 10 and 4 cells give res / (10 + 4 * 2) = res / 18 per cell.
        float volPerPixel = res / (longSide + shortSide * 2); 
        float ainv = 0;
        // Deposited soil may not rise more than 10 m above the footprint centre.
        float abottom = myRectTerrain.Center.y + 10 / _terrainData.heightmapScale.y;
        float volAdded = 0;
        int addectcount = 0;
        for (int i = 0; i < _tAreaW; i++)
        {
            for (int j = 0; j < _tAreaH; j++)
            {
                if (_terrainVolume4Heap > 0 && tmp.ContainsPoint(i + _tAreaX, j + _tAreaZ) && !prev.ContainsPoint(i + _tAreaX, j + _tAreaZ))
                {
                    Add2Maps(ref _heightsAfter, i, j, volPerPixel, 0, abottom, out ainv, out volAdded);
                    _terrainVolume4Heap -= volAdded;
                }
            }
        }
        // When more than a fifth of the cut volume could not be placed, the whole push is rejected
        // and the heights read here are discarded.
        if(_terrainVolume4Heap>res/5)
        {
            _heightsChanged=false;
            return 0;
        }
        _heights = _heightsAfter;
        if (_heightsChanged && !digOnlySoft)
        {
            ChangeAlphas(myRect);
        }
        return res * _terrainData.heightmapScale.x * _terrainData.heightmapScale.y * _terrainData.heightmapScale.z;
    }

    private int delayFrame;
    /// <summary>
    /// Throttle for RandomizeTerrain; it is lowered by Time.fixedDeltaTime on each call and reset
    /// to 0.1 when work runs.
    /// </summary>
    float delayTime = 0;

    /// <summary>
    /// Randomizes the terrain heights under the blades.
    /// </summary>
    /// <param name="blades">Blades.</param>
    /// <param name="sizex">Sizex.</param>
    /// <param name="sizey">Sizey.</param>
    public void RandomizeTerrain(BoxCollider blades, float sizex, float sizey, float addDepth, bool canGoUp = true)
    {
        if(!CheckOwnership())
            return;
        delayTime -= Time.fixedDeltaTime;
        if (delayTime > 0)
        {
            return;
        }
        else
        {
            delayTime = .1f;
        }
        Transform trans = blades.transform;
        Vector3 center = blades.transform.TransformPoint(blades.center);
        var movedir = center - _lastpos3;
        if (center == _lastpos3)
        {
            _lastpos3 = center;
            return;
        }
        _lastpos3 = center;
        DigAngle = Vector3.Dot(movedir, trans.up);
        if (DigAngle < 0)
        {
            return;
        }
        float res = 0f;
        sizex *= .5f;
        sizey *= .5f;
        Vector3 vx = trans.right * sizex;
        Vector3 vy = (trans.up) * sizey;
        Vector3 vz = (trans.forward) * sizey;
        Vector3 vyp = Vector3.ProjectOnPlane(vy, Vector3.up);
        Vector3 vzp = Vector3.ProjectOnPlane(vz, Vector3.up);
        bool greater = vzp.sqrMagnitude > vyp.sqrMagnitude;
        Vector3 vy2 = greater ? vz : vy;
        myRect = new Rectangle(center, vx, vy2);
        myRectTerrain = myRect.ConvertToTerrainCoords(this);
        _tAreaW = myRectTerrain.Sizex;
        _tAreaH = myRectTerrain.Sizey;
        _tAreaX = myRectTerrain.Minx;
        _tAreaZ = myRectTerrain.Miny;
        _heights = GetAreaHeights(_tAreaX, _tAreaZ, _tAreaW, _tAreaH);

        addDepth /= _terrainData.heightmapScale.y;
        
        for (int i = 0; i < _tAreaW; i++)
        {
            for (int j = 0; j < _tAreaH; j++)
            {
                if (!myRectTerrain.ContainsPoint(i + _tAreaX, j + _tAreaZ))
                    continue;
                var cterrainHeight = myRectTerrain.Center.y - UnityEngine.Random.Range(-addDepth, addDepth);
                var newdepth = myRectTerrain.Center.y - addDepth * 1.5f;
                UpdateSoftDirt(_softDirt, _heights, i, j, _tAreaX, _tAreaZ, newdepth);
                res += UpdateMaps(_heights, i, j, cterrainHeight, ref _heightsChanged, canGoUp, res);
            }
        }
        if (_heightsChanged)
        {
            ChangeAlphas(myRect);
        }
    }

    /// <summary>
    /// Lowers soft dirt at local indices to newdepth when newdepth is below both the current height
    /// and the stored soft depth, so the map only moves down. It always returns 0.
    /// </summary>
    public float UpdateSoftDirt(float[,] softDirt, float[,] heights, int xi, int yi, float newdepth)
    {
        var yres = 0f;
        if (newdepth < heights[yi, xi] && (newdepth < softDirt[yi, xi]))
        {
            softDirt[yi, xi] = newdepth;
        }
        return yres;
    }

    /// <summary>
    /// Same rule, but heights use local area indices while the full soft-dirt map is offset by the
    /// area origin; here a newdepth equal to the height also counts.
    /// </summary>
    public float UpdateSoftDirt(float[,] softDirt, float[,] heights, int xi, int yi, int tAreaX,int tAreaz, float newdepth)
    {
        var yres = 0f;
        if (newdepth <= heights[yi, xi] && (newdepth < softDirt[yi + tAreaz, xi + tAreaX]))
        {
            softDirt[yi + tAreaz, xi + tAreaX] = newdepth;
        }
        return yres;
    }

    /// <summary>
    /// Checks if we dig through frozen soil
    /// </summary>
    internal bool CheckFrozen(BoxCollider blades, float sizex, float sizey)
    {
        if (_nAlphas < 2)
            return false;
        if (FrozenTextureLayer < 0)
            return false;
        Transform trans = blades.transform;
        Vector3 center = blades.transform.TransformPoint(blades.center);
        var movedir = center - _lastpos2;
        if (center == _lastpos2)
        {
            _lastpos2 = center;
            return true;
        }
        _lastpos2 = center;
        DigAngle = Vector3.Dot(movedir, trans.up);
        if (DigAngle < 0)
        {
            return true;
        }
        sizex *= .5f;
        sizey *= .5f;
        Vector3 vx = trans.right * sizex;
        Vector3 vy = (trans.up) * sizey;
        Vector3 vz = (trans.forward) * sizey;
        Vector3 vyp = Vector3.ProjectOnPlane(vy, Vector3.up);
        Vector3 vzp = Vector3.ProjectOnPlane(vz, Vector3.up);
        bool greater = vzp.sqrMagnitude > vyp.sqrMagnitude;
        Vector3 vy2 = greater ? vz : vy;
        myRect = new Rectangle(center, vx, vy2);
        Rectangle myRectA = myRect.ConvertToAlphaCoords(this);

        //Draw alphas
        float pixeltosee = 0;
        float selected = 0;
        float[,,] alphas = GetAreaAlphas(myRectA.Minx, myRectA.Miny, myRectA.Sizex, myRectA.Sizey);
        for (int i = 0; i < myRectA.Sizex; i++)
        {
            for (int j = 0; j < myRectA.Sizey; j++)
            {
                if (!myRectA.ContainsPoint(i + myRectA.Minx, j + myRectA.Miny))
                    continue;
                pixeltosee += alphas[j, i, FrozenTextureLayer];
                selected++;
            }
        }
        if (selected == 0)
            return false;
        float ratio = pixeltosee / selected;
        if (ratio > .75)
        {
            if (!ShowRipperMessageOnce)
            {
                Singleton<HUD>.Instance.ShowHint("CANT_DIG_RIPPER",5);
                ShowRipperMessageOnce = true;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Change alphas to 'dirt' texture
    /// </summary>
    private void ChangeAlphas(Rectangle myRect)
    {
        if (_nAlphas < 2)
            return;
        Rectangle myRectA = myRect.ConvertToAlphaCoords(this);

        //Draw alphas
        var alphas = GetAreaAlphas(myRectA.Minx, myRectA.Miny, myRectA.Sizex, myRectA.Sizey);
        bool somechaned = false;
        for (int i = 0; i < myRectA.Sizex; i++)
        {
            for (int j = 0; j < myRectA.Sizey; j++)
            {
                if (!myRectA.ContainsPoint(i + myRectA.Minx, j + myRectA.Miny))
                    continue;
                if ((alphas[j, i, SoftDirtLayer] != 1))
                {
                    for (int k = 0; k < _nAlphas; k++)
                    {
                        alphas[j, i, k] = 0;
                    }
                    alphas[j, i, SoftDirtLayer] = 1;
                    somechaned = true;
                }
            }
        }
        if (somechaned)
            SetAreaAlphas(myRectA.Minx, myRectA.Miny, myRectA.Sizex, myRectA.Sizey, alphas);
    }

    /// <summary>
    /// Change alphas to 'dirt' texture
    /// </summary>
    private void ChangeAlphas(Vector2 vcenter, int masksize)
    {
        if (_nAlphas < 2)
            return;
        var closest = _masksizelist.FindIndex(d => d >= masksize);
        if(closest == -1)
        {
            closest = _masksums.Count - 1;
        }
        masksize = _masksizelist[closest];
        int half = masksize / 2;
        int tAreaX = (int)vcenter.x - half;
        int tAreaZ = (int)vcenter.y - half;
        float[,,] alphas = GetAreaAlphas(tAreaX, tAreaZ, masksize, masksize);
        var mask = _masks[closest];
        float invmask = _invmasksums[closest];
        for (int i = 0; i < masksize; i++)
        {
            for (int j = 0; j < masksize; j++)
            {
                
                alphas[j, i, SoftDirtLayer] += mask[i, j];
                alphas[j, i, SoftDirtLayer] = Mathf.Clamp01(alphas[j, i, SoftDirtLayer]);
                for (int k = 0; k < _nAlphas; k++)
                {
                    if (k != SoftDirtLayer)
                        alphas[j, i, k] *= (1 - mask[i, j]);
                }
            }
        }
        
        SetAreaAlphas(tAreaX, tAreaZ, masksize, masksize, alphas);
    }
    
    /// <summary>
    /// Averages terrain heights sampled along a stepped line that starts at the rectangle's p1,
    /// skipping samples that fall outside the area read; the result is in normalized height units.
    /// </summary>
    internal float GetAvH(Transform terrainprobe, Vector2 terrainProbeSize)
    {
        Rectangle myrect = CreateRectFromTransfrorm(terrainprobe, terrainProbeSize.x, terrainProbeSize.y);
        Rectangle myrectx = myrect.ConvertToTerrainCoords(this);
        float[,] heights = GetAreaHeights(myrectx.Minx, myrectx.Miny, myrectx.Sizex, myrectx.Sizey);
        int step;
        Vector2 stepsize = myrectx.GetStep(out step);
        float sumw = 0, sumh = 0;
        Vector2 Stepper = myrectx.p1 - new Vector2(myrectx.Minx, myrectx.Miny);
        for (int i = 0; i < step - 1; i++)
        {
            int xi = Mathf.RoundToInt(Stepper.x);
            int yi = Mathf.RoundToInt(Stepper.y);
            if (yi < myrectx.Sizey && xi < myrectx.Sizex)
            {
                sumh += heights[yi, xi];
                sumw++;
            }
            Stepper += stepsize;
        }
        float res = sumh / sumw;
        return res;
    }

    /// <summary>
    /// True only when every axis differs by less than epsilon; the comparison is strict.
    /// </summary>
    public bool Approximetly(Vector3 v1, Vector3 v2, float epsilon = Epsilon)
    {
        return (Mathf.Abs(v1.x - v2.x) < epsilon && Mathf.Abs(v1.y - v2.y) < epsilon && Mathf.Abs(v1.z - v2.z) < epsilon);
    }

    /// <summary>
    /// World-space movement threshold in metres for treating the tool as stationary.
    /// </summary>
    private const float Epsilon = .0005f;

    /// <summary>
    /// Digs under the shovel and piles the soil and its gold into heapBox's footprint in one call,
    /// returning the heap's height above the heap box bottom summed over heap cells, in cubic
    /// metres. rest and goldVolume carry unplaced dirt and gold between calls. bigBox must cover
    /// both footprints, because both loops only visit cells of the area read from it.
    /// </summary>
    internal float ShovelAddHeights(ref float rest, ref float goldVolume, ref Vector3 lastpos, BoxCollider heapBox, Transform shovelTransform, float sizex, float sizey, BoxCollider bigBox, float addDepth, float mindepth = 0f, bool dontDig = false, float roofscale = 1.2f, bool checkDir = true, bool cangoUp = true)
    {
        _lastGolds.Clear();
        _lastGolds2.Clear();
        float retval = 0f;
        float sumtop = 0;
        Vector3 center = shovelTransform.position;
        var movedir = center - lastpos;
        if (Approximetly(center, lastpos, Epsilon))
        {
            lastpos = center;
            return 0f;
        }
        lastpos = center;
        // Movement is measured along the shovel's forward axis; checkDir false allows backward
        // strokes.
        DigAngle = Vector3.Dot(movedir, shovelTransform.forward);
        if (checkDir && DigAngle < 0)
        {
            return 0f;
        }

        Rectangle currectangle1 = CreateRectFromBox(bigBox, 0);
        Rectangle currectangle12 = currectangle1.ConvertToTerrainCoords(this);
        _tAreaW = currectangle12.Sizex;
        _tAreaH = currectangle12.Sizey;
        _tAreaX = currectangle12.Minx;
        _tAreaZ = currectangle12.Miny;
        _heights = GetAreaHeights(_tAreaX, _tAreaZ, _tAreaW, _tAreaH);

        Rectangle currectangle = CreateRectFromTransfrorm(shovelTransform, sizex, sizey);
        myRect = currectangle;
        Rectangle currectangle2 = currectangle.ConvertToTerrainCoords(this);

        if (!dontDig)
        {
            float cterrainHeight = currectangle2.Center.y;
            cterrainHeight = (cterrainHeight - addDepth / _terrainData.heightmapScale.y);
            // The dig floor never goes below mindepth.
            if (cterrainHeight < mindepth)
                cterrainHeight = mindepth;
            for (int ixrel = 0; ixrel < _tAreaW; ixrel++)
            {
                for (int iyrel = 0; iyrel < _tAreaH; iyrel++)
                {
                    if (currectangle2.ContainsPoint(ixrel + _tAreaX, iyrel + _tAreaZ))
                    {
                        float soilVolumeCarried = UpdateMaps(_heights, ixrel, iyrel, cterrainHeight, ref _heightsChanged, cangoUp, retval);
                        // Gold leaves the column starting at the layer of the dig floor and going
                        // upward, in proportion to the soil this cell gave up.
                        goldVolume += DigGoldUp(ConvertTerrainToGold(ixrel + _tAreaX, cterrainHeight, iyrel + _tAreaZ), soilVolumeCarried);
                        retval += soilVolumeCarried;
                        UpdateSoftDirt(_softDirt, _heights, ixrel, iyrel, _tAreaX, _tAreaZ, cterrainHeight);
                    }
                }
            }
        }

        Rectangle currectangle3 = CreateRectFromBox(heapBox, 0);
        myRect2 = currectangle3;
        Rectangle currectangle4 = currectangle3.ConvertToTerrainCoords(this);
        // Dug plus carried dirt and the carried gold are spread evenly over the heap cells: 0.02
        // of dirt over 10 cells offers 0.002 to each.
        float volumeOfOnePixel = 1f / currectangle4.GetSize();
        var dirtLayerNow = (retval + rest) * volumeOfOnePixel;
        var goldLayerNow = goldVolume * volumeOfOnePixel;
        // The heap may rise from half the box height below its centre up to roofscale times half
        // the height above it, so 1.2 gives 20 percent headroom over the box top.
        var toph = heapBox.bounds.size.y * .5f / _terrainData.heightmapScale.y;
        float tophighest = currectangle4.Center.y + toph * roofscale;
        float tophlowest = currectangle4.Center.y - toph;
        float outvol = 0;
        float vol = 0;
        float realvollayer = 0;
        int pointsCount = 0;

        for (int ixrel = 0; ixrel < _tAreaW; ixrel++)
        {
            for (int iyrel = 0; iyrel < _tAreaH; iyrel++)
            {
                // Cells under the shovel itself are never heaped on, even when dontDig is set.
                if (currectangle4.ContainsPoint(ixrel + _tAreaX, iyrel + _tAreaZ) && !currectangle2.ContainsPoint(ixrel + _tAreaX, iyrel + _tAreaZ))
                {
                    // The cell's voxel layer is read before and after raising it, so the gold goes
                    // into the layers the new dirt occupies.
                    IntVector goldposstrart = ConvertTerrainToGold(ixrel + _tAreaX, _heights[iyrel, ixrel], iyrel + _tAreaZ);
                    sumtop += Add2Maps(ref _heights, ixrel, iyrel, dirtLayerNow,
                                tophlowest, tophighest, out outvol, out vol);
                    IntVector goldposend = ConvertTerrainToGold(ixrel + _tAreaX, _heights[iyrel, ixrel], iyrel + _tAreaZ);
                    AddGold(goldposstrart,goldposend,goldLayerNow);
                    goldVolume -= goldLayerNow;
                    realvollayer += vol;
                    // A cell's overflow at the roof is divided by the cell count and added to the
                    // amount offered to cells visited later; an overflow of 0.0005 over 10 cells
                    // adds 0.00005.
                    dirtLayerNow += outvol * volumeOfOnePixel;
                    pointsCount++;
                }
            }
        }
        if(realvollayer>retval)
        {
            Debug.Log("Dodajemy" + (retval - realvollayer));
        }
        if(realvollayer<retval)
        {
            Debug.Log("Obejmujemy" + (retval - realvollayer));
        }
        // Whatever could not be placed carries over to the next call through rest.
        rest += (retval - realvollayer);
        RoznicaWTer += retval - realvollayer;

        
        return sumtop * _terrainData.heightmapScale.x * _terrainData.heightmapScale.y * _terrainData.heightmapScale.z;
    }

    /// <summary>
    /// Takes gold and returns the volume taken
    /// </summary>
    private float TakeGold(float cterrainVolume, float[,] heights, int ix, int iy, int tAreaX, int tAreaZ)
    {
        float goldvolumeTaken = 0;
        if (cterrainVolume > 0)
        {
            //block Gold
            int takeGould = Mathf.FloorToInt(cterrainVolume * GeologicalDataResY);
            IntVector blockGold = ConvertTerrainToGold(ix + tAreaX, heights[iy, ix], iy + tAreaZ);
            for (int i = blockGold.y; i <= blockGold.y + takeGould; i++)
            {
                goldvolumeTaken += GeologicalGoldData[blockGold.x, i, blockGold.z];
                if (GeologicalGoldData[blockGold.x, i, blockGold.z] > 0)
                {
                    _refreshGoldMesh = true;
                }
                GeologicalGoldData[blockGold.x, i, blockGold.z] = 0;
                _lastGolds2.Add(new Vector3(blockGold.x, blockGold.y, blockGold.z));
            }
        }
        return goldvolumeTaken;
    }
    /// <summary>
    /// Maps a heightmap sample and normalized height to a voxel. x and z are scaled and clamped
    /// into the grid; y is rounded and capped at GeologicalDataResY, one past the top layer, so
    /// callers check validity. For example, sample 257 of 513 maps to 50 and height 0.26 to layer
    /// 10.
    /// </summary>
    private IntVector ConvertTerrainToGold(int ix, float h, int iy)
    {
        return new IntVector()
        {
            x = Mathf.Clamp(Mathf.RoundToInt((float)ix / _terrainData.heightmapResolution * GeologicalDataResXZ), 0, (GeologicalDataResXZ - 1)),
            z = Mathf.Clamp(Mathf.RoundToInt((float)iy / _terrainData.heightmapResolution * GeologicalDataResXZ), 0, (GeologicalDataResXZ - 1)),
            y = Mathf.Min(Mathf.RoundToInt(h * GeologicalDataResY), GeologicalDataResY)
        };
    }

    /// <summary>
    /// Creates the rect from blades transfrom. No rotations
    /// </summary>
    /// <returns>The rect from transfrom.</returns>
    /// <param name="shovelTransform">Shovel transform.</param>
    /// <param name="sizex">Sizex.</param>
    /// <param name="sizey">Sizey.</param>
    private Rectangle CreateRectFromTransfrorm(Transform shovelTransform, float sizex, float sizey)
    {
        Vector3 center = shovelTransform.position;
        sizex *= .5f;
        sizey *= .5f;
        Vector3 vx = shovelTransform.right * sizex;
        Vector3 vz = (shovelTransform.forward) * sizey;
        Vector3 vy = (shovelTransform.up) * sizey;
        Vector3 vyp = Vector3.ProjectOnPlane(vy, Vector3.up);
        Vector3 vzp = Vector3.ProjectOnPlane(vz, Vector3.up);
        bool greater = vzp.sqrMagnitude > vyp.sqrMagnitude;
        vz = greater ? vz : vy;
        return new Rectangle(center, vx, vz);
    }

    /// <summary>
    /// Half extents come from the box size times the lossy scale, and the centre is the box centre
    /// lowered by addDepth metres, so DigGold samples gold below the blade.
    /// </summary>
    private Rectangle CreateRectFromBox(BoxCollider box, float addDepth = 0f)
    {
        float sizex = box.size.x*box.transform.lossyScale.x * .5f;
        float sizez = box.size.z * box.transform.lossyScale.z * .5f;
        float sizey = box.size.y * box.transform.lossyScale.y * .5f;
        Transform shovelTransform = box.transform;
        Vector3 vx = shovelTransform.right * sizex;
        Vector3 vz = (shovelTransform.forward) * sizez;
        Vector3 vy = (shovelTransform.up) * sizey;
        Vector3 vyp = Vector3.ProjectOnPlane(vy, Vector3.up);
        Vector3 vzp = Vector3.ProjectOnPlane(vz, Vector3.up);
        bool greater = vzp.sqrMagnitude > vyp.sqrMagnitude;
        vz = greater ? vz : vy;
        var center = box.transform.TransformPoint(box.center);
        center.y -= addDepth;
        return new Rectangle(center, vx, vz);
    }
    /// <summary>
    /// Draws the last dig and heap rectangles, the last dirt-drop sphere and the debug voxels, with
    /// list entries shifted by one voxel size.
    /// </summary>
    protected  void OnDrawGizmos()
    {
        if (myRect != null)
        {
            Gizmos.DrawLine(myRect._a, myRect._b);
            Gizmos.DrawLine(myRect._b, myRect._c);
            Gizmos.DrawLine(myRect._c, myRect._d);
            Gizmos.DrawLine(myRect._d, myRect._a);
        }
        if (myRect2 != null)
        {
            Gizmos.DrawLine(myRect2._a, myRect2._b);
            Gizmos.DrawLine(myRect2._b, myRect2._c);
            Gizmos.DrawLine(myRect2._c, myRect2._d);
            Gizmos.DrawLine(myRect2._d, myRect2._a);
        }
        Gizmos.DrawWireSphere(SpherePos, SphereRadius);
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(ConverGoldCoordToWorld(_lastGold), .5f);
        foreach (var item in _lastGolds)
        {
            Gizmos.DrawSphere(ConverGoldCoordToWorld(item) + _invgoldDataScale, .2f);
        }
        Gizmos.color = Color.cyan;
        foreach (var item in _lastGolds2)
        {
            Gizmos.DrawSphere(ConverGoldCoordToWorld(item) + _invgoldDataScale, .2f);
        }
    }
    protected override void Update()
    {
        base.Update();

        // The drill square shows only while its flag is set and the base projector is hidden.
        if (_projector && PProjectorSquare)
        {
            PProjectorSquare.gameObject.SetActive(PProjectorSquareActive && !_projector.gameObject.activeSelf);
        }

        if ((SROptions.Current.ShowGoldAreas) && def && _meshes != null)
        {
            // Meshes are built in voxel units, so scaling by the voxel size places them in metres
            // on the terrain.
            foreach (var item in _meshes)
            {
                Graphics.DrawMesh(item, Matrix4x4.TRS(transform.position, transform.rotation, _invgoldDataScale), def, 0);
            }
            _notToOften--;
            if (_notToOften > 0)
                return;
            _notToOften = 5;
            if (_refreshGoldMesh)
            {
                UpdateGoldMeshOnThread();
            }
                
        }

        if (SROptions.Current.ShowGoldAreas)
        {
            DrawTextCheat(_CheatTextList);
            DrawTextCheat(_CheatTextListAdd);

            // Sums all 400,000 default voxels each frame while the debug view is on; GoldMax
            // latches the first total, so GoldTaken counts gold removed since then.
            TotalGold = 0f;
            if (_hasGeologicalData)
            {
                for (var i = 0; i < GeologicalDataResXZ; i++)
                    for (var j = 0; j < GeologicalDataResY; j++)
                        for (var k = 0; k < GeologicalDataResXZ; k++)
                            TotalGold += GeologicalGoldData[i, j, k];
            }
            if (GoldMax == 0f)
            {
                GoldMax = TotalGold;
            }
            GoldTaken = GoldMax - TotalGold;
        }
    }

    /// <summary>
    /// Draws text after digging
    /// </summary>
    private void DrawTextCheat(List<ShowCheatGold> cheatTextList)
    {
        for (int i = cheatTextList.Count() - 1; i >= 0; i--)
        {
            cheatTextList[i].Lifetime -= Time.deltaTime;
            if (cheatTextList[i].Lifetime > 0)
            {
                Vector3 pos = cheatTextList[i].TMesh.transform.position;
                pos.y += Time.deltaTime;
                cheatTextList[i].TMesh.transform.position = pos;
            }
            else
            {
                Destroy(cheatTextList[i].TMesh.gameObject);
                cheatTextList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Drops the dirt object's volume as a Gaussian mound centred on its position, adds its gold to
    /// the voxel there, and then zeroes both so the same object is not applied twice.
    /// </summary>
    public void AddVolumeDirt(VirtualVolumeDirt dirt)
    {
        float volume = dirt.DirtVolume;
        Vector3 alphacenter = ConverCoordWorldToTerrain(dirt.transform.position);
        var center = ConverWorldToGoldCoord(dirt.transform.position);
        AddGoldSave((int)center.x, (int)center.y, (int)center.z, dirt.Gold);
        ShowCheatTextGold(dirt.transform.position, dirt.Gold,true);
        // Chooses the first mask whose weight sum exceeds the volume times the height scale, or
        // the largest mask; the sphere radius is half the mask in metres.
        var closest = _masksums.FindIndex(d => d > volume * _terrainData.heightmapScale.y);
        if (closest == -1)
        {
            closest = _masksums.Count - 1;
        }
        int masksize = _masksizelist[closest];
        int half = masksize / 2;
        int tAreaX = (int)alphacenter.x - half;
        int tAreaZ = (int)alphacenter.z - half;
        SpherePos = dirt.transform.position;
        SphereRadius = _terrainData.heightmapScale.x * half;
        // Colliders on the NoColisions layer carrying CantDigUnderMachine supply terrain
        // rectangles whose cells receive no dirt.
        var underColiders = Physics.OverlapSphere(SpherePos, SphereRadius, LayerMask.GetMask("NoColisions"));
        var useDigMask = false;
        IEnumerable<CantDigUnderMachine> bites;
        Rectangle[] undermachinecolliders = new Rectangle[0];
        int undermachinendx = 0;
        if (underColiders!=null)
        {
            undermachinecolliders = new Rectangle[underColiders.Length];
            useDigMask = true;
            
            bites = underColiders.Select(d => d.GetComponent<CantDigUnderMachine>());
            foreach (var item in bites)
            {
                if (item == null)
                    continue;
                if (!item.HasPreciseTerrainCuts)
                    return;
                if (item.MyRect == null)
                    return;
                undermachinecolliders[undermachinendx] = item.MyRect.ConvertToTerrainCoords(this);
                undermachinendx++;
            }
        }

        var mask = _masks[closest];
        float[,] heights = GetAreaHeights(tAreaX, tAreaZ, masksize, masksize);
        float[,] heightsnew = new float[masksize, masksize];
        float invmask = _invmasksums[closest];
        float sum = 0;
        // Mask weights times invmask sum to 1, so the whole volume converted by _addScale is
        // spread over the mask: 2 m³ at a scale of 1/2400 adds about 0.00083 in total.
        float addvol = volume * _addScale * invmask;
        for (int i = 0; i < masksize; i++)
            for (int j = 0; j < masksize; j++)
            {
                float add = addvol * mask[i, j];
                if(useDigMask)
                {
                    bool skipChange = false;
                    for (int k = 0; k < undermachinendx; k++)
                    {
                        skipChange |= undermachinecolliders[k].ContainsPoint(tAreaX + i, tAreaZ + j);
                    }
                    if (skipChange)
                    {
                        add = 0;
                    }
                }
                heightsnew[j, i] = heights[j, i] + add;
                sum += add;
            }
        SetAreaHeights(tAreaX, tAreaZ, masksize, masksize, heightsnew);
        Vector2 alphas = ConverCoordTerrainToAlphas(alphacenter);
        // Converts the mask size from heightmap cells to alphamap cells: 9 cells with a heightmap
        // resolution of 513 and an alphamap resolution of 1024 becomes round(17.96) = 18.
        int alphamasksize = Mathf.RoundToInt((float)masksize / _terrainData.heightmapResolution * _terrainData.alphamapResolution);
        if (sum > 0)
        {
            ChangeAlphas(alphas, alphamasksize);
        }
        VolumeCounter += sum;
        dirt.Gold = 0;
        dirt.DirtVolume = 0;
    }

    

    /// <summary>
    /// Returns a copy of the drilled column from bottom to top layer, or null outside the grid, and
    /// records or refreshes a drill point there with the hit height, game time and the downward
    /// raycast distance to static geometry within 20 m.
    /// </summary>
    public float[] CheckGold(Vector3 hitPoint,out int x,out int z)
    {
        GoldDrillData data = null;
        float[] retval = null;
        IntVector goldc = (IntVector)ConverWorldToGoldCoord(hitPoint);
        x = goldc.x;
        z = goldc.z;
        Physics.Raycast(hitPoint, Vector3.down, out Hit, 20f, _staticGeometryMask);
        if (IsValidGoldCoord(goldc.x, 0, goldc.z))
        {
            retval = new float[GeologicalDataResY];
            for (int i = 0; i < GeologicalDataResY; i++)
            {
                retval[i] = GeologicalGoldData[goldc.x, i, goldc.z];
            }
            int pos = GoldDrillPoints.FindIndex(d => d.Point.x == goldc.x && d.Point.y == goldc.z);
            // Id is the number of drill points already in the same 4x4 block, counted before this
            // one is added, so the first drill in a block gets 0.
            var id1 = CountDrillPoints(goldc);
            if (pos==-1)
            {
                // For x = 10 and z = 22, Square is floor(25 - 2.5 + 1) = 23 plus floor(5.5) = 5
                // times 100 / 4, giving 23 + 125 = 148.
                data = new GoldDrillData() { Point = new IntVector2(x, z), HitY = hitPoint.y, Id = id1, GameTime = Singleton<GameStateManager>.Instance.GameTime, Square = Mathf.FloorToInt(25f - x / 4f + 1) + Mathf.FloorToInt(z / 4f) * GeologicalDataResXZ / 4, Depth = Hit.distance };
                GoldDrillPoints.Add(data);
            } else
            {
                data = GoldDrillPoints[pos];
                data.HitY = hitPoint.y;
                data.GameTime = Singleton<GameStateManager>.Instance.GameTime;
                data.Depth = Hit.distance;
            }
        }
        return retval;
    }

    /// <summary>
    /// Counts drill points in the 4x4 block holding the column; x = 13 gives the range 12 to 15.
    /// </summary>
    private int CountDrillPoints(IntVector goldc)
    {
        int lowx = Mathf.FloorToInt(goldc.x / 4) * 4;
        int lowy = Mathf.FloorToInt(goldc.z / 4) * 4;
        return GoldDrillPoints.Count(d => d.Point.x >= lowx && d.Point.y >= lowy && d.Point.x <= lowx + 3 && d.Point.y <= lowy+3);
    }

    public float[] CheckGold(int x, int z)
    {
        float[] retval = null;
        if (IsValidGoldCoord(x, 0, z))
        {
            retval = new float[GeologicalDataResY];
            for (int i = 0; i < GeologicalDataResY; i++)
            {
                retval[i] = GeologicalGoldData[x, i, z];
            }
        }
        return retval;
    }

    /// <summary>
    /// Returns the column only when a drill point exists at exactly (x, y); otherwise data and the
    /// result are null.
    /// </summary>
    public float[] FindGoldData(int x, int y, out GoldDrillData data)
    {
        data = GoldDrillPoints.Find(d => d.Point.x == x && d.Point.y == y);
        if(data!=null)
            return CheckGold(x,y);
        return null;
    }

    /// <summary>
    /// Takes block indices rather than voxel indices and returns the most recently added drill
    /// point in that block; block (3, 5) covers x 12 to 15 and y 20 to 23.
    /// </summary>
    public GoldDrillData FindGoldDataLaterBig(int x, int y)
    {
        int xmin = (x * 4);
        int xmax = (x * 4) + 3;
        int ymin = (y * 4);
        int ymax = (y * 4) + 3;
        return GoldDrillPoints.FindLast(d => d.Point.x >= xmin && d.Point.x <= xmax && d.Point.y >= ymin && d.Point.y <= ymax);
    }

    /// <summary>
    /// Drill record stored with JsonUtility; Point.y holds the voxel z index.
    /// </summary>
    [Serializable]
    public class GoldDrillData
    {
        public IntVector2 Point;
        public float HitY;
        public int Id;
        public int Square;
        public float GameTime;
        public float Depth;
    }
    
    /// <summary>
    /// Clamps only the upper end of each index before adding gold.
    /// </summary>
    private void AddGoldSave(int x, int y, int z, float gold)
    {
        x = Mathf.Min(x, GeologicalGoldData.GetLength(0)-1);
        y = Mathf.Min(y, GeologicalGoldData.GetLength(1)-1);
        z = Mathf.Min(z, GeologicalGoldData.GetLength(2)-1);
        GeologicalGoldData[x, y, z] += gold;
    }
    private void SetGoldSave(int x, int y, int z, float gold)
    {
        x = Mathf.Min(x, GeologicalGoldData.GetLength(0) - 1);
        y = Mathf.Min(y, GeologicalGoldData.GetLength(1) - 1);
        z = Mathf.Min(z, GeologicalGoldData.GetLength(2) - 1);
        GeologicalGoldData[x, y, z] = gold;
    }

    private bool IsValidGoldCoord( int x, int y, int z)
    {
        return x >= 0 && x < GeologicalDataResXZ && y >= 0 && y < GeologicalDataResY && z >= 0 && z < GeologicalDataResXZ;
    }

    /// <summary>
    /// Converts to gold coordinates
    /// </summary>
    public Vector3 ConverWorldToGoldCoord(Vector3 global_point)
    {
        Vector3 vector = base.transform.InverseTransformPoint(global_point);
        vector.x = vector.x * _goldDataScale.x;
        vector.y = vector.y * _goldDataScale.y;
        vector.z = vector.z * _goldDataScale.z;
        return vector;
    }


    /// <summary>
    /// Converts to world coordinates
    /// </summary>
    public Vector3 ConverGoldCoordToWorld(Vector3 localPoint)
    {

        localPoint.x = localPoint.x * _invgoldDataScale.x;
        localPoint.y = localPoint.y * _invgoldDataScale.y;
        localPoint.z = localPoint.z * _invgoldDataScale.z;

        var vector = base.transform.TransformPoint(localPoint);
        return vector;
    }

    /// <summary>
    /// Convers to terrain coords
    /// </summary>
    public Vector3 ConverGoldToTerrain(Vector3 localPoint)
    {
        localPoint.x = localPoint.x / GeologicalDataResXZ * _terrainData.heightmapResolution;
        localPoint.y = localPoint.y / GeologicalDataResY;
        localPoint.z = localPoint.z / GeologicalDataResXZ * _terrainData.heightmapResolution;
        return localPoint;
    }

    /// <summary>
    /// Gets the density of gold at given localization
    /// </summary>
    /// <returns>The gold density.</returns>
    /// <param name="localpoint">Localpoint.</param>
    public float GetGoldDensity(Vector3 localpoint)
    {
        var x = (int)(localpoint.x);
        var y = (int)(localpoint.y);
        var z = (int)(localpoint.z);
        if (x < 0 || x >= GeologicalDataResXZ || y < 0 || y >= GeologicalDataResY || z < 0 || z >= GeologicalDataResXZ)
            return 0;
        return GeologicalGoldData[x, y, z];

    }
    /// <summary>
    /// Sets the density of gold at position
    /// </summary>
    /// <param name="localpoint">Localpoint.</param>
    /// <param name="density">Density.</param>
    public void SetGoldDensity(Vector3 localpoint, float density)
    {
        var x = (int)(localpoint.x);
        var y = (int)(localpoint.y);
        var z = (int)(localpoint.z);
        if (x < 0 || x >= GeologicalDataResXZ || y < 0 || y >= GeologicalDataResY || z < 0 || z >= GeologicalDataResXZ)
            return;
        GeologicalGoldData[x, y, z] += density * _goldDataScale.x * _goldDataScale.y * _goldDataScale.z;
        _lastGold.Set(x, y, z);
        if (density > 0)
        {
            _refreshGoldMesh = true;
        }
    }

    /// <summary>
    /// Conver the Rectangle in WorldSpace to the gold transform space
    /// </summary>
    /// <returns>The rectangle in gold coords.</returns>
    /// <param name="rect">Rect.</param>
    public Rectangle ConvertToGoldCoords(Rectangle rect)
    {
        Rectangle mRect = new Rectangle(ConverWorldToGoldCoord(rect.Center), ConverWorldToGoldCoord(rect._a), ConverWorldToGoldCoord(rect._b), ConverWorldToGoldCoord(rect._c), ConverWorldToGoldCoord(rect._d));
        return mRect;
    }

    /// <summary>
    /// Saves ownership and soft dirt always; saves the gold grid only when geological data exists,
    /// the terrain is not small and this terrain is owned; saves the packed dirt flags only when
    /// the splat map has the dirt layer; then saves a count and one JSON entry per drill point.
    /// </summary>
    public override List<XmlKey> Serialize()
    {
        List<XmlKey> keys = base.Serialize();
        keys.Add(new XmlKey("IsOwner", IsOwner));
        keys.Add(new XmlKey("SoftDirt", Utils.SerializeToBinaryString(_softDirt)));
        if (_hasGeologicalData && !IsSmall&&IsOwner)
            keys.Add(new XmlKey("GeologicalGoldData", Utils.SerializeToBinaryString(GeologicalGoldData)));
        float[,,] map = _terrainData.GetAlphamaps(0, 0, _alphamapWidth, _alphamapHeight);
        if (map.GetLength(2) > SoftDirtLayer)
        {
            byte[,] packedAlphas = PackAlphas(map);
            keys.Add(new XmlKey("PackedAlphas", Utils.SerializeToBinaryString(packedAlphas)));
        }
        keys.Add(new XmlKey("GoldDrillPointsC", GoldDrillPoints.Count));
        for (int i = 0; i < GoldDrillPoints.Count; i++)
        {
            var tag = i.ToString();
            keys.Add(new XmlKey("GoldDrillPoints" + tag, JsonUtility.ToJson(GoldDrillPoints[i])));
        }

        return keys;
    }

    /// <summary>
    /// Stores one bit per alpha cell, set when the dirt weight is above 0.8, packing 8 cells of the
    /// first dimension into a byte. A width of 1024 needs 128 bytes, and cell 13 is bit 5 of byte
    /// 1.
    /// </summary>
    private byte[,] PackAlphas(float[,,] alphas)
    {
        int width = alphas.GetLength(0);
        int height = alphas.GetLength(1);
        int bytewidth = Mathf.CeilToInt(alphas.GetLength(0)/8f);
        byte[,] retval = new byte[bytewidth, height];
        for (int i = 0; i < width; i++)
        {
            int byteindex = i / 8;
            int bitindex = i % 8;
            for (int j = 0; j < height; j++)
            {
                byte valuetoadd = alphas[i, j, SoftDirtLayer] > .8 ? (byte) 1 : (byte) 0;
                retval[byteindex, j] |= (byte)(valuetoadd << bitindex);
            }
        }
        return retval;
    }

    /// <summary>
    /// The gold grid is only held as a string here and decoded in AfterDeserialize; drill points
    /// are read by index until the first missing key, without using the stored count.
    /// </summary>
    public override void Deserialize(List<XmlKey> data)
    {
        base.Deserialize(data);
        XmlKey k;
        if ((k = data.GetXmlKey("IsOwner")) != null) IsOwner = k.GetBool();
        if ((k = data.GetXmlKey("SoftDirt")) != null) _softDirt = Utils.DeserializeFromBinaryString<float[,]>(k.GetString());
        _geologicalGoldDataString = data.GetXmlKey("GeologicalGoldData")?.GetString();
        if ((k = data.GetXmlKey("PackedAlphas")) != null)
        {
            float[,,] map = _terrainData.GetAlphamaps(0, 0, _alphamapWidth, _alphamapHeight);
            UnpackAlphas(Utils.DeserializeFromBinaryString<byte[,]>(k.GetString()), ref map);
            _terrainData.SetAlphamaps(0, 0, map);
        }
        GoldDrillPoints.Clear();
        for (int i = 0; (k = data.GetXmlKey("GoldDrillPoints" + i)) != null; i++)
            GoldDrillPoints.Add(JsonUtility.FromJson<GoldDrillData>(k.GetString()));
    }

    /// <summary>
    /// Restores the saved grid when one exists and this terrain is owned; otherwise it regenerates
    /// gold from the loaded heights, so dug-out ground stays empty.
    /// </summary>
    public override void AfterDeserialize()
    {
        base.AfterDeserialize();
        if (!string.IsNullOrEmpty(_geologicalGoldDataString) && IsOwner)
        {
            GeologicalGoldData = Utils.DeserializeFromBinaryString<float[, ,]>(_geologicalGoldDataString);
        } else
        {
            SetDefaultGold(true);
        }
    }

    /// <summary>
    /// Holds the saved grid between Deserialize and AfterDeserialize.
    /// </summary>
    private string _geologicalGoldDataString;

    private void SubtleAddGold()
    {
        if (_hasGeologicalData)
        {
            for (var i = 0; i < GeologicalDataResXZ; i++)
                for (var j = 0; j < GeologicalDataResY; j++)
                    for (var k = 0; k < GeologicalDataResXZ; k++)
                        if (IsGeologicalGoldData[i, j, k])
                        {
                            var tocopy = (GoldDensityExtra + UnityEngine.Random.Range(-.2f, .2f) * GoldDensityExtra)*_goldDataVolume;
                            if(tocopy>GeologicalGoldData[i,j,k])
                            {
                                GeologicalGoldData[i, j, k] = tocopy;
                            }
                        }
        }
    }

    /// <summary>
    /// A set bit turns that alpha cell into pure soft dirt; cells with a clear bit keep their
    /// current weights.
    /// </summary>
    private void UnpackAlphas(byte[,] packed, ref float[,,] alphas)
    {
        int width = alphas.GetLength(0);
        int height = alphas.GetLength(1);
        int depth = alphas.GetLength(2);
        int bytewidth = Mathf.CeilToInt(alphas.GetLength(0) / 8f);
        for (int i = 0; i < width; i++)
        {
            int byteindex = i / 8;
            int bitindex = i % 8;
            for (int j = 0; j < height; j++)
            {

                var value = packed[byteindex, j] & (1 << bitindex);
                if (value != 0)
                {
                    for (int k = 0; k < depth; k++)
                    {
                        alphas[i, j, k] = 0;
                    }
                    alphas[i,j,SoftDirtLayer] = 1;
                }
            }
        }
    }
}
