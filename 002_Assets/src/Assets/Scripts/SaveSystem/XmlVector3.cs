using System;
using UnityEngine;

namespace SaveSystem
{
	// A point of the animation curves kept as XML in TextAssets.
	[Serializable]
	public class XmlVector3
	{
		public float x;
		public float y;
		public float z;

		public XmlVector3()
		{
		}

		public XmlVector3(Vector3 v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
		}
	}
}
