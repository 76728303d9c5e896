/*
 * Scene tooling for the GameObject's own scene. It sorts SaveMe components into dynamic ones,
 * whose SaveID matches a SaveMe on a prefab spawned by CheckpointManager, and static ones. It
 * lists spawned prefabs without a SaveMe, moves the sorted objects under the GameplayObjects of
 * the AreaStreamer whose sceneName matches this scene, and can reset a transform hierarchy to zero
 * while keeping grandchildren in place. CheckSaveMe must run before the move methods, which read
 * its lists.
 */
using SaveMe = SaveSystem.SaveMe;
using System.Collections.Generic;
using GoldDigger;
using GoldDigger.Transport;
using GoldDiggerS;
using SaveSystem;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class CheckScene : MonoBehaviour
{
	public List<SaveMe> SaveMeDynamic = new List<SaveMe>();
	public List<SaveMe> SaveMeStatic = new List<SaveMe>();
	public List<GameObject> ManagerPrefabs = new List<GameObject>();
	public Transform MainTransformToFix;
	public void CheckSaveMe()
	{
		// Clearing first keeps repeated runs from adding duplicates.
		SaveMeDynamic.Clear();
		SaveMeStatic.Clear();
		var currentScene = this.gameObject.scene;
		var roots = currentScene.GetRootGameObjects();
		var Manager = FindObjectOfType<CheckpointManager>();
		foreach (GameObject root in roots)
		{
			// The true argument includes inactive objects.
			var save = root.GetComponentsInChildren<SaveMe>(true);
			for (int i = 0; i < save.Length; i++)
			{
				var saveMe = save[i];
				// Dynamic means some spawnable prefab has a SaveMe with the same SaveID. All other
				// SaveMe components count as static.
				if (Manager.SpawnedPrefabs.FirstOrDefault(d => d.Prefab != null && d.Prefab.GetComponent<SaveMe>() != null && d.Prefab.GetComponent<SaveMe>().SaveID == saveMe.SaveID) != null)
				{
					SaveMeDynamic.Add(saveMe);
				}
				else
				{
					SaveMeStatic.Add(saveMe);
				}
			}
		}
	}
	public void CheckManager()
	{
		var Manager = FindObjectOfType<CheckpointManager>();
		// Keeps only spawned prefabs that have no SaveMe component.
		ManagerPrefabs = Manager.SpawnedPrefabs.Where(d => d.Prefab != null && d.Prefab.GetComponent<SaveMe>() == null).Select(d => d.Prefab).ToList();
	}
	public void MoveDynamicToMainScene()
	{
		var ars = FindObjectsOfType<AreaStreamer>();
		foreach (AreaStreamer ar in ars)
		{
			if (ar.sceneName == this.gameObject.scene.name)
			{
				foreach (SaveMe save in SaveMeDynamic)
				{
					// The object is unparented first because MoveGameObjectToScene only moves root
					// objects, then it is reparented in the target scene.
					save.transform.SetParent(null);
					SceneManager.MoveGameObjectToScene(save.gameObject, ar.gameObject.scene);
					save.transform.SetParent(ar.GameplayObjects);
				}
			}
		}
	}
	public void MoveStaticToMainScene()
	{
		var ars = FindObjectsOfType<AreaStreamer>();
		foreach (AreaStreamer ar in ars)
		{
			if (ar.sceneName == this.gameObject.scene.name)
			{
				foreach (SaveMe save in SaveMeStatic)
				{
					save.transform.SetParent(null);
					SceneManager.MoveGameObjectToScene(save.gameObject, ar.gameObject.scene);
					save.transform.SetParent(ar.GameplayObjects);
				}
			}
		}
	}

	/// <summary>
	/// Zeroes the local position of MainTransformToFix and its children while restoring each
	/// grandchild's world position. With the parent at (5,0,0) and a child at local (1,0,0), a
	/// grandchild at world (10,0,0) stays there and its local position becomes (10,0,0).
	/// </summary>
	internal void FixH()
	{
		// World positions are recorded before anything moves, because moving a parent moves every
		// descendant.
		var points = new Vector3[MainTransformToFix.childCount][];
		var childs = new Transform[MainTransformToFix.childCount];
		for (int i = 0; i < childs.Length; i++)
		{
			childs[i] = MainTransformToFix.GetChild(i);
			points[i] = new Vector3[childs[i].childCount];
			for (int j = 0; j < childs[i].childCount; j++)
			{
				points[i][j] = childs[i].GetChild(j).position;
			}
		}
		MainTransformToFix.localPosition = Vector3.zero;
		for (int i = 0; i < childs.Length; i++)
		{
			childs[i].localPosition = Vector3.zero; ;
		}
		for (int i = 0; i < childs.Length; i++)
		{
			for (int j = 0; j < childs[i].childCount; j++)
			{
				childs[i].GetChild(j).position = points[i][j];
			}
		}
	}
}
