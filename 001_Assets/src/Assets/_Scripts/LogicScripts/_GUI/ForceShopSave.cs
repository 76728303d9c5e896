/*
 * Runs the referenced SaveMe's Awake, then removes this component.
 */
using UnityEngine;
using SaveSystem;

public class ForceShopSave : MonoBehaviour
{
    public SaveMe SaveToForce;

    void Awake()
    {
        SaveToForce.Awake();
        Destroy(this);
    }

}
