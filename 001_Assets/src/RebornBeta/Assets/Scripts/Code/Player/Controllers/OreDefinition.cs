 /*
  * Serializable pairing of an OreType with a prefab, editable in the Unity inspector.
  */
 using UnityEngine;

 [System.Serializable]
 public class OreDefinition
 {
     public OreType Type;
     public GameObject Prefab;
 }
