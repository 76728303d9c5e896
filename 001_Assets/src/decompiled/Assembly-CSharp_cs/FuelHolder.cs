/*
 * A parking socket for the fuel nozzle: a dispenser entering its sphere trigger is released from
 * the gravity gun and attached here. DeactivateTrigger disables the trigger and starts a
 * countdown, and Update re-enables it when the countdown reaches zero.
 */
using UnityEngine;

public class FuelHolder : MonoBehaviour
{
	private SphereCollider MyTrigger;

	private float TriggerActivationTimer;

	public FuelDispenser MyFuelDispenser { get; set; }

	public Rigidbody MyRigidbody { get; set; }

	private void Awake()
	{
		this.MyRigidbody = base.GetComponent<Rigidbody>();
		this.MyTrigger = base.GetComponent<SphereCollider>();
	}

	private void Update()
	{
		if (this.TriggerActivationTimer > 0f)
		{
			// Detach passes 3, so the trigger comes back after about three seconds of frames.
			this.TriggerActivationTimer -= Time.deltaTime;
			if (this.TriggerActivationTimer <= 0f)
			{
				this.ActivateTrigger();
			}
		}
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (this.MyFuelDispenser != null)
		{
			return;
		}
		FuelDispenser component = collider.gameObject.GetComponent<FuelDispenser>();
		if (component != null)
		{
			// The gun drops the nozzle before Attach snaps it into place and joints it to this
			// holder.
			Singleton<GravityGun>.Instance.DropObject(false);
			component.Attach(this);
		}
	}

	public void ActivateTrigger()
	{
		this.MyTrigger.enabled = true;
	}

	public void DeactivateTrigger(float duration)
	{
		this.MyTrigger.enabled = false;
		this.TriggerActivationTimer = duration;
	}
}
