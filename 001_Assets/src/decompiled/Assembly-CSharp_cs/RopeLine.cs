/*
 * Draws a tube through the points in joints using a TubeRenderer on a child object. BuildRope
 * creates that child on first use, sets the material's texture tiling, and sizes the renderer and
 * position arrays to the joint count. It then raises the rope flag. The next LateUpdate copies the
 * joint positions into the renderer once and clears the flag, so later changes to joints appear
 * only after another BuildRope.
 */
using System.Collections.Generic;

using UnityEngine;

public class RopeLine : MonoBehaviour
{
	public float ropeWidth = 0.5f;

	public float ropeDrag = 0.1f;

	public float ropeMass = 0.5f;

	public int radialSegments = 6;

	public bool startRestrained = true;

	/// <summary>
	/// Starts at 4 and is replaced by the joint count on each BuildRope.
	/// </summary>
	protected int segments = 4;

	public Transform target;

	public List<Vector3> joints;

	private Vector3[] segmentPos;

	private TubeRenderer line;

	public Material material;

	private bool rope;

	public Vector3 swingAxis = new Vector3(0f, 1f, 0f);

	public float swing1Limit = 20f;

	public float lowTwistLimit;

	public float highTwistLimit;

	public bool endRestrained;

	public Vector2 TilingMultiply = Vector3.one;

	public bool useMeshCollision;

	public GameObject tubeRenderer;

	public virtual void ClearJoints()
	{
		this.joints.Clear();
	}

	private void OnDrawGizmos()
	{
		if ((bool)this.target)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(base.transform.position, this.target.position);
			Gizmos.DrawWireSphere((base.transform.position + this.target.position) / 2f, this.ropeWidth);
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(base.transform.position, this.ropeWidth);
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(this.target.position, this.ropeWidth);
		}
		else
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(base.transform.position, this.ropeWidth);
		}
	}

	protected virtual void LateUpdate()
	{
		if (rope)
		{
			// segmentPos was sized to joints.Count in BuildRope, so the loop fits only if joints
			// has not grown since then.
			for (int i = 0; i < joints.Count; i++)
			{
				segmentPos[i] = joints[i];
			}
			line.refresh = true;
			line.SetPoints(segmentPos, ropeWidth, Color.white);
			line.enabled = true;
			rope = false;
		}
	}

	public virtual void BuildRope()
	{
		if (tubeRenderer == null)
		{
			tubeRenderer = new GameObject("TubeRenderer_" + base.gameObject.name);
			tubeRenderer.transform.SetParent(base.transform);
			line = tubeRenderer.AddComponent<TubeRenderer>();
			line.useMeshCollision = useMeshCollision;
		}
		if (material != null)
		{
			// Reads segments before it is updated below, so the first build tiles the texture 6
			// times (4 + 2) along its length, times TilingMultiply.y.
			material.SetTextureScale("_MainTex", new Vector2(1f * TilingMultiply.x, ((float)segments + 2f) * TilingMultiply.y));
			if ((bool)material.GetTexture("_BumpMap"))
			{
				material.SetTextureScale("_BumpMap", new Vector2(1f * TilingMultiply.x, ((float)segments + 2f) * TilingMultiply.y));
			}
		}
		segments = joints.Count;
		// With no joints, the arrays are not rebuilt and the rope flag stays false, so LateUpdate
		// pushes nothing.
		if (joints.Count >= 1)
		{
			line.vertices = new TubeRenderer.TubeVertex[segments];
			line.crossSegments = radialSegments;
			line.SetMaterial(material);
			segmentPos = new Vector3[segments];
			rope = true;
		}
	}
}
