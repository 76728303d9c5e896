// Stand-in for Fluvio's water base component: the type only (the project holds it in a field).
using UnityEngine;

public class FluvioWaterBase : MonoBehaviour { }
