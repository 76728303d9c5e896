/*
 * Defines the XML root of a save: scene name, mission number, DLC ids, a revision and the saved
 * game objects. XmlDataWithDictionary adds a store of raw bytes under string keys, held in a list
 * of pairs and searched linearly, so the first pair with a matching key wins. Typed setters encode
 * ints, floats and strings with BitConverter or a char copy, and the getters decode them. Setting
 * an existing key replaces its bytes instead of adding a second pair.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.Text;


namespace SaveSystem {
	/// <summary>
	/// XmlInclude lets an XmlSerializer built for XmlData also write and read XmlDataWithDictionary
	/// instances.
	/// </summary>
	[XmlRoot]
	[XmlInclude(typeof(XmlDataWithDictionary))]
	public class XmlData
	{

		public string SceneName;
		public int MissionNumber;
		
        [XmlArrayItem("DLCList")]
        public List<uint> DLCList = new List<uint>();
		
		public int Revision = 0;
		
	    [XmlArrayItem("GameObject")]
		public XmlGameObject[] GameObjects = new XmlGameObject[0];
	}
	
	[XmlRoot]
	[Serializable]
	public class XmlDataWithDictionary : XmlData
	{
		[Serializable]
		public class XmlDataKeyValuePair
		{
			[XmlElement("Key")]
			public string Key = string.Empty;
			
			[XmlElement("Value")]
			public byte[] Value = new byte[0];
			
			public XmlDataKeyValuePair()
			{
			}
			
			public XmlDataKeyValuePair(string key, byte[] value)
			{
				Key = key;
				Value = value;
			}
		}
		
		/// <summary>
		/// A list of pairs stands in for a dictionary because XmlSerializer cannot serialize types
		/// implementing IDictionary.
		/// </summary>
		[XmlArrayItem("DictElement")]
		public List<XmlDataKeyValuePair> Dictionary = new List<XmlDataKeyValuePair>();
		
		public XmlDataWithDictionary()
		{
		}
		
		/// <summary>
		/// Syncs the data. Copy all dict element
		/// </summary>
		/// <param name="dataToSync">Data to sync.</param>
		public XmlDataWithDictionary(XmlDataWithDictionary dataToSync)
		{
			// Only dictionary entries are copied; SceneName, MissionNumber, DLCList and
			// GameObjects keep their defaults, and each byte array is shared with dataToSync, not
			// cloned.
			foreach(XmlDataKeyValuePair pair in dataToSync.Dictionary)
			{
				UpdateData(pair.Key, pair.Value);
			}
		}
		
		//-----------------Plumbing ----------------------//
		//----- Add Replace and Get Data---------//

		
		
		private void UpdateData(string key, byte[] newData)
		{
			// Replace-or-append keeps at most one pair per key for writes made through this class;
			// SetInt("a",1) then SetInt("a",2) leaves one pair holding 2.
			if(HasKey(key))
			{
				ReplaceData(key, newData);
			}else
			{
				AddData(key, newData);
			}
		}
		
		private void AddData(string key, byte[] data)
		{
			this.Dictionary.Add(new XmlDataKeyValuePair(key, data));	
		}
		
		private void ReplaceData(string key, byte[] newData)
		{
			foreach(XmlDataKeyValuePair xmlKeyValuePair in Dictionary)
			{
				if(xmlKeyValuePair.Key == key)
				{
					xmlKeyValuePair.Value = newData;
					return;
				}
			}
		}
		
		private byte[] GetData(string key)
		{
			foreach(XmlDataKeyValuePair xmlKeyValuePair in Dictionary)
			{
				if(xmlKeyValuePair.Key == key)
				{
					return xmlKeyValuePair.Value;
				}
			}
			// A missing key yields an empty array, not null.
			return new byte[]{};		
		}
		
		
		//--------------Sets------------------------//
		public void SetInt(string key, int value)
		{			
			// BitConverter writes 4 bytes in the machine's byte order, so 1 becomes 01 00 00 00 on
			// little-endian hardware.
			byte[] newData = BitConverter.GetBytes(value);
			UpdateData(key, newData);
		}
		
		public void SetFloat(string key, float value)
		{
			byte[] newData = BitConverter.GetBytes(value);
			UpdateData(key, newData);
		}
		
		public void SetString(string key, string value)
		{
			// Each UTF-16 char takes 2 bytes: "ab" becomes 4 bytes, and an empty string stores an
			// empty array.
			byte[] newData = new byte[value.Length * sizeof(char)];
			System.Buffer.BlockCopy(value.ToCharArray(), 0, newData, 0, newData.Length);
			UpdateData(key, newData);
		}
		
		
		//--------------Gets------------------------//
		
		public int GetInt(string key, int defaultValue = 0)
		{			
			foreach(XmlDataKeyValuePair xmlKeyValuePair in Dictionary)
			{
				if(xmlKeyValuePair.Key == key)
				{
					// ToInt32 reads the first 4 bytes. A shorter value throws, and bytes stored by
					// SetFloat come back as the float's bit pattern.
					return BitConverter.ToInt32(xmlKeyValuePair.Value, 0);
				}
			}
			return defaultValue;
		}
		
		public float GetFloat(string key, float defaultValue = 0)
		{
			foreach(XmlDataKeyValuePair xmlKeyValuePair in Dictionary)
			{
				if(xmlKeyValuePair.Key == key)
				{
					return BitConverter.ToSingle(xmlKeyValuePair.Value, 0);
				}
			}
			return defaultValue;			
		}

		public string GetString(string key, string defaultValue = "")
		{			
			foreach(XmlDataKeyValuePair xmlKeyValuePair in Dictionary)
			{
				if(xmlKeyValuePair.Key == key)
				{
					// The byte count is halved to get the char count, so 4 bytes give 2 chars.
					// SetString always writes an even length; an odd length makes BlockCopy
					// overrun the char buffer and throw.
					char[] chars = new char[xmlKeyValuePair.Value.Length / sizeof(char)];
					Buffer.BlockCopy(xmlKeyValuePair.Value, 0, chars, 0, xmlKeyValuePair.Value.Length );
					return new string(chars);
				}
			}
			
			return defaultValue;			
		}
		
		public bool HasKey(string key)
		{
			foreach(XmlDataKeyValuePair xmlKeyValuePair in Dictionary)
			{
				if(xmlKeyValuePair.Key == key)
				{
					return true;
				}
			}
			return false;
		}
		
		public void DeleteKey(string key)
		{
			for(int i = 0; i < Dictionary.Count; ++i)
			{
				if(Dictionary[i].Key == key)
				{
					// Only the first matching pair is removed.
					Dictionary.RemoveAt(i);
					return;
				}
			}
		}
		
		public void DeleteAll()
		{
			Dictionary.Clear();
		}
	}	
}
