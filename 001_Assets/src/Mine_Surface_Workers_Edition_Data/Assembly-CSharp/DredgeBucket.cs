/*
 * Runs a bucket-chain dredge conveyor. Awake records each bucket's local pose as a fixed slot on
 * the loop. While the chain is switched on, each bucket moves between neighbouring slots, the
 * wheels spin at a matching rate, and the digging controllers dig while their colliders are
 * enabled. At one slot a coroutine empties the bucket's dirt and plays particles. Three toggle
 * switches start or stop the chain and raise or lower the boom through a hinge joint's spring
 * target. XmlDredgeBucket captures and restores the switches, the digging state and the chain
 * position for saving.
 */
using SaveSystem;
using System.Collections;
using UnityEngine;

public class XmlDredgeBucket : XmlBase
{
	public ToggleShifter OnOff;

	public ToggleShifter Down;

	public ToggleShifter Up;

	public DiggingController[] MyDiggings;

	public float TrackAngularSpeed;

	public FastTransform[] TracksDefaultTransforms;

	public float TrackOffsetPct;

	public int TrackNumberOffset;

	public Vector3[] WheelRotations;

	public XmlDredgeBucket()
	{
	}

	public XmlDredgeBucket(Component component)
	{
		Serialize(component);
	}

	/// <summary>
	/// The component must be a DredgeBucket, or the cast yields null and the first access throws.
	/// The array fields share the component's arrays by reference rather than copying them.
	/// </summary>
	public override void Serialize(Component component)
	{
		DredgeBucket dredgeBucket = component as DredgeBucket;
		OnOff = dredgeBucket.OnOff;
		Down = dredgeBucket.Down;
		Up = dredgeBucket.Up;
		MyDiggings = dredgeBucket.MyDiggings;
		TrackAngularSpeed = dredgeBucket.TrackAngularSpeed;
		TracksDefaultTransforms = dredgeBucket.TracksDefaultTransforms;
		TrackOffsetPct = dredgeBucket.TrackOffsetPct;
		TrackNumberOffset = dredgeBucket.TrackNumberOffset;
		WheelRotations = dredgeBucket.WheelRotations;
	}

	public override void DeserializeTo(Component component)
	{
		DredgeBucket dredgeBucket = component as DredgeBucket;
		// The switches and diggings are copied into the existing objects. RefreshDirt then runs on
		// every digging after the copy, and the chain animation state is assigned back directly.
		dredgeBucket.OnOff.GetXMLCopyOf(OnOff);
		dredgeBucket.Down.GetXMLCopyOf(Down);
		dredgeBucket.Up.GetXMLCopyOf(Up);
		dredgeBucket.MyDiggings.GetXMLCopyOfArray(MyDiggings);
		DiggingController[] myDiggings = dredgeBucket.MyDiggings;
		foreach (DiggingController diggingController in myDiggings)
		{
			diggingController.RefreshDirt();
		}
		dredgeBucket.TrackAngularSpeed = TrackAngularSpeed;
		dredgeBucket.TracksDefaultTransforms = TracksDefaultTransforms;
		dredgeBucket.TrackOffsetPct = TrackOffsetPct;
		dredgeBucket.TrackNumberOffset = TrackNumberOffset;
		dredgeBucket.WheelRotations = WheelRotations;
	}
}
public class DredgeBucket : MonoBehaviour, ISerializableComponentToBase
{
	public ParticleSystem particleDirt;

	public ToggleShifter OnOff;

	public ToggleShifter Down;

	public ToggleShifter Up;

	private HingeJointControl _hingeControl;

	private HingeJoint _hjoint;

	private JointSpring _spring;

	public Transform[] Buckets;

	public Transform[] Wheels;

	public float TrackAngularSpeed;

	/// <summary>
	/// These are the local poses of the buckets captured in Awake; they serve as the fixed slots
	/// the buckets move between.
	/// </summary>
	internal FastTransform[] TracksDefaultTransforms;

	/// <summary>
	/// This is the fraction, in [0,1), of the way from each bucket's current slot to the next one.
	/// </summary>
	internal float TrackOffsetPct;

	/// <summary>
	/// This counts how many slots the chain has shifted, wrapping at the bucket count.
	/// </summary>
	internal int TrackNumberOffset;

	internal Vector3[] WheelRotations;

	public BoxCollider[] MyBoxColliders;

	[Header("Conveyor")]
	public float ConveyorAngularSpeed = 1f;

	[Header("Buckets")]
	public int ThrowDirtOn = 30;

	[Header("Buckets")]
	public int DisabeOn = 15;

	public float TrackSpeed = 20.5f;

	public float WheelSpeed = 10f;

	[Header("Digging")]
	public GameObject DirtPrefab;

	public DiggingController[] MyDiggings;

	public float Collider2VolumeTerrainRatio = 1f;

	public float DigScaleX = 1.5f;

	public float DigScaleY = 1.5f;

	public float DigScaleZ = 1.5f;

	public float DigDepth = 0.8f;

	public float MaxDigDepth = 0.1f;

	public bool DontDigWhenFull = true;

	private Coroutine currCor;

	private void Awake()
	{
		Transform parent = base.transform.parent;
		// Every collider under the parent is collected so that the digging ignores the machine's
		// own parts.
		Collider[] componentsInChildren = parent.GetComponentsInChildren<Collider>();
		_hingeControl = GetComponent<HingeJointControl>();
		_hjoint = GetComponent<HingeJoint>();
		_spring = _hjoint.spring;
		TracksDefaultTransforms = new FastTransform[Buckets.Length];
		for (int i = 0; i < Buckets.Length; i++)
		{
			TracksDefaultTransforms[i] = new FastTransform(Buckets[i].transform, Space.Self);
		}
		WheelRotations = new Vector3[Wheels.Length];
		for (int j = 0; j < Wheels.Length; j++)
		{
			WheelRotations[j] = Wheels[j].localEulerAngles;
		}
		// Dirt is created only for as many entries as the shorter of the two arrays. Each digging
		// uses one box as both its shovel collider and its blade collider.
		for (int k = 0; k < MyBoxColliders.Length && k < MyDiggings.Length; k++)
		{
			GameObject gameObject = Object.Instantiate(DirtPrefab);
			gameObject.transform.SetParent(MyBoxColliders[k].transform, false);
			MyDiggings[k].SetParent(this);
			MyDiggings[k].Dirt = gameObject.GetComponent<DirtBase>();
			MyDiggings[k].Dirt.SetDirtVolume(0f);
			MyDiggings[k].ShovelBoxCollider = MyBoxColliders[k];
			MyDiggings[k].BladesBoxCollider = MyBoxColliders[k];
			MyDiggings[k].Collider2VolumeTerrainRatio = Collider2VolumeTerrainRatio;
			MyDiggings[k].DigScaleX = DigScaleX;
			MyDiggings[k].DigScaleY = DigScaleY;
			MyDiggings[k].DigScaleZ = DigScaleZ;
			MyDiggings[k].DigDepth = DigDepth;
			MyDiggings[k].MaxDigDepth = MaxDigDepth;
			MyDiggings[k].DontDigWhenFull = DontDigWhenFull;
			MyDiggings[k].TurnOffWhenFull = false;
			MyDiggings[k].Enabled = true;
			MyDiggings[k].CollidersToIgnore = componentsInChildren;
			MyDiggings[k].ThrowDirtDelay = 0.1f;
			MyDiggings[k].ThrowDirtDelayRandomRange = 0.05f;
		}
		DiggingController[] myDiggings = MyDiggings;
		foreach (DiggingController diggingController in myDiggings)
		{
			diggingController.Start();
		}
	}

	private void FixedUpdate()
	{
		HingeJointUpdate();
		// The chain, the wheels and the digging only advance while the speed is nonzero. The hinge
		// is updated on every step.
		if (TrackAngularSpeed != 0f)
		{
			MoveWheels(TrackAngularSpeed, Wheels, WheelRotations);
			MoveTracks(TrackAngularSpeed, Buckets, TracksDefaultTransforms, ref TrackOffsetPct, ref TrackNumberOffset);
			for (int i = 0; i < MyDiggings.Length; i++)
			{
				MyDiggings[i].FixedUpdate();
			}
		}
	}

	private void MoveWheels(float trackRpm, Transform[] wheels, Vector3[] wheelRotations)
	{
		// Example: trackRpm 1, WheelSpeed 10 and a fixedDeltaTime of 0.02 give 1.2 degrees per
		// step. The stored angle wraps into [0,360), and the rotation is rebuilt from the stored
		// angles rather than read back from the transform.
		float angleStep = trackRpm * WheelSpeed * Time.fixedDeltaTime * 360f / 60f;
		for (int i = 0; i < wheels.Length; i++)
		{
			wheelRotations[i].x = Mathf.Repeat(wheelRotations[i].x + angleStep, 360f);
			wheels[i].localRotation = Quaternion.Euler(wheelRotations[i]);
		}
	}

	private void MoveTracks(float trackRpm, Transform[] tracks, FastTransform[] tracksDefaults, ref float tracksOffsetPct, ref int trackNumberOffset)
	{
		// Example: 0.02 × 1 × 20.5 / 60 is about 0.0068 per step, so a bucket takes about 146
		// steps to travel one slot.
		float offset = tracksOffsetPct + Time.fixedDeltaTime * trackRpm * TrackSpeed / 60f;
		tracksOffsetPct = Mathf.Repeat(offset, 1f);
		// When the offset passes 1, Repeat wraps it back, so the two values differ and the whole
		// chain shifts by one slot.
		if (offset != tracksOffsetPct)
		{
			trackNumberOffset++;
			if (trackNumberOffset >= tracks.Length)
			{
				trackNumberOffset = 0;
			}
		}
		for (int i = 0; i < tracks.Length; i++)
		{
			// Both indices need only one subtraction to wrap, because trackNumberOffset stays
			// below the bucket count.
			int currentIndex = i + trackNumberOffset;
			int nextIndex = i + 1 + trackNumberOffset;
			if (nextIndex >= tracks.Length)
			{
				nextIndex -= tracks.Length;
			}
			if (currentIndex >= tracks.Length)
			{
				currentIndex -= tracks.Length;
			}
			// Only one dump runs at a time; currCor stays set until the coroutine ends.
			// MyBoxColliders and MyDiggings are indexed by bucket position, so they need at least
			// as many entries as there are buckets.
			if (ThrowDirtOn == currentIndex && currCor == null)
			{
				currCor = StartCoroutine(ThrowDirt(i));
			}
			if (ThrowDirtOn + 1 == currentIndex)
			{
				MyBoxColliders[i].enabled = true;
			}
			if (DisabeOn == currentIndex)
			{
				MyBoxColliders[i].enabled = false;
			}
			tracks[i].localPosition = Vector3.Lerp(tracksDefaults[currentIndex].Position, tracksDefaults[nextIndex].Position, tracksOffsetPct);
			tracks[i].localRotation = Quaternion.Lerp(tracksDefaults[currentIndex].Rotation, tracksDefaults[nextIndex].Rotation, tracksOffsetPct);
		}
	}

	private IEnumerator ThrowDirt(int i)
	{
		particleDirt.Play();
		// The volume drains by deltaTime each frame, so a volume of 1 takes about one second. Once
		// it is empty, the volume is set to exactly zero and currCor is cleared, so the next dump
		// can start.
		while (MyDiggings[i].Dirt.Volume > 0f)
		{
			MyDiggings[i].Dirt.SetDirtVolume(MyDiggings[i].Dirt.Volume - Time.deltaTime);
			yield return null;
		}
		particleDirt.Stop();
		MyDiggings[i].SetDirtVolume(0f);
		currCor = null;
	}

	public void OnOffSwitch()
	{
		OnOff.Toggle(this, false);
		// The chain speed is only ever 1 or 0 here, which turns the animation in FixedUpdate on or
		// off.
		TrackAngularSpeed = ((!OnOff.IsOn()) ? 0f : 1f);
	}

	public void UpSwitch()
	{
		Up.Toggle(this, false);
		// Up and Down exclude each other: toggling one forces the other off.
		Down.Set(false, this, false);
	}

	public void DownSwitch()
	{
		Down.Toggle(this, false);
		Up.Set(false, this, false);
	}

	private void HingeJointUpdate()
	{
		JointSpring spring = _hjoint.spring;
		float direction = 0f;
		// Up gives -1 and Down gives +1; Up wins if both are on.
		direction = (Up.IsOn() ? (-1f) : (Down.IsOn() ? 1f : 0f));
		// Example: ConveyorAngularSpeed 1 and a step of 0.02 move the target by 0.02 degrees per
		// step, which HingeJointControl may damp. The target is clamped to the joint limits when
		// they are enabled.
		float delta = direction * ConveyorAngularSpeed * Time.fixedDeltaTime;
		if ((bool)_hingeControl)
		{
			delta = _hingeControl.GetDamperedSpeed(delta);
		}
		spring.targetPosition += delta;
		if (_hjoint.useLimits)
		{
			spring.targetPosition = Mathf.Clamp(spring.targetPosition, _hjoint.limits.min, _hjoint.limits.max);
		}
		// JointSpring is a struct, so the modified copy must be written back for the change to
		// take effect.
		_hjoint.spring = spring;
	}

	public XmlBase SerializeToXmlBase()
	{
		return new XmlDredgeBucket(this);
	}

	public void DeserializeToBase(XmlBase data)
	{
		data.DeserializeTo(this);
	}
}
