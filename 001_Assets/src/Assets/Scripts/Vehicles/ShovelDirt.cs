/*
 * Fills a vehicle shovel with a visible dirt load described by two 0..1 scales, EndPointScale and
 * FrontPointScale, whose product is the stored volume. Each frame, Update moves a back point onto
 * a cached surface point of the shovel and a front point between Front2 and Front1, then drags the
 * spawned rock meshes along with the front point. Smooth then tilts and grows the load, reports
 * spilled volume through WysypEvent and sets how many rocks stay active. Lowering the active rock
 * count throws physics copies of the removed rocks. Awake must run before Start, because
 * CreateRocks reads the points and mesh that Awake finds.
 */
using System;
using System.Collections.Generic;
using DebugPlugin;
using SaveSystem;
using UnityEngine;

public class ShovelDirt : DirtBase
{
	protected int _enabledRocksC;

	/// <summary>
	/// Number of active rocks; the setter goes through UpdateRocksNumber, so lowering it throws the
	/// removed rocks out.
	/// </summary>
	public int EnabledRocksC
	{
		get
		{
			return this._enabledRocksC;
		}
		set
		{
			this.UpdateRocksNumber(value);
		}
	}

	public int NumberOfRocks = 10;

	public float AverageRockSize = 1f;

	public Transform Front1;

	public Transform Front2;

	public Transform End1;

	public Transform End2;

	[Range(0f, 1f)]
	public float EndPointScale;

	[Range(0f, 1f)]
	public float FrontPointScale;

	[SerializeField]
	protected Vector3[] _endPoints = new Vector3[PointsC];

	public GameObject RockPrefab;

	public Transform[] Rocks;

	protected Transform _pointBack;

	protected Transform _pointFront;

	protected Vector3 _pointFrontStartPos;

	protected int _rocksC;

	protected float[] _rockOnScale;

	public MeshCollider ShovelMeshCollider;

	protected BoxCollider _shovelBoxCollider;

	protected Transform ShovelTransform;

	protected const int PointsC = 50;

	[Range(1.01f, 1.3f)]
	public float _increase = 1.02f;

	protected float _increaseadd = 0.05f;

	protected float _decrease;

	public AnimatedJoint Shovel;

	public AnimatedJoint Cover;

	protected int IgnoreWheels;


	private void Awake()
	{
		this._pointBack = base.transform.Find("Point_Back");
		this._pointFront = this._pointBack.Find("Point_Front");
		this._shovelBoxCollider = this.ShovelMeshCollider.GetComponent<BoxCollider>();
		this.ShovelTransform = this.ShovelMeshCollider.transform;
		this.IgnoreWheels = LayerMask.NameToLayer("IgnoreWheels");
		this._myMesh = base.GetComponentInChildren<SkinnedMeshRenderer>();
	}

	private void Start()
	{
		this.CreateRocks();
	}

	private void OnEnable()
	{
		// Reciprocal of _increase, e.g. 1.02 gives about 0.980, so one grow step and one shrink
		// step cancel out.
		this._decrease = 1f / this._increase;
	}

	private void CreateRocks()
	{
		Transform transform = this._pointBack.Find("Rocks");
		// The front start position, with x zeroed, is the reference length for every rock's scale
		// factor.
		this._pointFrontStartPos = this._pointFront.localPosition;
		this._pointFrontStartPos.x = 0f;
		Bounds localBounds = this._myMesh.localBounds;
		float x = localBounds.extents.x;
		Mesh sharedMesh = this.RockPrefab.GetComponent<MeshFilter>().sharedMesh;
		for (int i = 0; i < this.NumberOfRocks; i++)
		{
			this.CreateRandomRock(transform, sharedMesh.bounds.extents.x, sharedMesh.bounds.extents.y, x, this._pointFrontStartPos.y);
		}
		// The rock count is read from the children of Rocks, so any children already there are
		// counted alongside the NumberOfRocks new ones.
		this._rocksC = transform.childCount;
		this.Rocks = new Transform[this._rocksC];
		Vector3[] array = new Vector3[this._rocksC];
		this._rockOnScale = new float[this._rocksC];
		for (int j = 0; j < this._rocksC; j++)
		{
			this.Rocks[j] = transform.GetChild(j);
			array[j] = this.Rocks[j].localPosition;
			array[j].x = 0f;
			// Ratio of the rock's y/z distance to the front start's, e.g. a rock at y 0.3, z 0.4
			// against a front start at y 0.6, z 0.8 gives 0.5. Update then keeps that rock at half
			// the front point's current y and z.
			this._rockOnScale[j] = array[j].magnitude / this._pointFrontStartPos.magnitude;
		}
	}

	private void CreateRandomRock(Transform rocksRoot, float extrw, float extrh, float extw, float sizeh)
	{
		GameObject obj = UnityEngine.Object.Instantiate<GameObject>(this.RockPrefab);
		obj.transform.parent = rocksRoot;
		// Uniform scale is drawn between half and all of AverageRockSize; the side range shrinks
		// by the rock's scaled half width so the rock stays inside the mesh width.
		float num = UnityEngine.Random.Range(this.AverageRockSize / 2f, this.AverageRockSize);
		float max = extw - extrw * num;
		float num2 = Nrand.NextValue() * max;
		num2 = Mathf.Clamp(num2, -max, max);
		// The vertical offset stays within half the front height around its middle, again reduced
		// by the rock's scaled half height.
		float num3 = Mathf.Abs(sizeh * 0.5f);
		float max2 = num3 - extrh * num;
		float num4 = Nrand.NextValue() * max2;
		num4 = Mathf.Clamp(num4, -max2, max2);
		obj.transform.localPosition = new Vector3(num2, num4 + sizeh * 0.5f, 0f);
		obj.transform.localScale = new Vector3(num, num, num);
	}

	private void PrepareAmoothPoints()
	{
		Ray ray = default(Ray);
		ray.origin = this.Front1.position;
		Vector3 position = this.End1.position;
		Vector3 position2 = this.End2.position;
		RaycastHit raycastHit = default(RaycastHit);
		Transform parent = this.ShovelMeshCollider.transform.parent;
		this.ShovelMeshCollider.transform.parent = null;
		// Casts PointsC rays from Front1 toward points spread from End2 to End1 and stores each
		// hit in the collider's local space, so the cached surface follows the shovel as it moves.
		for (int i = 0; i < PointsC; i++)
		{
			ray.origin = this.Front1.position;
			Vector3 vector = Vector3.Lerp(position2, position, (float)i / PointsC);
			ray.direction = vector - this.Front1.position;
			this.ShovelMeshCollider.Raycast(ray, out raycastHit, 10f);
			this._endPoints[i] = this.ShovelMeshCollider.transform.InverseTransformPoint(raycastHit.point);
		}
		// Afterwards the collider is parented back and disabled.
		this.ShovelMeshCollider.transform.parent = parent;
		this.ShovelMeshCollider.enabled = false;
	}

	protected virtual void Update()
	{
		// Maps EndPointScale to an index from 0 to 49, e.g. 0.25 gives round(12.25) = 12.
		int num = Mathf.RoundToInt(this.EndPointScale * 49f);
		this._pointBack.position = this.ShovelTransform.TransformPoint(this._endPoints[num]);
		this._pointFront.position = Vector3.Lerp(this.Front2.position, this.Front1.position, this.FrontPointScale);
		Vector3 localPosition = this._pointFront.localPosition;
		for (int i = 0; i < this._rocksC; i++)
		{
			Vector3 localPosition2 = this.Rocks[i].localPosition;
			// Only y and z follow the front point; each rock keeps its own x.
			Vector3 vector = this._rockOnScale[i] * localPosition;
			localPosition2.y = vector.y;
			localPosition2.z = vector.z;
			this.Rocks[i].localPosition = localPosition2;
		}
		if (this.Shovel)
		{
			// Locked2 holds while the shovel and cover angles are less than 5 degrees apart, which
			// stops SmoothOnShovel from draining the full side.
			this.Locked2 = (Mathf.Abs(this.Shovel.Angle - this.Cover.Angle) < 5f);
		}
		this.Smooth();
	}

	private void UpdateRocksNumber(int newNR)
	{
		if (newNR != this._enabledRocksC)
		{
			if (newNR < this._enabledRocksC)
			{
				// Each rock between the new and old count is thrown as a physics copy before it is
				// hidden.
				for (int i = newNR; i < this._enabledRocksC; i++)
				{
					this.ThrowRock(this.Rocks[i]);
				}
			}
			this._enabledRocksC = newNR;
			for (int j = 0; j < this._rocksC; j++)
			{
				// Only the first _enabledRocksC rocks stay active.
				this.Rocks[j].gameObject.SetActive(j <= this._enabledRocksC - 1);
			}
		}
	}

	private void ThrowRock(Transform transform)
	{
		GameObject obj = UnityEngine.Object.Instantiate<GameObject>(transform.gameObject);
		// The copy gets a rigidbody, a box collider shrunk to 80 percent and a KillRock component,
		// and it ignores the shovel box collider when one exists.
		obj.layer = this.IgnoreWheels;
		obj.transform.position = transform.position;
		obj.transform.rotation = transform.rotation;
		obj.AddComponent<Rigidbody>();
		BoxCollider boxCollider = obj.AddComponent<BoxCollider>();
		boxCollider.size = boxCollider.size * 0.8f;
		KillRock killRock = obj.AddComponent<KillRock>();
		if (this._shovelBoxCollider)
		{
			Physics.IgnoreCollision(boxCollider, this._shovelBoxCollider);
			killRock.IgoredCollider = this._shovelBoxCollider;
		}
		if (Singleton<ColliderCheatDraw>.Instance != null)
		{
			Singleton<ColliderCheatDraw>.Instance.AddGameObject(obj);
		}
	}

	private void FloodOf()
	{
	}

	private void AddVolume(float volume)
	{
	}

	protected void Smooth()
	{
		float y = this._pointFront.position.y;
		float y2 = this._pointBack.position.y;
		// The dot product of the front-to-back direction with its horizontal projection is the
		// cosine of the load's slope: 1 when level, near 0 when vertical.
		Vector3 normalized = (this._pointBack.position - this._pointFront.position).normalized;
		Vector3 normalized2 = new Vector3(normalized.x, 0f, normalized.z).normalized;
		float num = Vector3.Dot(normalized, normalized2);
		// Below 0.7, which is about 46 degrees, the load slides toward the lower point.
		if (num < 0.7)
		{
			this.SmoothOnShovel(y, y2);
		}
		if (this._targetvolume > this._currvolume)
		{
			this.SmoothAdd(y, y2, num);
		}
		// When the volume is under 0.05 and the target is also under 0.05, both scales reset to
		// zero.
		float num2 = this.EndPointScale * this.FrontPointScale;
		if (num2 < 0.05f && this._targetvolume < 0.05f)
		{
			this.EndPointScale = 0f;
			this.FrontPointScale = 0f;
			num2 = 0f;
		}
		// A drop in volume lowers the target so SmoothAdd does not refill it, and WysypEvent
		// receives the amount lost.
		if (num2 < this._currvolume)
		{
			this._targetvolume = num2;
			if (this.WysypEvent != null)
			{
				this.WysypEvent(this._currvolume - num2);
			}
		}
		this._currvolume = num2;
		// The rock count follows the volume, e.g. 0.36 with 10 rocks gives 4.
		this.EnabledRocksC = Mathf.RoundToInt(this._currvolume * (float)this.NumberOfRocks);
	}

	private void SmoothAdd(float yfront, float yback, float p_nachylenia)
	{
		// Once one scale is full, the other grows by the whole _increaseadd step each frame until
		// it reaches 1.
		if (this.EndPointScale > 0.99f)
		{
			this.FrontPointScale += this._increaseadd;
			if (this.FrontPointScale > 1f)
			{
				this.FrontPointScale = 1f;
			}
			return;
		}
		if (this.FrontPointScale > 0.99f)
		{
			this.EndPointScale += this._increaseadd;
			if (this.EndPointScale > 1f)
			{
				this.EndPointScale = 1f;
			}
			return;
		}
		// Otherwise the step is split by slope. d is half the cosine, so the higher side gets a
		// share of d and the lower side a share of 1 - d; at a cosine of 0.6 that is 0.015 and
		// 0.035 of a 0.05 step. Equal heights add nothing.
		float d = p_nachylenia * 0.5f;
		float num = d * this._increaseadd;
		float num2 = (1f - d) * this._increaseadd;
		if (yfront > yback)
		{
			this.FrontPointScale += num;
			this.EndPointScale += num2;
		}
		if (yfront < yback)
		{
			this.FrontPointScale += num2;
			this.EndPointScale += num;
		}
		if (this.FrontPointScale > 1f)
		{
			this.FrontPointScale = 1f;
		}
		if (this.EndPointScale > 1f)
		{
			this.EndPointScale = 1f;
		}
	}

	private void SmoothOnShovel(float yfront, float yback)
	{
		// When the front is higher, the back scale grows by _increase and the front shrinks by
		// _decrease until the back is full. After that, the front keeps shrinking only while
		// neither lock holds. A scale at zero stays zero under these multiplications.
		if (yfront > yback)
		{
			if (this.EndPointScale < 1f)
			{
				this.EndPointScale *= this._increase;
				if (this.EndPointScale > 1f)
				{
					this.EndPointScale = 1f;
				}
				this.FrontPointScale *= this._decrease;
			}
			else if (!this.Locked && !this.Locked2)
			{
				this.FrontPointScale *= this._decrease;
			}
		}
		if (yback > yfront)
		{
			if (this.FrontPointScale < 1f)
			{
				this.FrontPointScale *= this._increase;
				if (this.FrontPointScale > 1f)
				{
					this.FrontPointScale = 1f;
				}
				this.EndPointScale *= this._decrease;
			}
			else if (!this.Locked && !this.Locked2)
			{
				this.EndPointScale *= this._decrease;
			}
		}
	}

	public List<XmlKey> Serialize()
	{
		List<XmlKey> list = new List<XmlKey>();
		list.Add(new XmlKey("EndPointScale", this.EndPointScale));
		list.Add(new XmlKey("FrontPointScale", this.FrontPointScale));
		list.Add(new XmlKey("NumberOfRocks", this.NumberOfRocks));
		list.Add(new XmlKey("_currvolume", this._currvolume));
		list.Add(new XmlKey("_targetvolume", this._targetvolume));
		// The MeshRenderer key is written only when a skinned mesh was found.
		if (this._myMesh)
		{
			list.Add(new XmlKey("MeshRenderer", this._myMesh.enabled));
		}
		list.Add(new XmlKey("Enabled", base.gameObject.activeSelf));
		return list;
	}

	public float GetDIrtAnglePct()
	{
		float y = this._pointFront.position.y;
		float y2 = this._pointBack.position.y;
		Vector3 normalized = (this._pointBack.position - this._pointFront.position).normalized;
		Vector3 normalized2 = new Vector3(normalized.x, 0f, normalized.z).normalized;
		return Vector3.Dot(normalized, normalized2);
	}
}
