using UnityEngine;

// The worker figure sitting in a machine's cabin; MachineController and EnterVehicleController show and hide it.
public class IKControl : MonoBehaviour
{
}
