/*
 * Base MonoBehaviour for components that can record an angle curve. GatherCurve does nothing here,
 * and the animation recorders override it to start their sampling coroutine.
 */
using UnityEngine;

public class ITakeAngle : MonoBehaviour
{
    public ITakeAngle()
    {
    }

    public virtual void GatherCurve()
    { }
}
