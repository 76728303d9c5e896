using UnityEngine;

// On an orbit-camera target point: the MouseOrbit settings used while that point is watched.
public class CameraTargetPointParams : MonoBehaviour
{
	public CameraTargetPointParamsS Params = new CameraTargetPointParamsS();
}
