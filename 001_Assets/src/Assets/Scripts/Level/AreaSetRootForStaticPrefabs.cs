/*
 * Declares inspector fields for a root name, prefix, prefab list and an object to check.
 */
using GoldDigger;
using System.Collections.Generic;
using UnityEngine;

public class AreaSetRootForStaticPrefabs : MonoBehaviour
{
    public string RootName, Prefix;
    List<AreaGroup> AreasGroup = new List<AreaGroup>();
    public GameObject[] AllPrefabs;
    public GameObject CheckThis;
}
