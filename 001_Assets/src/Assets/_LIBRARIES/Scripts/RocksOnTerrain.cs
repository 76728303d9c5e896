/*
 * Hands rocks over to the terrain in one of two ways. AddRock turns a rock into a tree instance of
 * prototype 0, using its position normalised to the terrain size, its scale and its yaw, and then
 * destroys the rock object. AddRock2 keeps the object, parents it to the terrain and holds at most
 * MaxRocks, destroying the oldest first.
 */
using GoldDigger;
using System.Collections.Generic;
using UnityEngine;
[RequireComponent(typeof(Terrain))]
public class RocksOnTerrain : MonoBehaviour {
    Terrain _myterrain;
    TerrainData _myterrainData;
    int RockIndex = 0;
    TreePrototype _myRockProt;
    public int MaxRocks = 100;
    List<GameObject> _allRocks = new List<GameObject>();
	// Use this for initialization
	void Start () {
        _myterrain = GetComponent<Terrain>();
        _myterrainData = _myterrain.terrainData;
        
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void AddRock (GameObject rock)
    {
        TreeInstance tree;
        tree = new TreeInstance();
        tree.prototypeIndex = RockIndex;
        tree.position = rock.transform.position;
        tree.heightScale = rock.transform.lossyScale.y;
        tree.widthScale = rock.transform.lossyScale.x;

        tree.position = transform.InverseTransformPoint(rock.transform.position);
        // Tree positions are fractions of terrain size. For example, a rock 250 m along x on a 500
        // m terrain gets x = 0.5.
        tree.position.x = tree.position.x / _myterrainData.size.x;
        tree.position.z = tree.position.z / _myterrainData.size.z;
        tree.position.y = tree.position.y / _myterrainData.size.y;

        tree.rotation = rock.transform.rotation.eulerAngles.y;
        tree.color = Color.white;

        _myterrain.AddTreeInstance(tree);

        Destroy(rock);
    }
    public void AddRock2(GameObject rock)
    {
        _allRocks.Add(rock);
        rock.transform.parent = transform;
        if (_allRocks.Count > MaxRocks)
        {
            GameObject OldRock = _allRocks[0];
            _allRocks.RemoveAt(0);
            Destroy(OldRock);
        }
    }
}
