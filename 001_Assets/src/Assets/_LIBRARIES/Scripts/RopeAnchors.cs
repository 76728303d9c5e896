/*
 * Attachment points on a body; Taken marks anchors already holding a rope.
 */
using UnityEngine;

public class RopeAnchors : MonoBehaviour
{
    public Transform[] Anchors;
    [HideInInspector]
    public bool[] Taken;
    void Start()
    {
        Taken = new bool[Anchors.Length];
    }
}
