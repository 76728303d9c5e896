using UnityEngine;

// A thrown lump of dirt ("Prefabs/VolumeDirt", tag "VolumeDirt") carrying gold and magnetite.
// Machines and wash plants take its load on contact; a lump that lands on a claim's terrain
// is added back to that terrain and removed.
public class VirtualVolumeDirt : MonoBehaviour
{
    public float DirtVolume;
    public float Gold;
    public float Magnetite;

    private void OnCollisionEnter(Collision collision)
    {
        GoldTerrainDigger terrain = collision.gameObject.GetComponent<GoldTerrainDigger>();
        if (terrain == null)
            return;
        Terrain surface = terrain.GetComponent<Terrain>();
        Vector3 pos = transform.position;
        if (surface != null && pos.y > surface.transform.position.y + surface.SampleHeight(pos) + transform.lossyScale.y)
            return;
        if (DirtVolume > 0f)
            terrain.AddVolumeDirt(this);
        Destroy(gameObject);
    }
}
