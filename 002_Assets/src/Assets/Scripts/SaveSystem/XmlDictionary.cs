/*
 * Converts a string-to-string Dictionary into an XmlKey array that XmlSerializer can write, and
 * rebuilds the Dictionary from that array after loading.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;
using System.Collections.Generic;

namespace SaveSystem {
	public class XmlDictionary
	{
	    [XmlArrayItem("Key")]
		public XmlKey[] Keys = new XmlKey[0];	
		
		public XmlDictionary(){}

		public XmlDictionary(Dictionary<string,string> dictionary)
		{
			Keys = new XmlKey[dictionary.Count];
			int i = 0;
			foreach(KeyValuePair<string,string> pair in dictionary)
			{
				Keys[i] = new XmlKey(pair.Key, pair.Value);
				++i;
			}
		}
		
		public Dictionary<string,string> GetDictionary()
		{
			Dictionary<string,string> dictionary = new Dictionary<string, string>();
			
			foreach(XmlKey key in Keys)
			{
				// Add throws on a repeated key, and a Value that is not a string becomes null
				// through the as-cast.
				dictionary.Add(key.Key, key.Value as string);
			}
			return dictionary;
		}
	}
}
