using System.Collections.Generic;

namespace SaveSystem
{
	public static class XmlKeyExtensions
	{
		public static XmlKey GetXmlKey(this List<XmlKey> list, string key)
		{
			return list.Find(k => k.Key == key);
		}
	}
}
