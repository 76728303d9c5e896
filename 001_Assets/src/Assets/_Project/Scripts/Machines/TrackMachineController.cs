using UnityEngine;
using VehiclePhysics;

// Base of the tracked machines. The drive input goes to the vehicle physics as for wheeled machines; each track
// turns at (throttle +/- steer) * MaxSpeed, which rolls the wheels and moves the track links along their loop.
public class TrackMachineController : MachineController
{
	[Header("TRACKS")]
	public float MaxSpeed = 1f;
	public float TrackSpeed = 20.5f;
	public float WheelSpeed = 10f;

	[HideInInspector]
	public Transform[] TracksL;
	[HideInInspector]
	public Transform[] TracksR;
	[HideInInspector]
	public Transform[] WheelsL;
	[HideInInspector]
	public Transform[] WheelsR;

	public float TrackAngularSpeedL;
	public float TrackAngularSpeedR;

	private FastTransform[] _tracksDefaultL;
	private FastTransform[] _tracksDefaultR;
	private float _trackOffsetPctL;
	private float _trackOffsetPctR;
	private int _trackNumberOffsetL;
	private int _trackNumberOffsetR;

	protected override void MachineMove(float accelerate, float steer)
	{
		base.MachineMove(accelerate, steer);
		bool moving = IsEngineStarted && !HandbrakeOn;
		TrackAngularSpeedL = moving ? Mathf.Clamp(accelerate + steer, -1f, 1f) * MaxSpeed : 0f;
		TrackAngularSpeedR = moving ? Mathf.Clamp(accelerate - steer, -1f, 1f) * MaxSpeed : 0f;
		if (MyVehicleController == null)
		{
			return;
		}
		Steer = steer;
		int[] input = MyVehicleController.data.Get(Channel.Input);
		float speed = MyVehicleController.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f;
		if (Brake > 0f && speed < 0.5f)
		{
			if (input[5] > -1)
			{
				input[5] = -1;
			}
			Accelerate = Brake;
			Brake = 0f;
		}
		else if (Accelerate > 0f && speed > -0.5f && input[5] < 1)
		{
			input[5] = 1;
		}
		input[0] = (int)(steer * 10000f);
		input[1] = (int)(Accelerate * 10000f);
		input[2] = (int)(Brake * 10000f);
		input[3] = (int)((HandbrakeOn ? 1f : 0f) * 10000f);
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		MoveWheels(TrackAngularSpeedL, WheelsL);
		MoveWheels(TrackAngularSpeedR, WheelsR);
		MoveTracks(TrackAngularSpeedL, TracksL, ref _tracksDefaultL, ref _trackOffsetPctL, ref _trackNumberOffsetL);
		MoveTracks(TrackAngularSpeedR, TracksR, ref _tracksDefaultR, ref _trackOffsetPctR, ref _trackNumberOffsetR);
	}

	private void MoveWheels(float trackRpm, Transform[] wheels)
	{
		if (wheels == null || trackRpm == 0f)
		{
			return;
		}
		float angleStep = trackRpm * WheelSpeed * Time.fixedDeltaTime * 360f / 60f;
		foreach (Transform wheel in wheels)
		{
			if (wheel != null)
			{
				wheel.localRotation *= Quaternion.Euler(angleStep, 0f, 0f);
			}
		}
	}

	private void MoveTracks(float trackRpm, Transform[] tracks, ref FastTransform[] defaults, ref float offsetPct, ref int numberOffset)
	{
		if (tracks == null || tracks.Length == 0)
		{
			return;
		}
		if (defaults == null || defaults.Length != tracks.Length)
		{
			defaults = new FastTransform[tracks.Length];
			for (int i = 0; i < tracks.Length; i++)
			{
				defaults[i] = new FastTransform(tracks[i], Space.Self);
			}
			offsetPct = 0f;
			numberOffset = 0;
		}
		if (trackRpm == 0f)
		{
			return;
		}
		float offset = offsetPct + Time.fixedDeltaTime * trackRpm * TrackSpeed / 60f;
		offsetPct = Mathf.Repeat(offset, 1f);
		numberOffset = (numberOffset + Mathf.FloorToInt(offset) + tracks.Length) % tracks.Length;
		for (int i = 0; i < tracks.Length; i++)
		{
			int current = (i + numberOffset) % tracks.Length;
			int next = (current + 1) % tracks.Length;
			tracks[i].localPosition = Vector3.Lerp(defaults[current].Position, defaults[next].Position, offsetPct);
			tracks[i].localRotation = Quaternion.Lerp(defaults[current].Rotation, defaults[next].Rotation, offsetPct);
		}
	}
}
