/*
 * Holds transforms that AreaVisbilityManage reads to choose which area groups to enable.
 */
using System.Collections.Generic;
using TerrainUtils;
using UnityEngine;
namespace GoldDigger
{
    public class AreaTerrainOcclusion : MonoBehaviour
    {
        public List<Transform> hited = new List<Transform>();
    }
}
