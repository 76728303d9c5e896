using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace SaveSystem
{
	// Base of the save DTOs. It writes its own XML: the public fields without [XmlIgnore], each as an element,
	// with a "type" attribute where the value's class differs from the field's (XmlBase[] holds XmlGameObject,
	// XmlRigidbody, XmlDredgeBucket...). Engine object references inside a DTO are not written.
	public abstract class XmlBase : IXmlSerializable
	{
		public string Path;

		private static readonly Dictionary<Type, MemberInfo[]> Members = new Dictionary<Type, MemberInfo[]>();
		private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

		public virtual void Serialize(Component component)
		{
		}

		public virtual void DeserializeTo(Component component)
		{
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void WriteXml(XmlWriter writer)
		{
			WriteMembers(writer, this, new List<object>());
		}

		public void ReadXml(XmlReader reader)
		{
			ReadMembers(reader, this);
		}

		internal static string TypeName(Type type)
		{
			int i = Array.IndexOf(XmlKey.CustomTypes, type);
			return (i >= 0 && i < XmlKey.CustomNames.Length) ? XmlKey.CustomNames[i] : type.FullName;
		}

		internal static Type FindType(string name)
		{
			lock (Types)
			{
				Type type;
				if (Types.TryGetValue(name, out type))
				{
					return type;
				}
				int i = Array.IndexOf(XmlKey.CustomNames, name);
				type = (i >= 0 && i < XmlKey.CustomTypes.Length) ? XmlKey.CustomTypes[i] : Type.GetType(name);
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = type ?? assembly.GetType(name);
				}
				Types[name] = type;
				return type;
			}
		}

		internal static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
		}

		internal static string ToText(object value)
		{
			if (value is float)
			{
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);
			}
			if (value is double)
			{
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			}
			if (value is DateTime)
			{
				return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		internal static object FromText(string text, Type type)
		{
			if (type.IsEnum)
			{
				return Enum.Parse(type, text);
			}
			if (type == typeof(DateTime))
			{
				return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
			}
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		private static MemberInfo[] GetMembers(Type type)
		{
			lock (Members)
			{
				MemberInfo[] members;
				if (!Members.TryGetValue(type, out members))
				{
					List<MemberInfo> list = new List<MemberInfo>();
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
					{
						if (!field.IsInitOnly && !field.IsDefined(typeof(XmlIgnoreAttribute), true) && !field.IsNotSerialized)
						{
							list.Add(field);
						}
					}
					if (type.IsValueType && list.Count == 0)
					{
						foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
						{
							if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
							{
								list.Add(property);
							}
						}
					}
					members = list.ToArray();
					Members[type] = members;
				}
				return members;
			}
		}

		private static Type MemberType(MemberInfo member)
		{
			FieldInfo field = member as FieldInfo;
			return (field != null) ? field.FieldType : ((PropertyInfo)member).PropertyType;
		}

		private static Type ElementType(Type listType)
		{
			if (listType.IsArray)
			{
				return listType.GetElementType();
			}
			return listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
		}

		private static bool IsSkipped(object value)
		{
			return value == null || value is UnityEngine.Object || value is Delegate || value is Type || (value is IEnumerable && !(value is IList) && !(value is string));
		}

		internal static void WriteMembers(XmlWriter writer, object obj, List<object> stack)
		{
			foreach (MemberInfo member in GetMembers(obj.GetType()))
			{
				FieldInfo field = member as FieldInfo;
				object value = (field != null) ? field.GetValue(obj) : ((PropertyInfo)member).GetValue(obj, null);
				WriteValue(writer, member.Name, value, MemberType(member), stack);
			}
		}

		internal static void WriteValue(XmlWriter writer, string name, object value, Type declared, List<object> stack)
		{
			if (IsSkipped(value) || stack.Count > 32 || (!value.GetType().IsValueType && stack.Exists(o => ReferenceEquals(o, value))))
			{
				return;
			}
			Type type = value.GetType();
			writer.WriteStartElement(name);
			if (type != declared)
			{
				writer.WriteAttributeString("type", TypeName(type));
			}
			if (IsSimple(type))
			{
				writer.WriteString(ToText(value));
			}
			else if (value is IXmlSerializable)
			{
				((IXmlSerializable)value).WriteXml(writer);
			}
			else
			{
				stack.Add(value);
				IList list = value as IList;
				if (list != null)
				{
					Type elementType = ElementType(type);
					foreach (object item in list)
					{
						if (IsSkipped(item))
						{
							writer.WriteStartElement("i");
							writer.WriteAttributeString("nil", "true");
							writer.WriteEndElement();
						}
						else
						{
							WriteValue(writer, "i", item, elementType, stack);
						}
					}
				}
				else
				{
					WriteMembers(writer, value, stack);
				}
				stack.RemoveAt(stack.Count - 1);
			}
			writer.WriteEndElement();
		}

		internal static void ReadMembers(XmlReader reader, object obj)
		{
			bool empty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (empty)
			{
				return;
			}
			MemberInfo[] members = GetMembers(obj.GetType());
			reader.MoveToContent();
			while (reader.NodeType == XmlNodeType.Element)
			{
				MemberInfo member = Array.Find(members, m => m.Name == reader.LocalName);
				if (member == null)
				{
					reader.Skip();
				}
				else
				{
					object value = ReadValue(reader, MemberType(member));
					if (member is FieldInfo)
					{
						((FieldInfo)member).SetValue(obj, value);
					}
					else
					{
						((PropertyInfo)member).SetValue(obj, value, null);
					}
				}
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}

		internal static object ReadValue(XmlReader reader, Type declared)
		{
			if (reader.GetAttribute("nil") != null)
			{
				reader.Skip();
				return null;
			}
			string typeName = reader.GetAttribute("type");
			Type type = (typeName != null) ? (FindType(typeName) ?? declared) : declared;
			if (IsSimple(type))
			{
				return FromText(reader.ReadElementContentAsString(), type);
			}
			if (typeof(IXmlSerializable).IsAssignableFrom(type))
			{
				IXmlSerializable serializable = (IXmlSerializable)CreateInstance(type);
				serializable.ReadXml(reader);
				return serializable;
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				Type elementType = ElementType(type);
				List<object> items = new List<object>();
				bool empty = reader.IsEmptyElement;
				reader.ReadStartElement();
				if (!empty)
				{
					reader.MoveToContent();
					while (reader.NodeType == XmlNodeType.Element)
					{
						items.Add(ReadValue(reader, elementType));
						reader.MoveToContent();
					}
					reader.ReadEndElement();
				}
				IList list = type.IsArray ? Array.CreateInstance(elementType, items.Count) : (IList)CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					if (type.IsArray)
					{
						if (items[i] != null)
						{
							list[i] = items[i];
						}
					}
					else
					{
						list.Add(items[i]);
					}
				}
				return list;
			}
			object obj = CreateInstance(type);
			ReadMembers(reader, obj);
			return obj;
		}

		internal static object CreateInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
