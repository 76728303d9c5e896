/*
 * A world-space status marker with four coloured quads, of which SetState shows one at a time. All
 * quads share one static quad mesh, built on first use. The green quad's material and child text
 * show a fill percentage through SetPerc. While the HUD object is inactive, Update hides every
 * quad and SetState ignores changes. When the HUD comes back, the last accepted state is shown
 * again.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

namespace GoldDigger
{
public class Indicator : MonoBehaviour
{
	public enum State
	{
		White,
		Gray,
		Green,
		Red
	}

	/// <summary>
	/// Shared by every Indicator; it is built from the Size of the first instance that needs it,
	/// and later instances reuse it whatever their own Size.
	/// </summary>
	public static Mesh BilboardMesh = null;

	public GameObject White;
	public GameObject Gray;
	public GameObject Green;
	public GameObject Red;

	public Indicator.State StartState = Indicator.State.Gray;
	public float Size = 1f;

	private Material GreenMat;
	private TextMesh mytext;

	/// <summary>
	/// Records the last state SetState accepted, so Update can restore it after the HUD is hidden
	/// and shown again.
	/// </summary>
	private Indicator.State LastState = Indicator.State.Gray;
	/// <summary>
	/// Holds the HUD's active flag from the previous frame, so the hidden-to-shown change can be
	/// detected.
	/// </summary>
	private bool LastHUDEnabled = true;

	public virtual void Awake()
	{
		this.CreateBilboard(this.White.GetComponent<MeshFilter>());
		this.CreateBilboard(this.Gray.GetComponent<MeshFilter>());
		this.CreateBilboard(this.Green.GetComponent<MeshFilter>());
		this.CreateBilboard(this.Red.GetComponent<MeshFilter>());

		this.SetState(this.StartState);

		this.White.transform.localScale = Vector3.one;
		this.Gray.transform.localScale = Vector3.one;
		this.Green.transform.localScale = Vector3.one;
		this.Red.transform.localScale = Vector3.one;

		// Reading material gives this renderer its own material instance, so the _Mask changes in
		// SetPerc affect only this indicator.
		this.GreenMat = this.Green.GetComponent<Renderer>().material;

		this.mytext = this.Green.GetComponentInChildren<TextMesh>();
	}

	public virtual void Update()
	{
		if (!Singleton<HUD>.Instance.gameObject.activeSelf)
		{
			this.White.SetActive(false);
			this.Gray.SetActive(false);
			this.Green.SetActive(false);
			this.Red.SetActive(false);
		}
		else if (!this.LastHUDEnabled)
		{
			// Runs once, on the first frame after the HUD becomes active again; SetState ignored
			// any requests made while the HUD was hidden, so the state from before hiding comes
			// back.
			this.SetState(this.LastState);
		}

		this.LastHUDEnabled = Singleton<HUD>.Instance.gameObject.activeSelf;
	}

	public virtual void SetPerc(float perc)
	{
		// The shader mask gets the unclamped value, and only if the material has a _Mask property.
		if (this.GreenMat != null && this.GreenMat.HasProperty("_Mask"))
		{
			this.GreenMat.SetFloat("_Mask", perc);
		}

		if (this.mytext)
		{
			if (perc > 0)
			{
				// The text is clamped to 0–1 and formatted as a whole percent, so 0.456 shows as
				// about 46 percent and 1.3 shows as 100 percent; any value of 0 or less clears the
				// text.
				this.mytext.text = String.Format("{0:P0}", Mathf.Clamp01(perc));
			}
			else
			{
				this.mytext.text = string.Empty;
			}
		}
	}

	public virtual void SetState(Indicator.State state)
	{
		// With the HUD inactive, the request is dropped and LastState stays unchanged.
		if (!Singleton<HUD>.Instance.gameObject.activeSelf)
		{
			return;
		}

		switch (state)
		{
		case Indicator.State.White:
			this.White.SetActive(true);
			this.Gray.SetActive(false);
			this.Green.SetActive(false);
			this.Red.SetActive(false);
			break;
		case Indicator.State.Gray:
			this.White.SetActive(false);
			this.Gray.SetActive(true);
			this.Green.SetActive(false);
			this.Red.SetActive(false);
			break;
		case Indicator.State.Green:
			this.White.SetActive(false);
			this.Gray.SetActive(false);
			this.Green.SetActive(true);
			this.Red.SetActive(false);
			break;
		case Indicator.State.Red:
			this.White.SetActive(false);
			this.Gray.SetActive(false);
			this.Green.SetActive(false);
			this.Red.SetActive(true);
			break;
		}

		this.LastState = state;
	}

	private void CreateBilboard(MeshFilter meshFilter)
	{
		// Builds a single quad from (0,0) to (Size,Size) in the XY plane: two triangles over four
		// corners, normals along −Z, and UVs covering the full texture.
		if (Indicator.BilboardMesh == null)
		{
			Mesh mesh = new Mesh();
			// The first caller's filter takes the mesh before it is filled in; later callers take
			// the finished shared mesh.
			meshFilter.mesh = mesh;

			Vector3[] vertices = new Vector3[4];
			vertices[0] = new Vector3(0f, 0f, 0f);
			vertices[1] = new Vector3(this.Size, 0f, 0f);
			vertices[2] = new Vector3(0f, this.Size, 0f);
			vertices[3] = new Vector3(this.Size, this.Size, 0f);
			mesh.vertices = vertices;

			int[] triangles = new int[6];
			triangles[0] = 0;
			triangles[1] = 2;
			triangles[2] = 1;
			triangles[3] = 2;
			triangles[4] = 3;
			triangles[5] = 1;
			mesh.triangles = triangles;

			Vector3[] normals = new Vector3[4];
			normals[0] = -Vector3.forward;
			normals[1] = -Vector3.forward;
			normals[2] = -Vector3.forward;
			normals[3] = -Vector3.forward;
			mesh.normals = normals;

			Vector2[] uv = new Vector2[4];
			uv[0] = new Vector2(0f, 0f);
			uv[1] = new Vector2(1f, 0f);
			uv[2] = new Vector2(0f, 1f);
			uv[3] = new Vector2(1f, 1f);
			mesh.uv = uv;

			Indicator.BilboardMesh = mesh;
		}
		else
		{
			meshFilter.mesh = Indicator.BilboardMesh;
		}

		// Queue 2501 is just above the 2500 boundary between the opaque and transparent queues, so
		// the quads draw after opaque geometry.
		meshFilter.GetComponent<MeshRenderer>().material.renderQueue = 2501;
	}
}
}
