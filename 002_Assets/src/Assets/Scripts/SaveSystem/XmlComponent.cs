/*
 * Represents one serialized component: its type name as an XML attribute and its saved keys as Key
 * elements; ToString returns the name.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using Ionic.Zlib;
using System.Linq;

namespace SaveSystem{
	public class XmlComponent : XmlBase
	{
		[XmlAttribute]
		public string Name;
		
		[XmlArrayItem("Key")]
		public XmlKey[] Keys = new XmlKey[0];
	
		public XmlComponent() {}
		
		public XmlComponent(string name, List<XmlKey> keys)
		{
			Name = name;
			Keys = keys.ToArray();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
