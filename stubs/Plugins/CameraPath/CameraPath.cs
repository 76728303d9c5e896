// Stand-in for Camera Path Animator: the component types only (the project holds them in fields).
using UnityEngine;

public class CameraPath : MonoBehaviour { }

public class CameraPathAnimator : MonoBehaviour { }
