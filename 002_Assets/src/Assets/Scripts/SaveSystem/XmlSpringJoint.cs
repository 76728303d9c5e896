/*
 * Copies a SpringJoint's maxDistance into a plain XML record and back; unlike the other records,
 * this class does not derive from XmlBase.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;


namespace SaveSystem {
	public class XmlSpringJoint {
		public float MaxDistance;
		
		public XmlSpringJoint() {}
		public XmlSpringJoint(SpringJoint springJoint)
		{
			MaxDistance = springJoint.maxDistance;			
		}
		
		public void DeserializeTo(SpringJoint springJoint)
		{
			springJoint.maxDistance = MaxDistance;
		}
		
	}
}
