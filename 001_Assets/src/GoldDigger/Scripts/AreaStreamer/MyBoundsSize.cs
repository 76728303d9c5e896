/*
 * Stores a radius and bounds, and while selected in the editor draws a translucent green sphere at
 * the bounds centre.
 */
using UnityEngine;

public class MyBoundsSize : MonoBehaviour
{
    public float Radius;
    public Bounds MyBounds;

    private void OnDrawGizmosSelected()
    {
        var col = Color.green;
        col.a = 0.3f;
        Gizmos.color = col;
        Gizmos.DrawSphere(MyBounds.center,Radius);
    }
}
