/*
 * Machine body that can be placed into a ShovelObjectsHolder of the same ObjectType. On attach it
 * frees every rope holder beneath it (for a Shaker, also those under its parent), makes its
 * rigidbody kinematic and enables its water and electric holders. Start hides those holders while
 * they are empty. Detach removes any FixedJoint and clears the holder link. HaveRopeAtached
 * reports whether any child rope holder is occupied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
	public class ShovelHoldable : MonoBehaviour
	{
		public enum ObjectType
		{
			SluiceBox1,
			SluiceBox2,
			SluiceBox3,
			SluiceBox4,
			Shaker,
			Trommel,
			DuplexJig,
			PowerGenerator,
			DredgePart1,
			DredgePart2,
			Conveyor,
			WashPlantBig,
			TrommelBig,
			SluiceBox4_1,
			Conveyor_Elevator,
			Planter,
			NewTrommel,
			OldTrommel,
			DRocker,
			GlacierCreek,
			GravelPump
		}

		public ShovelObjectsHolder MyHolder;

		public ObjectType MyType;

		public Rigidbody MyRigidbody;

		public List<Holder> MyWaterElectricHolders = new List<Holder>();

		private void Awake()
		{
			if ((Object)MyRigidbody == (Object)null)
			{
				MyRigidbody = GetComponent<Rigidbody>();
			}
		}

		private void Start()
		{
			foreach (Holder myWaterElectricHolder in MyWaterElectricHolders)
			{
				if ((Object)myWaterElectricHolder.ObjectInHolder == (Object)null)
				{
					((Component)myWaterElectricHolder).gameObject.SetActive(false);
				}
			}
		}

		public void Attach(GameObject obj)
		{
			// obj must carry a ShovelObjectsHolder; if the types differ, nothing changes.
			if (MyType != obj.GetComponent<ShovelObjectsHolder>().MyType)
			{
				return;
			}
			MyHolder = obj.GetComponent<ShovelObjectsHolder>();
			List<ShovelRopeHolder> list = new List<ShovelRopeHolder>(GetComponentsInChildren<ShovelRopeHolder>());
			if (MyType == ObjectType.Shaker)
			{
				// A Shaker's ropes can hang on sibling objects under its parent, so those holders
				// are included too.
				list.AddRange(((Component)((Component)this).transform.parent).GetComponentsInChildren<ShovelRopeHolder>());
			}
			foreach (ShovelRopeHolder item in list)
			{
				if ((Object)item.ObjectInHolder != (Object)null)
				{
					// Both sides are released: first the hook from the holder, then the holder's
					// own reference.
					item.ObjectInHolder.Detach();
					item.DetachObject();
				}
			}
			MyRigidbody.isKinematic = true;
			foreach (Holder myWaterElectricHolder in MyWaterElectricHolders)
			{
				((Component)myWaterElectricHolder).gameObject.SetActive(true);
			}
		}

		public void Detach()
		{
			FixedJoint component = ((Component)this).gameObject.GetComponent<FixedJoint>();
			if ((Object)component != (Object)null)
			{
				Object.Destroy((Object)component);
			}
			// MyHolder must be set, so Detach only makes sense after a successful Attach.
			MyHolder.DetachObject();
			MyHolder = null;
		}

		public virtual bool HaveRopeAtached()
		{
			ShovelRopeHolder[] componentsInChildren = GetComponentsInChildren<ShovelRopeHolder>();
			ShovelRopeHolder[] array = componentsInChildren;
			foreach (ShovelRopeHolder shovelRopeHolder in array)
			{
				if ((Object)shovelRopeHolder.ObjectInHolder != (Object)null)
				{
					return true;
				}
			}
			return false;
		}
	}
}
