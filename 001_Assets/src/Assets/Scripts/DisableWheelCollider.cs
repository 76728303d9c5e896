using UnityEngine;

public class DisableWheelCollider : MonoBehaviour
{
    public GameObject MyWheel;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// The wheel is active only after an attach ends and hidden after a detach ends.
    /// </summary>
    void OnAttachEnd()
    {
        MyWheel.SetActive(true);
    }

    void OnDetachEnd()
    {
        MyWheel.SetActive(false);
    }
}
