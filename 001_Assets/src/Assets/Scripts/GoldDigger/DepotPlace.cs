/*
 * Describes one drop-off spot in a depot; its box collider marks the space checked for sellable
 * objects. Occupancy is found with a physics overlap box. TransportGameObject moves an object onto
 * the spot, either through the object's own teleport logic or by parenting, then files it under
 * the area's gameplay objects. Area must be set, through Depot.SetArea, before transporting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
	public class DepotPlace : MonoBehaviour
	{
		public DepotType Type;
		
		public enum DepotType
		{
			AllItems,
			AllMachines,
			BigItems,
            Washplant
		}
		
		internal AreaStreamer Area;
		
		/// <summary>
		/// The setActive flag is not used here.
		/// </summary>
		public virtual bool GetIsEmpty(bool setActive)
		{
			return CheckCollision() == null;
		}
        
		public bool IsEmpty
		{
			get { return CheckCollision() == null; }
		}
		
		protected Collider[] CheckCollisions()
		{
			var col = GetComponent<BoxCollider> ();
			// Disabling the place's own collider keeps it out of the overlap results; it stays
			// disabled afterwards.
			col.enabled = false;
			// The query box is built in world space from the collider's center and half its size,
			// rotated with the place.
			return Physics.OverlapBox(col.transform.TransformPoint(col.center), col.size * 0.5f, col.transform.rotation);
		}
		
		protected Collider CheckCollision()
		{
			var col = Array.Find(CheckCollisions(), p => p.GetComponentInParent<SellableObject>() || p.GetComponent<SellableObject> ());
			return col;
		}
		
		public virtual List<SellableObject> GetObjectsInDepotPlace ()
		{
			var list = new List<SellableObject> ();
			
			var colliders = Array.FindAll(CheckCollisions(), p => p.GetComponentInParent<SellableObject>() || p.GetComponent<SellableObject> ());
			
			foreach (var collider in colliders)
			{
				var sellobj = collider.GetComponentInParent<SellableObject>();
				if (sellobj == null)
					sellobj = collider.GetComponent<SellableObject> ();
				
				// An object with several colliders is hit more than once, so entries are kept
				// unique by GameObject.
				if (!list.Exists(p => p.gameObject == sellobj.gameObject))
					list.Add (sellobj);
			}
			
			return list;
		}
		
		private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(transform.GetComponent<BoxCollider>().center, transform.GetComponent<BoxCollider>().size);
        }
		
		public virtual void TransportGameObject (GameObject objectToTransport, Quaternion rotation, Vector3 posOffset, bool setActive = false)
		{
            objectToTransport.gameObject.SetActive (true);
			var rb = objectToTransport.GetComponent<Rigidbody> ();
			var controller = objectToTransport.GetComponent<MachineController> ();
			var trailer = objectToTransport.GetComponent<Trailer> ();
			var teleport = objectToTransport.GetComponent<TeleportController>();
            
			if (controller)
			{
					// Machines and trailers go to the offset point one unit above, with the
					// place's rotation; the rotation argument is not used for them.
					controller.Teleport (transform.TransformPoint (posOffset) + Vector3.up, transform.rotation, this);
			}
			else if (trailer)
			{
				trailer.Teleport (transform.TransformPoint (posOffset)  + Vector3.up, transform.rotation, this);
			}
			else if (teleport)
			{
				teleport.Teleport (transform, rotation, posOffset);
			}
			else
			{
				// Other objects are parented to the place so the offset and rotation apply in its
				// local space, and their velocities are zeroed.
				var savedParent = objectToTransport.transform.parent;
				objectToTransport.transform.SetParent (transform);
				objectToTransport.transform.localPosition = posOffset;
				objectToTransport.transform.localRotation = rotation;
				if (rb)
				{
					rb.velocity = Vector3.zero;
					rb.angularVelocity = Vector3.zero;
				}
			}
			// SetParent keeps the world pose by default, so the object stays where it was placed
			// while moving under the area's gameplay objects.
			objectToTransport.transform.SetParent (Area.GameplayObjects);
			
			var save = objectToTransport.GetComponent<SaveSystem.SaveMe>();
			if (save)
			{
				// The save record is moved to the area's scene, matching the new parent.
				save.MySceneName = Area.sceneName;
			}
		}
		
		public virtual SellableObject GetObjectInDepotPlace ()
		{
			var col = CheckCollision ();
			var obj = col.GetComponentInParent<SellableObject>();
			if (obj == null)
				obj = col.GetComponent<SellableObject>();
			
			return obj;
		}
	}
}
