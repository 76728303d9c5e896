/*
 * Pairs a physics material with a dust particle material, serializable for Unity.
 */
using System;
using UnityEngine;

[Serializable]
public class RoadSurface {

	public PhysicMaterial PhysMaterial;
	public Material DustParticleMaterial;

}
