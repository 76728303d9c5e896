using System;
using UnityEngine;

namespace SaveSystem
{
	// World pose of a transform (XmlChildTransform is the local-space twin).
	public class XmlTransform : XmlBase
	{
		public Vector3 Position;
		public XmlQuaternion Rotation;
		public Vector3 Scale;

		public XmlTransform()
		{
		}

		public XmlTransform(Transform transform)
		{
			Serialize(transform);
		}

		public bool IsNaN()
		{
			return Single.IsInfinity(Position.x) || Single.IsInfinity(Position.y) || Single.IsInfinity(Position.z)
				|| Single.IsNaN(Position.x) || Single.IsNaN(Position.y) || Single.IsNaN(Position.z);
		}

		public override void Serialize(Component component)
		{
			Transform transform = component as Transform;
			Position = transform.position;
			Rotation = transform.rotation;
			Scale = transform.localScale;
		}

		public override void DeserializeTo(Component component)
		{
			if (IsNaN())
			{
				return;
			}
			Transform transform = component as Transform;
			transform.position = Position;
			transform.rotation = Rotation;
			transform.localScale = Scale;
		}
	}
}
