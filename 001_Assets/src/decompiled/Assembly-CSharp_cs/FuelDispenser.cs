/*
 * A fuel nozzle that plugs into either a machine's fuel inlet or a parking holder by snapping to
 * the target's pose and adding a FixedJoint, and fills the machine's tank while a meter arrow
 * follows the tank level. Attach records the target and makes the nozzle's collider a trigger.
 * Detach removes the joint, stops any fueling, restores a solid collider and disables the target's
 * trigger for three seconds. ToggleValve starts fueling only on a machine whose tank is not full.
 * Update then adds fuel every frame and calls StopFueling once the tank reaches full.
 */
using System;

using UnityEngine;

using GoldDigger;

using SaveSystem;

public class FuelDispenser : MonoBehaviour
{
	/// <summary>
	/// Tank fraction added per second while fueling; at 0.1 an empty tank fills in about 10
	/// seconds.
	/// </summary>
	public float FuelingSpeed = 0.1f;

	public GameObject WarningLight;

	public Transform Holder;

	public Transform MeterArrow;

	public UseAction ValveAction;

	public AudioClip PlugClip;

	public AudioClip FuelingIdleClip;

	public AudioClip FuelingEndClip;

	public AudioSource FuelingSource;

	public ToggleShifter Valve;

	private MachineController MyMachineController;

	private FuelHolder MyHolder;

	private Collider MyCollider;

	private AudioSource MySource;

	private Vector3 ArrowRotation;

	/// <summary>
	/// Half of the arrow's swing in degrees: the arrow's local z angle is driven within -69 to +69
	/// from TankPct.
	/// </summary>
	private float MaxArrowOffset = 69f;

	private bool Fueling;

	private void Start()
	{
		this.MyCollider = base.GetComponent<Collider>();
		this.MySource = base.GetComponent<AudioSource>();
		// When no checkpoint load is in progress, the rigidbody starts at the holder's position;
		// during a load it is left where it is.
		if (!(SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).IsLoading())
		{
			base.GetComponent<Rigidbody>().position = this.Holder.position;
		}
		// Cached so Update changes only the z component and keeps the arrow's other angles.
		this.ArrowRotation = this.MeterArrow.localEulerAngles;
	}

	private void Update()
	{
		if (this.MyMachineController != null)
		{
			// Runs whenever a machine is attached, so the arrow also moves while the valve is
			// closed.
			this.ArrowRotation.z = Utils.TweenToLerp(this.ArrowRotation.z, 0f - this.MaxArrowOffset, this.MaxArrowOffset, this.MyMachineController.Fuel.TankPct, 2f * Time.deltaTime);
			this.MeterArrow.transform.localEulerAngles = this.ArrowRotation;
		}
		if (this.Fueling)
		{
			// With the default 0.1 at 60 fps, each frame adds about 0.0017.
			this.MyMachineController.Fuel.TankPct += this.FuelingSpeed * Time.deltaTime;
			// The overshoot is cut back to exactly 1, which is the value ToggleValve checks before
			// it will start fueling again.
			if (this.MyMachineController.Fuel.TankPct >= 1f)
			{
				this.MyMachineController.Fuel.TankPct = 1f;
				this.StopFueling();
			}
		}
	}

	public void PlayPlug()
	{
		this.MySource.PlayOneShot(this.PlugClip);
	}

	public bool IsAttached()
	{
		if (this.MyMachineController != null)
		{
			return true;
		}
		return this.MyHolder != null;
	}

	public void Attach(MachineController machineController)
	{
		if (this.MyMachineController != null)
		{
			UnityEngine.Debug.LogWarning("Trying to attach acctually attached fuel dispenser.");
			return;
		}
		this.MyMachineController = machineController;
		this.PlayPlug();
		// The collider stays a trigger while jointed to a target; Detach sets it back to solid.
		this.MyCollider.isTrigger = true;
		base.transform.position = this.MyMachineController.Fuel.FuelTrigger.transform.position;
		base.transform.rotation = this.MyMachineController.Fuel.FuelTrigger.transform.rotation;
		// Each attach adds its own joint, and Detach finds and destroys it with GetComponent.
		FixedJoint fixedJoint = base.gameObject.AddComponent<FixedJoint>();
		fixedJoint.connectedBody = this.MyMachineController.Fuel.FixedRigidbody;
	}

	public void Attach(FuelHolder holder)
	{
		if (this.MyHolder != null)
		{
			UnityEngine.Debug.LogWarning("Trying to attach acctually attached fuel dispenser.");
			return;
		}
		this.MyHolder = holder;
		this.PlayPlug();
		this.MyCollider.isTrigger = true;
		base.transform.position = holder.MyRigidbody.position;
		base.transform.rotation = holder.MyRigidbody.rotation;
		FixedJoint fixedJoint = base.gameObject.AddComponent<FixedJoint>();
		fixedJoint.connectedBody = holder.MyRigidbody;
	}

	public void Detach()
	{
		if (this.MyMachineController == null && this.MyHolder == null)
		{
			UnityEngine.Debug.LogWarning("Trying to detach not attached fuel dispenser.");
			return;
		}
		this.PlayPlug();
		FixedJoint component = base.gameObject.GetComponent<FixedJoint>();
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
		if (this.MyMachineController != null)
		{
			this.StopFueling();
			// The inlet trigger is disabled with a 3 second duration before the controller
			// reference is cleared.
			this.MyMachineController.Fuel.DeactivateTrigger(3f);
			this.MyMachineController = null;
		}
		else if (this.MyHolder != null)
		{
			this.MyHolder.DeactivateTrigger(3f);
			this.MyHolder = null;
		}
		this.MyCollider.isTrigger = false;
	}

	public void ToggleValve()
	{
		// Only starts the flow; closing happens in StopFueling, which Update calls at a full tank
		// and Detach calls on unplugging.
		if (!(this.MyMachineController == null) && !this.Fueling && !(this.MyMachineController.Fuel.GetTankPct() == 1f))
		{
			this.StartFueling();
		}
	}

	public bool StartFueling()
	{
		if (!(this.MyMachineController == null) && !this.Fueling)
		{
			this.Fueling = true;
			this.FuelingSource.clip = this.FuelingIdleClip;
			this.FuelingSource.Play();
			this.Valve.Set(true, this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false and does nothing when not fueling, so Detach and Update can both call it
	/// without checking first.
	/// </summary>
	public bool StopFueling()
	{
		if (!this.Fueling)
		{
			return false;
		}
		this.Fueling = false;
		this.FuelingSource.Stop();
		this.FuelingSource.PlayOneShot(this.FuelingEndClip);
		this.Valve.Set(false, this);
		return true;
	}
}
