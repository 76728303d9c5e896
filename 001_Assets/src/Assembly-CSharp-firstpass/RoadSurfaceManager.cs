/*
 * Finds the dust particle material for a physics material among the singleton's RoadSurfaces.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RoadSurfaceManager : Singleton<RoadSurfaceManager> {
  public List<RoadSurface> RoadSurfaces;

  public static Material GetDustParticleMaterialFor(PhysicMaterial physMaterial) {
    if (physMaterial == null || Singleton<RoadSurfaceManager>.Instance.RoadSurfaces.Count == 0) {
      return null;
    }
    // Matches by name containment, so "Gravel (Instance)" still finds "Gravel"; SingleOrDefault
    // throws when two surfaces match.
    RoadSurface roadSurface = Singleton<RoadSurfaceManager>.Instance.RoadSurfaces.SingleOrDefault((RoadSurface o) => physMaterial.name.Contains(o.PhysMaterial.name));
    return roadSurface == null ? null : roadSurface.DustParticleMaterial;
  }
}
