/*
 * Drives a drill tool. SnapToScrew parks it on a screw with its lights on, SnapToPlayer hands it
 * back with the lights off, and the mouse hooks record which buttons are held. SetSound turns
 * "snapped and any button held" into one flag that starts, restarts or releases the sound. Update
 * slides the Trigger part in or out, then clears the snapped flag, so the drill counts as on a
 * screw only while SnapToScrew keeps being called.
 */
using UnityEngine;

public class Drill : PlayerTool
{
	public float BitSpeed = 720f;

	public Transform SnapPoint;

	public Transform Trigger;

	private Quaternion qRot;

	private Transform _snappedTo;

	public Transform Bit;

	private bool TriggerStateOn;

	private Coroutine triggerCorountine;

	private Material _myMat;

	private bool IsGoing;

	private bool _isLeftPressed;

	private bool _isRightPressed;

	private bool _issnapped;

	private void Awake()
	{
		_myMat = GetComponent<Renderer>().material;
	}

	public override void SnapToScrew(Vector3 rotateVec, Transform screw, float deltaangle)
	{
		GetComponent<Collider>().enabled = false;
		base.transform.SetParent(null);
		// rotateVec arrives in the screw's local space. For example, with SnapPoint at local z 0.2
		// and y 0.05, the drill ends up 0.2 along that world direction from the screw and 0.05
		// below it, facing back toward the screw.
		rotateVec = screw.TransformDirection(rotateVec);
		base.gameObject.SetActive(true);
		base.transform.position = screw.position + rotateVec * SnapPoint.localPosition.z + Vector3.down * SnapPoint.localPosition.y;
		base.transform.rotation = Quaternion.LookRotation(-rotateVec, Vector3.up);
		Bit.Rotate(Vector3.up * deltaangle);
		LightsOn();
		TriggerStateOn = true;
		_issnapped = true;
		SetSound();
	}

	private void SetSound()
	{
		if (!Sound)
		{
			return;
		}
		// Not playing with the flag set starts the sound. Playing without the flag sets Release to
		// 1 and marks _releasing. Playing with the flag while releasing stops and replays it.
		bool flag = _issnapped && (_isRightPressed || _isLeftPressed);
		if (flag)
		{
			Sound.SetParameter("Screw", SoundScale);
		}
		if (Sound.IsPlaying() && !flag)
		{
			Sound.SetParameter("Release", 1f);
			_releasing = true;
		}
		if (!Sound.IsPlaying() && flag)
		{
			_releasing = false;
			Sound.SetParameter("Release", 0f);
			Sound.Play();
		}
		if (Sound.IsPlaying() && flag && _releasing)
		{
			_releasing = false;
			Sound.SetParameter("Release", 0f);
			Sound.Stop();
			Sound.Play();
		}
	}

	public override string GetName()
	{
		return "CONTROLS_PLAYER_DRILL";
	}

	public override void MouseRight()
	{
		_isRightPressed = true;
		SetSound();
	}

	public override void MouseLeft()
	{
		_isLeftPressed = true;
		SetSound();
	}

	public override void SnapToPlayer()
	{
		base.SnapToPlayer();
		_myMat.SetColor("_EmissionColor", Color.black);
		TriggerStateOn = false;
		Trigger.localPosition = Vector3.zero;
		GetComponent<Collider>().enabled = true;
		_issnapped = false;
		SetSound();
	}

	private void LightsOn()
	{
		_myMat.SetColor("_EmissionColor", Color.white);
	}

	public override void MouseLeftUp()
	{
		_isLeftPressed = false;
		SetSound();
	}

	public override void MouseRightUp()
	{
		_isRightPressed = false;
		SetSound();
	}

	private void Update()
	{
		Vector3 localPosition = Trigger.localPosition;
		if (TriggerStateOn)
		{
			// The trigger moves at 0.05 units per second and stops near z = -0.01, which takes
			// about 0.2 s.
			if (localPosition.z > -0.01f)
			{
				localPosition.z -= 0.05f * Time.deltaTime;
				Trigger.localPosition = localPosition;
			}
		}
		else if (localPosition.z < 0f)
		{
			localPosition.z += 0.05f * Time.deltaTime;
			Trigger.localPosition = localPosition;
		}
		SetSound();
		// This runs after SetSound, so a frame with no SnapToScrew call makes the next SetSound
		// treat the drill as unsnapped.
		_issnapped = false;
	}
}
