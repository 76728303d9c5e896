/*
 * Sets IsColliding on any trigger entry and clears it on any exit.
 */
using UnityEngine;

public class CheckSelfCollision : MonoBehaviour
{
    public bool IsColliding = false;

    void OnTriggerEnter()
    {
        IsColliding = true;
    }
    void OnTriggerExit()
    {
        IsColliding = false;
    }
}
