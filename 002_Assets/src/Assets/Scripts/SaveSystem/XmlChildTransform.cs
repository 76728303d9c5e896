/*
 * Captures a Transform's local position, rotation and scale, and writes them back to a Transform,
 * skipping the whole write when the saved position is unusable.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;
using System;

namespace SaveSystem {

	public class XmlChildTransform : XmlBase {
		public Vector3		LocalPosition;
		public XmlQuaternion		LocalRotation;
		public Vector3		Scale;

		public XmlChildTransform()
		{
		}
		
		public XmlChildTransform(Transform transform)
		{
			LocalPosition = transform.localPosition;
			LocalRotation = transform.localRotation;
			Scale = transform.localScale;
		}

		/// <summary>
		/// Only the position is tested: any infinite or NaN x, y or z returns true, and rotation
		/// and scale are never checked.
		/// </summary>
		public bool IsNaN()
		{
			return 	Single.IsInfinity(LocalPosition.x) || Single.IsInfinity(LocalPosition.y) || Single.IsInfinity(LocalPosition.z)
				|| 	Single.IsNaN(LocalPosition.x) || Single.IsNaN(LocalPosition.y) || Single.IsNaN(LocalPosition.z);
		}

		public override void DeserializeTo(Component component)
		{
			if(IsNaN()) return;
			
			// The component must be a Transform; anything else casts to null and the first
			// assignment throws.
			Transform transform = (component as Transform);
			transform.localPosition 		= LocalPosition;
			transform.localRotation 		= LocalRotation;
			transform.localScale 			= Scale;
		}
	}
}
