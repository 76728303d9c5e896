// Stand-in for Ultimate Rope Editor: Regenerate lays each node's links as plain objects on a straight line; no rope physics.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UltimateRope : MonoBehaviour
{
    [Serializable]
    public class RopeNode
    {
        public GameObject goNode;
        public float fLength = 5f;
        public int nNumLinks = 10;
        public GameObject[] segmentLinks = new GameObject[0];
    }

    public GameObject RopeStart;
    public List<RopeNode> RopeNodes = new List<RopeNode>();
    public float LinkJointAngularXLimit = 30f;
    public float LinkJointAngularYLimit = 30f;
    public float LinkJointAngularZLimit = 30f;

    // Each node's links run from the end of the previous segment (RopeStart first) to the node's object.
    public void Regenerate(bool bResetNonManualLinks = false)
    {
        Vector3 from = RopeStart ? RopeStart.transform.position : transform.position;
        for (int j = 0; j < RopeNodes.Count; j++)
        {
            var node = RopeNodes[j];
            if (node.segmentLinks != null) foreach (var link in node.segmentLinks) if (link) Destroy(link);
            int n = Mathf.Max(node.nNumLinks, 1);
            Vector3 to = node.goNode ? node.goNode.transform.position : from + transform.forward * node.fLength;
            node.segmentLinks = new GameObject[n];
            for (int i = 0; i < n; i++)
            {
                var link = new GameObject(name + " segment " + j + " link " + i);
                link.transform.SetParent(transform, false);
                link.transform.position = Vector3.Lerp(from, to, (i + 0.5f) / n);
                node.segmentLinks[i] = link;
            }
            from = to;
        }
    }
}
