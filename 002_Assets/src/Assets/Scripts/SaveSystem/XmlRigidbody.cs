/*
 * Saves a Rigidbody's world position and rotation, velocities, mass, drag, and kinematic and
 * gravity flags, and writes them back onto a Rigidbody.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;
using System;

namespace SaveSystem {
	public class XmlRigidbody : XmlBase {		
		public Vector3 Position;
		public XmlQuaternion Rotation;
		public Vector3 Velocity;
		public Vector3 AngularVelocity;
		
		public float 	Mass;
		public float 	Drag;
		public float 	AngularDrag;
		public bool 	IsKinematic;
		public bool		UseGravity;

		public XmlRigidbody()
		{
		}
		
		public XmlRigidbody(Rigidbody rigidbody)
		{
			Serialize(rigidbody);
		}
		
		/// <summary>
		/// Only Position is tested; Rotation and the velocities are never checked.
		/// </summary>
		public bool IsNaN()
		{
			return 	Single.IsInfinity(Position.x) || Single.IsInfinity(Position.y) || Single.IsInfinity(Position.z)
				|| 	Single.IsNaN(Position.x) || Single.IsNaN(Position.y) || Single.IsNaN(Position.z);
		}

		public override void Serialize(Component component)
		{
			Rigidbody rigidbody = (component as Rigidbody);

			Position 		= rigidbody.transform.position;
			Rotation 		= rigidbody.transform.rotation;
			Velocity 		= rigidbody.velocity;
			AngularVelocity = rigidbody.angularVelocity;
			Mass 			= rigidbody.mass;
			Drag 			= rigidbody.drag;
			AngularDrag 	= rigidbody.angularDrag;
			IsKinematic 	= rigidbody.isKinematic;
			UseGravity		= rigidbody.useGravity;
		}
		
		
		public override void DeserializeTo(Component component)
		{
			Rigidbody rigidbody = (component as Rigidbody);
			// With an infinite or NaN position, only the kinematic flag is restored; pose,
			// velocities and mass are left as they are.
			if(IsNaN())
			{
				rigidbody.isKinematic 		= IsKinematic;
				return;
			}
			// The body is made kinematic while its pose is written, and the saved flag is restored
			// before the velocities are assigned.
			rigidbody.isKinematic = true;
			rigidbody.rotation			= Rotation;
			rigidbody.position			= Position;
			rigidbody.isKinematic		= IsKinematic;
			rigidbody.velocity 			= Velocity;
			rigidbody.angularVelocity 	= AngularVelocity;
			rigidbody.mass 				= Mass;
			rigidbody.angularDrag 		= AngularDrag;
			rigidbody.drag 				= Drag;
			rigidbody.useGravity 		= UseGravity;
			// The pose is written again through the Transform, in addition to through the
			// Rigidbody.
			rigidbody.transform.position = Position;
			rigidbody.transform.rotation = Rotation;
		}
	}
	
}
