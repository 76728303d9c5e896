using System;
using System.Collections;
using System.Reflection;
using System.Xml.Serialization;

// Copies the XML-serialised state (public fields without [XmlIgnore]) of a saved copy into a live object.
// Engine object references and nested objects of the live object are kept; nested plain objects are copied into.
public static class XmlCopyExtensions
{
	public static T GetXMLCopyOf<T>(this T dst, T src)
	{
		if (dst != null && src != null)
		{
			CopyFields(dst, src);
		}
		return dst;
	}

	public static void GetXMLCopyOfArray<T>(this T[] dst, T[] src)
	{
		if (dst == null || src == null)
		{
			return;
		}
		for (int i = 0; i < dst.Length && i < src.Length; i++)
		{
			dst[i] = dst[i].GetXMLCopyOf(src[i]);
		}
	}

	private static void CopyFields(object dst, object src)
	{
		if (!dst.GetType().IsInstanceOfType(src))
		{
			return;
		}
		foreach (FieldInfo field in dst.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (field.IsInitOnly || field.IsDefined(typeof(XmlIgnoreAttribute), true))
			{
				continue;
			}
			field.SetValue(dst, CopyValue(field.GetValue(dst), field.GetValue(src), field.FieldType));
		}
	}

	private static object CopyValue(object dst, object src, Type type)
	{
		if (src == null || typeof(UnityEngine.Object).IsAssignableFrom(type))
		{
			return dst;
		}
		if (type.IsValueType || type == typeof(string) || dst == null)
		{
			return src;
		}
		IList dstList = dst as IList;
		IList srcList = src as IList;
		if (dstList != null && srcList != null)
		{
			if (dstList.Count != srcList.Count)
			{
				return src;
			}
			for (int i = 0; i < dstList.Count; i++)
			{
				object item = dstList[i];
				dstList[i] = CopyValue(item, srcList[i], item != null ? item.GetType() : typeof(object));
			}
			return dst;
		}
		CopyFields(dst, src);
		return dst;
	}
}
