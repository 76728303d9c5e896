using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

// Loads "key,value" lines from StreamingAssets/BalanceSheet.csv into the [BalanceSheet] fields of the live objects.
// A field's key is its <Field>PropertyDrawerKey value, else its DefaultKey, else "Class.Field".
public class BalanceSheetManager : Singleton<BalanceSheetManager>
{
	public string FileName = "BalanceSheet.csv";

	public void ReloadValues()
	{
		string path = Path.Combine(Application.streamingAssetsPath, FileName);
		if (!File.Exists(path))
		{
			Debug.LogWarning("Balance sheet not found: " + path);
			return;
		}
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(path))
		{
			int comma = line.IndexOf(',');
			if (comma > 0)
			{
				values[line.Substring(0, comma).Trim()] = line.Substring(comma + 1).Trim();
			}
		}
		foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
		{
			Type type = behaviour.GetType();
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				BalanceSheetAttribute attribute = (BalanceSheetAttribute)Attribute.GetCustomAttribute(field, typeof(BalanceSheetAttribute));
				if (attribute == null)
				{
					continue;
				}
				FieldInfo drawerKey = type.GetField(field.Name + "PropertyDrawerKey");
				string key = (drawerKey != null) ? drawerKey.GetValue(behaviour) as string : null;
				if (string.IsNullOrEmpty(key))
				{
					key = attribute.DefaultKey ?? (type.Name + "." + field.Name);
				}
				string value;
				if (values.TryGetValue(key, out value))
				{
					try
					{
						field.SetValue(behaviour, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
					}
					catch (Exception e)
					{
						Debug.LogWarning("Balance sheet value " + key + ": " + e.Message);
					}
				}
			}
		}
	}
}
