/*
 * Database asset type whose list holds EGCloudsSet entries.
 */
using UnityEngine;

namespace DalvoDor.EGSystem
{
    [System.Serializable]
    public class CloudsSetsDB : EGDatabase<EGCloudsSet>
    {
    }
}
