using TerrainUtils;
using UnityEngine;

public class TerrainDeformer : TerrainDeformerBase
{
    public ParticleSystem MyParticleSystem;
    protected Projector _projector;

    protected virtual void Start()
    {
        if (_projector == null)
            _projector = GetComponentInChildren<Projector>(true);
    }

    protected virtual void Update()
    {
        if (_heightsChanged)
        {
            SetAreaHeights(_tAreaX, _tAreaZ, _tAreaW, _tAreaH, _heights);
            _heightsChanged = false;
            _ShouldSaveHeights = _ShouldSaveAlphas = true;
        }
    }

    public bool CalculateBox(Vector3 hitPoint, Vector3 forward, Vector3 right, float force, float halfsize, float depthScale)
    {
        BoxingRectangle box = CreateBox(hitPoint, forward, right);
        return box.CalculateNewHeightsForWheel(halfsize / _terrainData.heightmapScale.y, depthScale);
    }

    public void CalculateSmooth(Vector3 hitPoint, Vector3 forward, Vector3 right, float force, float radius, float radiusMin)
    {
        Rectangle rect = new Rectangle(hitPoint, forward, right);
        BoxingRectangle box = CreateBox(hitPoint, forward, right);
        box.SmoothSpikesForWheel(rect.ConvertToTerrainCoordsBoxing(this), radius / _terrainData.heightmapScale.y, radiusMin / _terrainData.heightmapScale.y);
    }

    BoxingRectangle CreateBox(Vector3 hitPoint, Vector3 forward, Vector3 right)
    {
        BoxingRectangle inner = new Rectangle(hitPoint, forward, right).ConvertToTerrainCoordsBoxing(this);
        BoxingRectangle box = inner.CreateExpanded(2f);
        box.ComputeRectMask(inner);
        box.Parent = this;
        box.HeightData = GetAreaHeights(box);
        return box;
    }

    public float GetObjectivePct()
    {
        return _objectivePct;
    }

    public bool IsObjectiveCompleted()
    {
        return _objectivePct >= 1f;
    }
}
