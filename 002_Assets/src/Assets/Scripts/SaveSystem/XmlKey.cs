using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace SaveSystem
{
	// One saved value of a component. It writes the value itself with a type tag: simple values as text,
	// game objects and components as references to the saved objects (XmlGameObject reference ids, or the
	// scene path), XmlBase values as JSON (read back with JsonUtility.FromJson), other objects as XML fields.
	public class XmlKey : IXmlSerializable
	{
		public static string[] CustomNames = new string[0];
		public static Type[] CustomTypes = new Type[0];

		public string Key;

		private object _value;
		private bool _isReference;
		private int _refId = -1;
		private string _refChild;
		private string _refPath;
		private string _refComponent;
		private int _refIndex;
		private string _jsonType;

		public XmlKey()
		{
		}

		public XmlKey(string key, object value)
		{
			Key = key;
			XmlBase xmlBase = value as XmlBase;
			if (xmlBase != null)
			{
				_jsonType = xmlBase.GetType().FullName;
				_value = JsonUtility.ToJson(xmlBase);
				return;
			}
			_value = value;
			Component component = value as Component;
			GameObject go = (component != null) ? component.gameObject : value as GameObject;
			if (go != null)
			{
				_isReference = true;
				_refChild = string.Empty;
				_refId = XmlGameObject.GetReferenceID(go, ref _refChild);
				_refPath = Utils.GetTransformPath(null, go.transform);
				if (component != null)
				{
					_refComponent = value.GetType().FullName;
					_refIndex = Array.IndexOf(go.GetComponents(value.GetType()), value);
				}
			}
			else if (value is UnityEngine.Object)
			{
				_value = null;
			}
		}

		public object Value
		{
			get
			{
				if (_isReference && _value as UnityEngine.Object == null)
				{
					_value = ResolveReference();
				}
				return _value;
			}
			set
			{
				_value = value;
				_isReference = false;
			}
		}

		public static XmlKey SerializeGameObject(string key, GameObject go)
		{
			XmlGameObject xmlGameObject = new XmlGameObject(go);
			xmlGameObject.Serialize();
			return new XmlKey(key, new XmlBase[] { xmlGameObject });
		}

		public bool GetBool()
		{
			return Convert.ToBoolean(Value, CultureInfo.InvariantCulture);
		}

		public int GetInt()
		{
			return Convert.ToInt32(Value, CultureInfo.InvariantCulture);
		}

		public float GetFloat()
		{
			return Convert.ToSingle(Value, CultureInfo.InvariantCulture);
		}

		public string GetString()
		{
			object value = Value;
			return (value == null) ? null : (value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		private object ResolveReference()
		{
			GameObject go = null;
			if (_refId >= 0)
			{
				try
				{
					go = string.IsNullOrEmpty(_refChild) ? XmlGameObject.GetGameObject(_refId) : XmlGameObject.GetGameObject(_refId, _refChild);
				}
				catch (Exception)
				{
					go = null;
				}
			}
			if (go == null && !string.IsNullOrEmpty(_refPath))
			{
				go = GameObject.Find(_refPath.Contains("/") ? ("/" + _refPath) : _refPath);
			}
			if (go == null || _refComponent == null)
			{
				return go;
			}
			Type type = XmlBase.FindType(_refComponent);
			Component[] components = (type != null) ? go.GetComponents(type) : new Component[0];
			return (components.Length > 0) ? components[Mathf.Clamp(_refIndex, 0, components.Length - 1)] : null;
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("Key", Key);
			if (_isReference)
			{
				writer.WriteAttributeString("t", (_refComponent != null) ? "Component" : "GameObject");
				writer.WriteAttributeString("ref", _refId.ToString(CultureInfo.InvariantCulture));
				writer.WriteAttributeString("child", _refChild ?? string.Empty);
				writer.WriteAttributeString("path", _refPath ?? string.Empty);
				if (_refComponent != null)
				{
					writer.WriteAttributeString("comp", _refComponent);
					writer.WriteAttributeString("idx", _refIndex.ToString(CultureInfo.InvariantCulture));
				}
			}
			else if (_value == null)
			{
				writer.WriteAttributeString("t", "null");
			}
			else if (_jsonType != null)
			{
				writer.WriteAttributeString("t", "json");
				writer.WriteAttributeString("base", _jsonType);
				writer.WriteString((string)_value);
			}
			else if (XmlBase.IsSimple(_value.GetType()))
			{
				writer.WriteAttributeString("t", XmlBase.TypeName(_value.GetType()));
				writer.WriteString(XmlBase.ToText(_value));
			}
			else
			{
				writer.WriteAttributeString("t", "object");
				XmlBase.WriteValue(writer, "Value", _value, typeof(object), new List<object>());
			}
		}

		public void ReadXml(XmlReader reader)
		{
			Key = reader.GetAttribute("Key");
			string tag = reader.GetAttribute("t");
			_value = null;
			_isReference = tag == "GameObject" || tag == "Component";
			if (_isReference)
			{
				_refId = int.Parse(reader.GetAttribute("ref") ?? "-1", CultureInfo.InvariantCulture);
				_refChild = reader.GetAttribute("child");
				_refPath = reader.GetAttribute("path");
				_refComponent = reader.GetAttribute("comp");
				_refIndex = int.Parse(reader.GetAttribute("idx") ?? "0", CultureInfo.InvariantCulture);
				reader.Skip();
			}
			else if (tag == "json")
			{
				_jsonType = reader.GetAttribute("base");
				_value = reader.ReadElementContentAsString();
			}
			else if (tag == "object")
			{
				bool empty = reader.IsEmptyElement;
				reader.ReadStartElement();
				if (!empty)
				{
					reader.MoveToContent();
					if (reader.NodeType == XmlNodeType.Element)
					{
						_value = XmlBase.ReadValue(reader, typeof(object));
					}
					reader.MoveToContent();
					reader.ReadEndElement();
				}
			}
			else
			{
				Type type = (tag == null || tag == "null") ? null : XmlBase.FindType(tag);
				string text = reader.ReadElementContentAsString();
				_value = (type != null) ? XmlBase.FromText(text, type) : null;
			}
		}

		public static void RestoreKeys(object target, List<XmlKey> data)
		{
			if (data == null)
			{
				return;
			}
			foreach (XmlKey key in data)
			{
				try
				{
					key.ApplyTo(target);
				}
				catch (Exception)
				{
				}
			}
		}

		private void ApplyTo(object target)
		{
			if (string.IsNullOrEmpty(Key))
			{
				return;
			}
			string[] path = Key.Split('.');
			object owner = target;
			MemberInfo member = null;
			List<object> owners = new List<object>();
			List<MemberInfo> members = new List<MemberInfo>();
			for (int i = 0; i < path.Length && owner != null; i++)
			{
				if (i == path.Length - 1 && path[i] == "activeSelf")
				{
					GameObject go = (owner is Component) ? ((Component)owner).gameObject : owner as GameObject;
					if (go != null)
					{
						go.SetActive(GetBool());
					}
					return;
				}
				member = FindMember(ref owner, path[i]);
				if (member == null)
				{
					return;
				}
				if (i < path.Length - 1)
				{
					owners.Add(owner);
					members.Add(member);
					owner = GetMemberValue(member, owner);
				}
			}
			if (owner == null)
			{
				return;
			}
			Type type = (member is FieldInfo) ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
			object current = GetMemberValue(member, owner);
			object value = Value;
			if (_jsonType != null && current is Component)
			{
				Type baseType = XmlBase.FindType(_jsonType);
				XmlBase xmlBase = (baseType != null) ? JsonUtility.FromJson((string)value, baseType) as XmlBase : null;
				if (xmlBase != null)
				{
					xmlBase.DeserializeTo((Component)current);
				}
				return;
			}
			bool converted;
			value = ConvertValue(value, type, out converted);
			if (!converted)
			{
				return;
			}
			if (member is FieldInfo)
			{
				FieldInfo field = (FieldInfo)member;
				if (!field.IsInitOnly)
				{
					field.SetValue(owner, value);
				}
			}
			else if (((PropertyInfo)member).GetSetMethod(true) != null)
			{
				((PropertyInfo)member).SetValue(owner, value, null);
			}
			for (int j = owners.Count - 1; j >= 0 && owner.GetType().IsValueType; j--)
			{
				SetMemberValue(members[j], owners[j], owner);
				owner = owners[j];
			}
		}

		private static void SetMemberValue(MemberInfo member, object owner, object value)
		{
			FieldInfo field = member as FieldInfo;
			if (field != null)
			{
				if (!field.IsInitOnly)
				{
					field.SetValue(owner, value);
				}
			}
			else if (((PropertyInfo)member).GetSetMethod(true) != null)
			{
				((PropertyInfo)member).SetValue(owner, value, null);
			}
		}

		private static MemberInfo FindMember(ref object owner, string name)
		{
			MemberInfo member = FindMember(owner.GetType(), name);
			Component component = owner as Component;
			if (member == null && component != null)
			{
				member = FindMember(typeof(GameObject), name);
				owner = component.gameObject;
				if (member == null)
				{
					member = FindMember(typeof(Transform), name);
					owner = component.transform;
				}
			}
			return member;
		}

		private static MemberInfo FindMember(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (int pass = 0; pass < 2; pass++)
			{
				StringComparison comparison = (pass == 0) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					BindingFlags tflags = (t.Assembly == typeof(GameObject).Assembly) ? (flags & ~BindingFlags.NonPublic) : flags;
					foreach (FieldInfo field in t.GetFields(tflags))
					{
						if (string.Equals(field.Name, name, comparison))
						{
							return field;
						}
					}
					foreach (PropertyInfo property in t.GetProperties(tflags))
					{
						if (string.Equals(property.Name, name, comparison) && property.GetIndexParameters().Length == 0)
						{
							return property;
						}
					}
				}
			}
			return null;
		}

		private static object GetMemberValue(MemberInfo member, object owner)
		{
			FieldInfo field = member as FieldInfo;
			if (field != null)
			{
				return field.GetValue(owner);
			}
			PropertyInfo property = (PropertyInfo)member;
			return property.CanRead ? property.GetValue(owner, null) : null;
		}

		private static object ConvertValue(object value, Type type, out bool converted)
		{
			converted = true;
			if (value == null)
			{
				converted = !type.IsValueType;
				return null;
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = (value is Component) ? ((Component)value).gameObject : value as GameObject;
				converted = go != null;
				return converted ? go.GetComponent(type) : null;
			}
			if (type == typeof(GameObject) && value is Component)
			{
				return ((Component)value).gameObject;
			}
			if (type.IsEnum)
			{
				return (value is string) ? Enum.Parse(type, (string)value) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (XmlBase.IsSimple(type) && value is IConvertible)
			{
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			if (value is string && !typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				return JsonUtility.FromJson((string)value, type);
			}
			converted = false;
			return null;
		}
	}
}
