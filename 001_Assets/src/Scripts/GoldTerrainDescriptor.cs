/*
 * Serializable record that names a gold terrain object and its scene, along with ownership, rent
 * status and rent price.
 */
using System;
using UnityEngine;

namespace GoldDigger
{
    [Serializable]
    public class GoldTerrainDescriptor
    {
        public string TerrainObjectName;
        public string SceneName;
        public bool Owner;
        public bool Rent;
        public int RentPrice;
        public GoldTerrainDigger currSceneObject;
    }
}
