/*
 * Rebuilds a rope's ConfigurableJoint whenever physics breaks it. Awake snapshots the joint's
 * limit, anchors, break thresholds and the connected end's local position. OnJointBreak shows a
 * hint, detaches the holdables at both ends and can spawn a hook prefab at each end. CreateJoint
 * then adds a fresh joint from the snapshot, and Fuel_Rope reattaches the pistol. Awake must run
 * before any break, because the snapshot is the only source of the restored settings.
 */
using UnityEngine;

namespace GoldDigger
{
	public class ShovelRopeDestruction : MonoBehaviour
	{
		private Holdable MyHoldable1;

		private Holdable MyHoldable2;

		public GameObject MyObjectToDestroy;

		public GameObject MyPrefHooksToSpawnOndestroy;

		public GameObject RespawnPrefab;

		private StationaryFuelStationUpdater MyFuel;

		public Rigidbody EndBottom;

		public Fuel_Rope MyFuelRope;

		private ConfigurableJoint MyCJoint;

		private string Json;

		private SoftJointLimit jlimit;

		private Vector3 anchor;

		private Vector3 connectednchor;

		private Vector3 localpos;

		private float _breakForce;

		private float _breakTorque;

		private void Awake()
		{
			MyHoldable1 = GetComponent<Holdable>();
			MyFuel = GetComponentInParent<StationaryFuelStationUpdater>();
			MyFuelRope = GetComponentInParent<Fuel_Rope>();
			MyCJoint = GetComponent<ConfigurableJoint>();
			// Any inspector value of EndBottom is overwritten here, and the joint must have a
			// connected body, because the next line reads its GameObject.
			EndBottom = MyCJoint.connectedBody;
			MyHoldable2 = ((Component)EndBottom).gameObject.GetComponent<Holdable>();
			jlimit = MyCJoint.linearLimit;
			anchor = MyCJoint.anchor;
			connectednchor = MyCJoint.connectedAnchor;
			_breakForce = MyCJoint.breakForce;
			_breakTorque = MyCJoint.breakTorque;
			// Stored so that CreateJoint can put the end back where it sat at Awake before
			// rejoining it.
			localpos = EndBottom.transform.localPosition;
			if ((Object)MyObjectToDestroy == (Object)null)
			{
				MyObjectToDestroy = ((Component)((Component)this).transform.parent).gameObject;
			}
		}

		private void OnJointBreak(float breakForce)
		{
			// Which hint is shown depends only on whether a respawn prefab is assigned.
			if ((bool)(Object)RespawnPrefab)
			{
				Singleton<HUD>.Instance.ShowHint("ROPE_FIXED", 5f, string.Empty);
			}
			else
			{
				Singleton<HUD>.Instance.ShowHint("ROPE_REKT", 5f, string.Empty);
			}
			if ((bool)(Object)MyHoldable1 && MyHoldable1.IsAttached())
			{
				MyHoldable1.Detach();
			}
			if ((bool)(Object)MyHoldable2 && MyHoldable2.IsAttached())
			{
				MyHoldable2.Detach();
			}
			if ((bool)(Object)MyPrefHooksToSpawnOndestroy)
			{
				if ((bool)(Object)MyHoldable1)
				{
					Object.Instantiate<GameObject>(MyPrefHooksToSpawnOndestroy, ((Component)MyHoldable1).transform.position, ((Component)MyHoldable1).transform.rotation);
				}
				if ((bool)(Object)MyHoldable2)
				{
					Object.Instantiate<GameObject>(MyPrefHooksToSpawnOndestroy, ((Component)MyHoldable2).transform.position, ((Component)MyHoldable2).transform.rotation);
				}
			}
			// Unity removes a broken joint, so a new one is built here instead of reconfiguring
			// MyCJoint.
			CreateJoint();
			MyFuelRope.PistolAttachForce();
		}

		private void CreateJoint()
		{
			((Component)EndBottom).transform.localPosition = localpos;
			ConfigurableJoint configurableJoint = ((Component)this).gameObject.AddComponent<ConfigurableJoint>();
			configurableJoint.breakForce = _breakForce;
			configurableJoint.breakTorque = _breakTorque;
			configurableJoint.xMotion = ConfigurableJointMotion.Limited;
			configurableJoint.yMotion = ConfigurableJointMotion.Limited;
			configurableJoint.zMotion = ConfigurableJointMotion.Limited;
			configurableJoint.angularXMotion = ConfigurableJointMotion.Free;
			configurableJoint.angularYMotion = ConfigurableJointMotion.Free;
			configurableJoint.angularZMotion = ConfigurableJointMotion.Free;
			configurableJoint.linearLimit = jlimit;
			configurableJoint.connectedBody = EndBottom;
			// Auto-configure is off so that the saved connected anchor is used instead of one
			// derived from the current positions.
			configurableJoint.autoConfigureConnectedAnchor = false;
			configurableJoint.anchor = anchor;
			configurableJoint.connectedAnchor = connectednchor;
			MyCJoint = configurableJoint;
			// A fuel pistol end keeps its own reference to the joint, so that reference is pointed
			// at the new instance.
			if (MyHoldable2 is FuelPistolHoldable)
			{
				FuelPistolHoldable fuelPistolHoldable = MyHoldable2 as FuelPistolHoldable;
				fuelPistolHoldable.MyConfigurableJ = configurableJoint;
			}
		}
	}
}
