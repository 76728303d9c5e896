/*
 * A rope variant that hands its Rigidbody list Rjoints to a TubeRenderer3, passing the bodies
 * themselves instead of a one-time copy of their positions. LateUpdate is overridden with an empty
 * body, so the base class's copy step never runs. BuildRope first passes InvertZ to an optional
 * myropes and calls its BuildRope. Clear destroys the renderer object so the next build creates a
 * new one.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class RopeLineDynamic : RopeLine
{
	public List<Rigidbody> Rjoints;

	public int MidPoints = 3;

	public bool CalculateMidPoints = true;

	private TubeRenderer3 lined;

	public MyRopesDynamic myropes;

	internal bool InvertZ;

	public override void ClearJoints()
	{
		// Empties only Rjoints; the base joints list is left as it is.
		this.Rjoints.Clear();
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

	protected override void LateUpdate()
	{
	}

	public override void BuildRope()
	{
		if ((bool)this.myropes)
		{
			this.myropes.InvertZ = this.InvertZ;
			this.myropes.BuildRope();
		}
		Debug.Log("BuildLog");
		if (this.tubeRenderer == null)
		{
			this.tubeRenderer = new GameObject("TubeRenderer_" + base.gameObject.name);
			this.lined = this.tubeRenderer.AddComponent<TubeRenderer3>();
			this.tubeRenderer.transform.SetParent(base.transform);
			this.lined.useMeshCollision = this.useMeshCollision;
			// Set to true at creation, then replaced by the field's value when there are joints to
			// send.
			this.lined.CalculateMidPoints = true;
		}
		if (this.material != null)
		{
			// As in the base class, segments here still holds the previous joint count.
			this.material.SetTextureScale("_MainTex", new Vector2(1f * this.TilingMultiply.x, ((float)this.segments + 2f) * this.TilingMultiply.y));
			if ((bool)this.material.GetTexture("_BumpMap"))
			{
				this.material.SetTextureScale("_BumpMap", new Vector2(1f * this.TilingMultiply.x, ((float)this.segments + 2f) * this.TilingMultiply.y));
			}
		}
		this.segments = this.Rjoints.Count;
		// With no rigidbodies, the renderer object exists but receives no points.
		if (this.Rjoints.Count >= 1)
		{
			this.lined.crossSegments = this.radialSegments;
			this.lined.material = this.material;
			this.lined.MidPoints = this.MidPoints;
			this.lined.CalculateMidPoints = this.CalculateMidPoints;
			this.lined.InvertZ = this.InvertZ;
			this.lined.SetPoints(this.Rjoints.ToArray(), this.ropeWidth, Color.white);
		}
	}

	internal void Clear()
	{
		if (this.tubeRenderer != null)
		{
			UnityEngine.Object.Destroy(this.tubeRenderer);
			// Clearing the reference makes the next BuildRope create a new renderer object.
			this.tubeRenderer = null;
		}
	}
}
