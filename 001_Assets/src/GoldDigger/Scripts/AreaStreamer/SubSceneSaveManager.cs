/*
 * When any collider enters this trigger, the nearest SaveMe on it or its parents is reassigned to
 * this object's scene.
 */
using GoldDiggerS;
using UnityEngine;

public class SubSceneSaveManager : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        var sm = GetTheOldestSaveMe(other.gameObject);
        if (sm)
        {
            sm.MySceneName = gameObject.scene.name;
        }
    }

    SaveMe GetTheOldestSaveMe(GameObject obj)
    {
        return obj.GetComponentInParent<SaveMe>();
    }
}
