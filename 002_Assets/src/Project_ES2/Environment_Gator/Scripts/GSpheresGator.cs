using System.Collections.Generic;
using UnityEngine;

// The gradient sky spheres of the legacy Environment Gator: GSLayers layers under the EG root,
// plus a starfield sphere and a dome top when asked; hidden while the clock is hooked to a new time.
public class GSpheresGator
{
    private static GSpheresGator _instance;
    private readonly List<GameObject> _spheres = new List<GameObject>();

    public static GSpheresGator Instance
    {
        get { return _instance ?? (_instance = new GSpheresGator()); }
    }

    public void Initialize(Transform root, bool starfield, int gsLayers, bool domeTop)
    {
        _spheres.Clear();
        for (int i = 0; i < gsLayers; i++)
            _spheres.Add(Sphere(root, "GSphere_" + i));
        if (starfield)
            _spheres.Add(Sphere(root, "GSphere_Starfield"));
        if (domeTop)
            _spheres.Add(Sphere(root, "GSphere_DomeTop"));
    }

    public void PerformHookUp(bool done)
    {
        foreach (GameObject sphere in _spheres)
            if (sphere != null)
                sphere.SetActive(done);
    }

    private static GameObject Sphere(Transform root, string name)
    {
        Transform existing = root.Find(name);
        if (existing != null)
            return existing.gameObject;
        GameObject sphere = new GameObject(name);
        sphere.transform.SetParent(root, false);
        return sphere;
    }
}
