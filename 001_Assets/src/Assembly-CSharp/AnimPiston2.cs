/*
 * A plain helper that turns ThisTransform and ConnectedBody to face each other along the line
 * between them. Both fields must be set before each Update call.
 */
using UnityEngine;

public class AnimPiston2
{
    public Transform ConnectedBody;
    public Transform ThisTransform;

    public void Update()
    {
        var p1P = ConnectedBody.position - ThisTransform.position;
        p1P.Normalize();
        ThisTransform.forward = p1P;
        ConnectedBody.forward = -p1P;
    }
}
