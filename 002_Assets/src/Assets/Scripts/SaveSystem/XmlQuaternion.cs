using System;
using UnityEngine;

namespace SaveSystem
{
	[Serializable]
	public struct XmlQuaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static implicit operator Quaternion(XmlQuaternion q)
		{
			if (q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f)
			{
				return Quaternion.identity;
			}
			return new Quaternion(q.x, q.y, q.z, q.w);
		}

		public static implicit operator XmlQuaternion(Quaternion q)
		{
			XmlQuaternion result;
			result.x = q.x;
			result.y = q.y;
			result.z = q.z;
			result.w = q.w;
			return result;
		}
	}
}
