/*
 * Placement spot that snaps a matching ShovelHoldable onto ObjectPosition when it sits inside the
 * trigger close enough in distance and angle, and releases it when its collider leaves. Each frame
 * it lights its outline renderers while the spot is free and the player's machine is towing, by
 * rope, a machine of this spot's type. Spots listed in OtherDependencyObjects exclude each other:
 * while any of them is filled, this one neither snaps nor highlights, and filling this one hides
 * their empty scaffolds. A debug option can snap each free spot to an unplaced machine of its
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoldDigger
{
	public class ShovelObjectsHolder : MonoBehaviour, SaveSystem.ISerializableComponent
	{
		/// <summary>
		/// Optional alternative placement: when enabled, it shows a scaffold mesh and moves another
		/// holder's ObjectPosition, along with any machine placed there, onto this scaffold's
		/// position.
		/// </summary>
		[Serializable]
		public class WashplantScaffold
		{
			public bool HaveScaffold;

			public ShovelObjectsHolder MyObject;

			public Transform ObjectPosition;

			public GameObject MyScaffoldMesh;

			public void EnableMyScaffold()
			{
				if (HaveScaffold)
				{
					MyScaffoldMesh.SetActive(true);
					Transform transform = MyObject.ObjectPosition.transform;
					transform.position = ObjectPosition.position;
					transform.rotation = ObjectPosition.rotation;
					if ((UnityEngine.Object)MyObject.ObjectInHolder != (UnityEngine.Object)null)
					{
						((Component)MyObject.ObjectInHolder).transform.position = ObjectPosition.position;
						((Component)MyObject.ObjectInHolder).transform.rotation = ObjectPosition.rotation;
					}
				}
			}

			public void DisableMyScaffold()
			{
				// The scaffold stays visible while its holder is occupied.
				if (HaveScaffold && (UnityEngine.Object)MyObject.ObjectInHolder == (UnityEngine.Object)null)
				{
					MyScaffoldMesh.SetActive(false);
				}
			}
		}

		public ShovelHoldable.ObjectType MyType;

		public WashplantScaffold MyScaffold;

		public WashPlantGoldCounter MyGoldCounter;

		/// <summary>
		/// Amounts that DetachObject subtracts from the counter's duplex jig and global gold
		/// ratios.
		/// </summary>
		public float MyDuplexJigGoldMultiply = 0f;

		public float MyGoldMultiply = 0.1f;

		public ShovelHoldable ObjectInHolder;

		/// <summary>
		/// Shared by all holders: CanAttach requires less than 4 units of distance and less than 60
		/// degrees of rotation difference from ObjectPosition.
		/// </summary>
		public static float SnapDistance = 4f;

		public static float SnapAngleDifference = 60f;

		public GameObject ObjectPosition;

		public bool IgnoreSnap;

		public List<ShovelObjectsHolder> OtherDependencyObjects;

		private List<Renderer> MyOutlineRenderers = new List<Renderer>();

		protected Collider MyTrigger;

		private float TriggerActivationTimer;

		public GameObject DisableOnAttach;

		public Rigidbody MyRigidbody { get; set; }

		/// <summary>
		/// A single outline material instance shared by all holders and created on the first Awake.
		/// </summary>
		private static Material OutlineMaterial;

		public virtual void Awake()
		{
			MyRigidbody = GetComponent<Rigidbody>();
			MyTrigger = GetComponent<Collider>();
			// Inactive renderers are included, so Update also toggles outline meshes that are
			// currently hidden.
			MyOutlineRenderers.AddRange(GetComponentsInChildren<Renderer>(true));
			if (OutlineMaterial == null)
			{
				OutlineMaterial = new Material(Singleton<Utils>.Instance.OutlineMaterialHolder);
				OutlineMaterial.SetFloat("_Outline", 1.5f);
			}
			MeshRenderer[] componentsInChildren = GetComponentsInChildren<MeshRenderer>(true);
			foreach (MeshRenderer meshRenderer in componentsInChildren)
			{
				// Every child mesh whose material has an _Outline property gets the shared
				// material, so all of them use an outline width of 1.5.
				if (((Renderer)meshRenderer).material.HasProperty("_Outline"))
				{
					((Renderer)meshRenderer).material = OutlineMaterial;
				}
			}
		}

		private void OnTriggerStay(Collider collider)
		{
			// Returns early when the trigger is off, when the collider is not a machine, or when a
			// dependent spot is occupied.
			if (!MyTrigger.enabled || (UnityEngine.Object)((Component)collider).gameObject.GetComponent<ShovelHoldable>() == (UnityEngine.Object)null || OtherDependencyObjects.Exists((ShovelObjectsHolder p) => (UnityEngine.Object)p.ObjectInHolder != (UnityEngine.Object)null))
			{
				return;
			}
			if (CanAttach(((Component)collider).gameObject) && ((Component)collider).gameObject.GetComponent<ShovelHoldable>().MyType == MyType)
			{
				// The machine's Attach runs first, so its ropes are released and its body is
				// kinematic before AtachObject moves it into place.
				if ((UnityEngine.Object)ObjectInHolder == (UnityEngine.Object)null)
				{
					((Component)collider).gameObject.GetComponent<ShovelHoldable>().Attach(((Component)this).gameObject);
					AtachObject(((Component)collider).gameObject);
				}
			}
		}

		private void OnTriggerExit(Collider collider)
		{
			// Only the placed machine's own collider leaving the trigger releases it; other bodies
			// are ignored.
			if ((UnityEngine.Object)ObjectInHolder != (UnityEngine.Object)null && (UnityEngine.Object)collider == (UnityEngine.Object)((Component)ObjectInHolder).GetComponent<Collider>())
			{
				DetachObject();
			}
		}

		private void Update()
		{
			MachineController controlledMachine = Singleton<Player>.Instance.GetControlledMachine();
			bool flag = false;
			// Highlighting is considered only while the player controls a machine, this spot is
			// empty and no dependent spot is filled.
			if ((UnityEngine.Object)controlledMachine != (UnityEngine.Object)null && (UnityEngine.Object)ObjectInHolder == (UnityEngine.Object)null && !OtherDependencyObjects.Exists((ShovelObjectsHolder p) => (UnityEngine.Object)p.ObjectInHolder != (UnityEngine.Object)null))
			{
				ShovelRopeHolder[] componentsInChildren = ((Component)controlledMachine).GetComponentsInChildren<ShovelRopeHolder>(true);
				foreach (ShovelRopeHolder shovelRopeHolder in componentsInChildren)
				{
					if ((bool)(UnityEngine.Object)shovelRopeHolder.ObjectInHolder)
					{
						ShovelRopeHoldable hook_Up = ((Component)shovelRopeHolder.ObjectInHolder).GetComponentInParent<Hook_Rope>().Hook_Up;
						ShovelRopeHoldable hook_Down = ((Component)shovelRopeHolder.ObjectInHolder).GetComponentInParent<Hook_Rope>().Hook_Down;
						ShovelRopeHoldable shovelRopeHoldable = null;
						// Selects the hook at the far end of the rope, opposite the one held on
						// the player's machine.
						shovelRopeHoldable = (((UnityEngine.Object)((Component)hook_Up).gameObject == (UnityEngine.Object)((Component)shovelRopeHolder.ObjectInHolder).gameObject) ? hook_Down : hook_Up);
						// The far hook must be jointed to a body and held by a holder of the same
						// rope type as the near one.
						if ((UnityEngine.Object)shovelRopeHoldable.myJoint != (UnityEngine.Object)null && (UnityEngine.Object)((Joint)shovelRopeHoldable.myJoint).connectedBody != (UnityEngine.Object)null && shovelRopeHoldable.MyHolder.Type == shovelRopeHolder.Type)
						{
							// The search for the towed machine checks the connected body, then its
							// parents, then its children including inactive ones, and finally
							// looks under the body's parent when its name contains Frame or
							// Shaker.
							ShovelHoldable shovelHoldable = ((Component)((Joint)shovelRopeHoldable.myJoint).connectedBody).GetComponent<ShovelHoldable>();
							if ((UnityEngine.Object)shovelHoldable == (UnityEngine.Object)null)
							{
								shovelHoldable = ((Component)((Joint)shovelRopeHoldable.myJoint).connectedBody).GetComponentInParent<ShovelHoldable>();
							}
							if ((UnityEngine.Object)shovelHoldable == (UnityEngine.Object)null)
							{
								shovelHoldable = ((Component)((Joint)shovelRopeHoldable.myJoint).connectedBody).GetComponentInChildren<ShovelHoldable>(true);
							}
							if ((UnityEngine.Object)shovelHoldable == (UnityEngine.Object)null && (UnityEngine.Object)((Joint)shovelRopeHoldable.myJoint).connectedBody.transform.parent != (UnityEngine.Object)null && (((Joint)shovelRopeHoldable.myJoint).connectedBody.gameObject.name.Contains("Frame") || ((Joint)shovelRopeHoldable.myJoint).connectedBody.gameObject.name.Contains("Shaker")))
							{
								shovelHoldable = ((Joint)shovelRopeHoldable.myJoint).connectedBody.transform.parent.GetComponentInChildren<ShovelHoldable>(true);
							}
							if ((UnityEngine.Object)shovelHoldable != (UnityEngine.Object)null && shovelHoldable.MyType == MyType)
							{
								foreach (Renderer myOutlineRenderer in MyOutlineRenderers)
								{
									myOutlineRenderer.enabled = true;
								}
								// The flag keeps the outlines on for this frame; without it, the
								// loop below turns every one of them off.
								flag = true;
							}
						}
					}
				}
			}
			if (flag)
			{
				return;
			}
			foreach (Renderer myOutlineRenderer2 in MyOutlineRenderers)
			{
				myOutlineRenderer2.enabled = false;
			}
		}

		/// <summary>
		/// Called after ShovelHoldable.Attach. Records the machine, sets its pose to
		/// ObjectPosition, hides DisableOnAttach and the dependent spots' empty scaffolds, then
		/// shows this spot's own scaffold.
		/// </summary>
		public void AtachObject(GameObject obj)
		{
			ObjectInHolder = obj.GetComponent<ShovelHoldable>();
			Transform transform = obj.transform;
			transform.position = ObjectPosition.transform.position;
			transform.rotation = ObjectPosition.transform.rotation;
			if ((bool)(UnityEngine.Object)DisableOnAttach)
			{
				DisableOnAttach.SetActive(false);
			}
			foreach (ShovelObjectsHolder otherDependencyObject in OtherDependencyObjects)
			{
				otherDependencyObject.MyScaffold.DisableMyScaffold();
			}
			MyScaffold.EnableMyScaffold();
		}

		public bool CanAttach(GameObject obj)
		{
			// Both bounds are strict; for example, a machine 3 units away and rotated 45 degrees
			// snaps, but one at 5 units or 70 degrees does not.
			if (Vector3.Distance(obj.transform.position, ObjectPosition.transform.position) < SnapDistance && Quaternion.Angle(obj.transform.rotation, ObjectPosition.transform.rotation) < SnapAngleDifference)
			{
				return true;
			}
			return false;
		}

		public virtual void DetachObject()
		{
			// MyGoldCounter must be set. Each detach lowers the ratios by MyGoldMultiply (0.1 by
			// default) and MyDuplexJigGoldMultiply (0 by default).
			ObjectInHolder = null;
			MyGoldCounter.GlobalWashplantGoldRatio -= MyGoldMultiply;
			MyGoldCounter.DuplexJigGoldRatio -= MyDuplexJigGoldMultiply;
			if ((bool)(UnityEngine.Object)DisableOnAttach)
			{
				DisableOnAttach.SetActive(true);
			}
		}

		private void OnEnable()
		{
			// The subscription follows the enabled state, so a disabled holder does not react to
			// the debug command.
			SROptions.Current.OnSetAllMachinesOnPlace += SetOnPlace;
		}

		private void OnDisable()
		{
			SROptions.Current.OnSetAllMachinesOnPlace -= SetOnPlace;
		}

		private void SetOnPlace()
		{
			if ((UnityEngine.Object)ObjectInHolder == (UnityEngine.Object)null)
			{
				// Picks the first unplaced machine of this type among all loaded ones;
				// FindObjectsOfType skips inactive objects.
				ShovelHoldable shovelHoldable = UnityEngine.Object.FindObjectsOfType<ShovelHoldable>().FirstOrDefault((ShovelHoldable p) => p.MyType == MyType && (UnityEngine.Object)p.MyHolder == (UnityEngine.Object)null);
				if ((bool)(UnityEngine.Object)shovelHoldable && !OtherDependencyObjects.Exists((ShovelObjectsHolder p) => (UnityEngine.Object)p.ObjectInHolder != (UnityEngine.Object)null))
				{
					shovelHoldable.Attach(((Component)this).gameObject);
					AtachObject(((Component)shovelHoldable).gameObject);
				}
			}
		}

		public List<SaveSystem.XmlKey> Serialize()
		{
			List<SaveSystem.XmlKey> list = new List<SaveSystem.XmlKey>();
			// Only the active flag is saved, and AfterDeserialize does nothing, so placement is
			// not restored from these keys.
			list.Add(new SaveSystem.XmlKey("Active", ((Component)this).gameObject.activeSelf));
			return list;
		}

		public void AfterDeserialize()
		{
		}
	}
}
