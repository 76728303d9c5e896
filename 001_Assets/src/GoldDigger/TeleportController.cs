/*
 * Moves an object under a destination transform at a given local position and rotation, first
 * detaching everything held in its holders. Awake gathers the non-repair Holders. When there is no
 * Rigidbody, Awake also snapshots each direct child's local transform, and Teleport restores those
 * snapshots instead of zeroing velocities.
 */
using System.Linq;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
	public class TeleportController : MonoBehaviour
	{
		private Holder[] _myHolders;
		public Rigidbody MyRigidbody;
		public XmlChildTransform[] OriginalLocalTransforms;
		public Transform[] localTransforms;

		private void Awake()
		{
			if (MyRigidbody == null)
			{
				MyRigidbody = GetComponent<Rigidbody>();
			}
			// RepairHolders are filtered out, so whatever sits in them is not detached by
			// Unconnect.
			_myHolders = GetComponentsInChildren<Holder>().Where((Holder d) => !(d is RepairHolder)).ToArray();
			if (MyRigidbody == null)
			{
				// The snapshot is taken once, in Awake, so later child changes are not captured.
				// Children added later are not restored.
				OriginalLocalTransforms = new XmlChildTransform[base.transform.childCount];
				localTransforms = new Transform[base.transform.childCount];
				for (int i = 0; i < base.transform.childCount; i++)
				{
					localTransforms[i] = base.transform.GetChild(i);
					OriginalLocalTransforms[i] = new XmlChildTransform(localTransforms[i]);
				}
			}
		}

		public void Teleport(Transform destTransform, Quaternion rotation, Vector3 posOffset)
		{
			Unconnect();
			base.transform.SetParent(destTransform);
			base.transform.localPosition = posOffset;
			base.transform.localRotation = rotation;
			if (MyRigidbody != null)
			{
				MyRigidbody.velocity = Vector3.zero;
				MyRigidbody.angularVelocity = Vector3.zero;
			}
			else
			{
				for (int i = 0; i < localTransforms.Count(); i++)
				{
					OriginalLocalTransforms[i].DeserializeTo(localTransforms[i]);
				}
			}
		}

		private void Unconnect()
		{
			// DontPick stays true for the whole detach loop and returns to false afterwards, so
			// any check of it during Detach or Droped sees true.
			Singleton<GravityGun>.Instance.DontPick = true;
			Holder[] myHolders = _myHolders;
			foreach (Holder holder in myHolders)
			{
				if ((bool)holder.ObjectInHolder)
				{
					Holdable objectInHolder = holder.ObjectInHolder;
					objectInHolder.Detach();
					objectInHolder.Droped();
				}
			}
			Singleton<GravityGun>.Instance.DontPick = false;
		}
	}
}
