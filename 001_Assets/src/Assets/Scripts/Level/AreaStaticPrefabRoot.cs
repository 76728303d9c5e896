/*
 * Marks an object for regrouping under its nearest AreaGroup; holds one transform reference.
 */
using UnityEngine;

public class AreaStaticPrefabRoot : MonoBehaviour
{
    public Transform MyOldRoot;
}
