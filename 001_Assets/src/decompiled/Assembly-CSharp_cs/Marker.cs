/*
 * A mission marker that reports EnterMarker to MissionManager at most once per enable. While the
 * player controls a machine, Update fires when the machine is closer than the sphere's radius. On
 * foot, a trigger entry by a Player-tagged collider fires it. The sent flag is set only when
 * OnGameplayEvent returns true, so a rejected event is tried again on the next check. OnEnable and
 * OnDisable clear the flag and switch the collider with the component.
 */
using System.Runtime.CompilerServices;

using UnityEngine;

public class Marker : MonoBehaviour
{
	public Transform DistanceMeter;

	protected bool EnterMarkerEventSent;

	protected SphereCollider MyCollider;

	private float _dist;

	private void Awake()
	{
		this.MyCollider = base.GetComponent<SphereCollider>();
		if ((bool)this.MyCollider)
		{
			this.MyCollider.isTrigger = true;
			// The raw radius is stored, so the transform's scale does not affect the distance
			// check in Update.
			this._dist = this.MyCollider.radius;
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
		Gizmos.DrawSphere(base.transform.position, 10f / 100f);
	}

	private void OnDisable()
	{
		this.EnterMarkerEventSent = false;
		if ((bool)this.MyCollider)
		{
			this.MyCollider.enabled = false;
		}
	}

	private void OnEnable()
	{
		if ((bool)this.MyCollider)
		{
			this.MyCollider.enabled = true;
		}
		this.EnterMarkerEventSent = false;
	}

	private void Update()
	{
		if (!this.EnterMarkerEventSent)
		{
			MachineController controlledMachine = Singleton<Player>.Instance.GetControlledMachine();
			// With a radius of 5, a machine 4 units away passes the check, and one 6 units away
			// does not.
			if ((bool)controlledMachine && this._dist > (controlledMachine.transform.position - base.transform.position).magnitude && Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.EnterMarker, base.gameObject))
			{
				this.EnterMarkerEventSent = true;
			}
		}
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (this.EnterMarkerEventSent)
		{
			return;
		}
		MachineController controlledMachine = Singleton<Player>.Instance.GetControlledMachine();
		// Only counts when no machine is controlled, so the machine case is left to the distance
		// check in Update.
		if (!controlledMachine && collider.CompareTag("Player") && Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.EnterMarker, base.gameObject))
		{
			this.EnterMarkerEventSent = true;
		}
	}
}
