/*
 * Waits a set time after a rock spawns and then decides its fate. If the rock is resting on
 * dynamic terrain, it is handed to that terrain's RocksOnTerrain and collision with IgoredCollider
 * is restored; otherwise the rock is destroyed. The collision callbacks keep track of which
 * terrain, if any, the rock is touching.
 */
using UnityEngine;
using System.Collections;
using WPM;

public class KillRock : MonoBehaviour 
{
    public float WaitTime = 5f;

    /// <summary>
    /// A collider the rock ignores at first; once the rock settles on terrain, collision with it is
    /// turned back on.
    /// </summary>
    internal BoxCollider IgoredCollider;

    void Start()
    {
        StartCoroutine(WaitAndDestroy());
    }

    private Terrain _myterrain;

    public IEnumerator WaitAndDestroy()
    {
        yield return new WaitForSeconds(WaitTime);
        // The terrain reference is read only when the wait ends, so the rock must be touching
        // dynamic terrain at that moment to survive.
        if (_myterrain)
        {
            RocksOnTerrain rot = _myterrain.GetComponent<RocksOnTerrain>();
            if (rot)
            {
                rot.AddRock2(gameObject);
            }

            Collider col = GetComponent<Collider>();
            if (IgoredCollider)
            {
                // Passing false ends the ignore, so the rock and this collider collide again.
                Physics.IgnoreCollision(col, IgoredCollider, false);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "DynamicTerrain")
        {
            _myterrain = collision.collider.gameObject.GetComponent<Terrain>();
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.collider.tag == "DynamicTerrain")
        {
            // Leaving any dynamic-terrain collider clears the reference, even if another terrain
            // is still being touched.
            _myterrain = null;
        }
    }
}
