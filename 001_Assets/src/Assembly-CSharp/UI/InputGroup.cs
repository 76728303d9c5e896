/*
 * Builds the rows of a control help screen: each ControlEntry pairs a label with a keyboard key
 * and joystick and mouse element names, and ControlScheme holds an ordered list of them under a
 * title. Most entry constructors take an action name and look up its bindings through the
 * InputManager singleton, recording the current map name. CompareWith compares two schemes binding
 * by binding, so a caller can tell whether the bound keys differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using Rewired;

[Serializable]
public class ControlEntry
{
	public LocalizationKey Label;

	public KeyCode KeyboardKey;

	public KeyCode JoystickKey;

	public Image Img;

	public string JoystickName;

	public string MouseName;

	public string ActionName;

	public string MapName;

	public Pole Polet;

	/// <summary>
	/// Second binding shown on the same row, built by the two-action constructor.
	/// </summary>
	public ControlEntry SpecialAltEntry;

	public ControlEntry(LocalizationKey label, KeyCode keyboardKey, KeyCode joystickKey)
	{
		Label = label;
		KeyboardKey = keyboardKey;
		JoystickKey = joystickKey;
	}

	public ControlEntry(LocalizationKey label, KeyCode keyboardKey, string joystickName)
	{
		Label = label;
		KeyboardKey = keyboardKey;
		JoystickName = joystickName;
	}

	public ControlEntry(LocalizationKey label, KeyCode keyboardKey, string joystickName, string mouseName)
	{
		Label = label;
		KeyboardKey = keyboardKey;
		JoystickName = joystickName;
		MouseName = mouseName;
	}

	public ControlEntry(LocalizationKey label, KeyCode keyboardKey, string joystickName, string mouseName, string name, Pole polet)
	{
		Label = label;
		KeyboardKey = keyboardKey;
		JoystickName = joystickName;
		MouseName = mouseName;
		ActionName = name;
		Polet = polet;
		// The row stores whatever map the InputManager has active at the time it is built.
		MapName = Singleton<InputManager>.Instance.CurrentMapName;
	}

	public ControlEntry(LocalizationKey label, Sprite keyboardSprite, Sprite joystickSprite)
	{
		Label = label;
	}

	/// <summary>
	/// Looks up the bindings of one direction (pole) of an axis action on keyboard, joystick and
	/// mouse.
	/// </summary>
	public ControlEntry(LocalizationKey label, string name, Pole polet)
	{
		ActionElementMap mapKey = null;
		ActionElementMap mapKeyJoystick = null;
		ActionElementMap mapKeyMouse = null;

		mapKey = Singleton<InputManager>.Instance.GetActionKey(name, polet, ControllerType.Keyboard);
		mapKeyJoystick = Singleton<InputManager>.Instance.GetActionKey(name, polet, ControllerType.Joystick);
		mapKeyMouse = Singleton<InputManager>.Instance.GetActionKey(name, polet, ControllerType.Mouse);
		SetFields(mapKey, mapKeyJoystick, mapKeyMouse);
		ActionName = name;
		Polet = polet;
		Label = label;
		MapName = Singleton<InputManager>.Instance.CurrentMapName;
	}

	public ControlEntry(LocalizationKey label, string name)
	{
		ActionElementMap mapKey = Singleton<InputManager>.Instance.GetActionKey(name, ControllerType.Keyboard);
		ActionElementMap mapKeyJoystick = Singleton<InputManager>.Instance.GetActionKey(name, ControllerType.Joystick);
		ActionElementMap mapKeyMouse = Singleton<InputManager>.Instance.GetActionKey(name, ControllerType.Mouse);
		SetFields(mapKey, mapKeyJoystick, mapKeyMouse);
		Label = label;
		ActionName = name;
		Polet = Pole.Positive;
		MapName = Singleton<InputManager>.Instance.CurrentMapName;
	}

	/// <summary>
	/// Temporarily switches the InputManager to the given map so the lookups read its bindings,
	/// then switches back. The map is put back only on normal completion; an exception in the
	/// lookups leaves it switched.
	/// </summary>
	public ControlEntry(LocalizationKey label, string name, string mapName)
	{
		string previosMapName = Singleton<InputManager>.Instance.CurrentMapName;
		Singleton<InputManager>.Instance.CurrentMapName = mapName;
		ActionElementMap mapKey = Singleton<InputManager>.Instance.GetActionKey(name, ControllerType.Keyboard);
		ActionElementMap mapKeyJoystick = Singleton<InputManager>.Instance.GetActionKey(name, ControllerType.Joystick);
		ActionElementMap mapKeyMouse = Singleton<InputManager>.Instance.GetActionKey(name, ControllerType.Mouse);
		SetFields(mapKey, mapKeyJoystick, mapKeyMouse);
		Label = label;
		ActionName = name;
		Polet = Pole.Positive;
		MapName = mapName;
		Singleton<InputManager>.Instance.CurrentMapName = previosMapName;
	}

	public ControlEntry(LocalizationKey label, string name, Pole polet, string name2, Pole pole2)
	{
		ActionElementMap mapKey = null;
		ActionElementMap mapKeyJoystick = null;
		ActionElementMap mapKeyMouse = null;

		mapKey = Singleton<InputManager>.Instance.GetActionKey(name, polet, ControllerType.Keyboard);
		mapKeyJoystick = Singleton<InputManager>.Instance.GetActionKey(name, polet, ControllerType.Joystick);
		mapKeyMouse = Singleton<InputManager>.Instance.GetActionKey(name, polet, ControllerType.Mouse);
		SetFields(mapKey, mapKeyJoystick, mapKeyMouse);
		ActionName = name;
		Polet = polet;
		Label = label;
		MapName = Singleton<InputManager>.Instance.CurrentMapName;

		SpecialAltEntry = new ControlEntry(label, name2, pole2);
	}

	public ControlEntry(Sprite img)
	{ }

	/// <summary>
	/// A missing binding becomes KeyCode.None or an empty name instead of null, so rows and
	/// comparisons never see null from here. MapName is again taken from the map active during the
	/// lookup.
	/// </summary>
	private void SetFields(ActionElementMap action, ActionElementMap actionj, ActionElementMap actionm)
	{
		KeyCode keyC = KeyCode.None;
		string joyName = string.Empty;
		string mouseName = string.Empty;

		if (action!=null)
		{
			keyC = action.keyCode;
		}
		if (actionj!=null)
		{
			joyName = actionj.elementIdentifierName;
		}
		if (actionm != null)
		{
			mouseName = actionm.elementIdentifierName;
		}

		KeyboardKey = keyC;
		JoystickName = joyName;
		MouseName = mouseName;
		MapName = Singleton<InputManager>.Instance.CurrentMapName;
	}

}

[Serializable]
public class ControlScheme
{
	public LocalizationKey Title;

	public bool IsOperator;

	public bool IsDriver;

	public List<ControlEntry> Entries = new List<ControlEntry>();

	public string MapName=string.Empty;

	public ControlScheme(LocalizationKey title)
	{
		Title = title;
	}

	/// <summary>
	/// Schemes are equal when the title keys, entry counts and each entry's action, keys, names and
	/// map at the same index match. Labels, poles, SpecialAltEntry and the scheme's MapName are not
	/// compared, and a null Title or null entry throws.
	/// </summary>
	public bool CompareWith(ControlScheme x)
	{
		if (x.Title.GetKey() != Title.GetKey() || x.Entries.Count != Entries.Count)
		{
			return false;
		}
		for (int i = 0; i < x.Entries.Count; i++)
		{
			if (x.Entries[i].ActionName!=Entries[i].ActionName ||
				x.Entries[i].JoystickKey != Entries[i].JoystickKey ||
				x.Entries[i].JoystickName != Entries[i].JoystickName||
				x.Entries[i].KeyboardKey != Entries[i].KeyboardKey ||
				x.Entries[i].MapName != Entries[i].MapName||
				x.Entries[i].MouseName != Entries[i].MouseName)
			{
				return false;
			}
		}
		return true;
	}

	public void AddEntry(LocalizationKey label, KeyCode keyboardKey, KeyCode joystickKey)
	{
		Entries.Add(new ControlEntry(label, keyboardKey, joystickKey));
	}

	public void AddEntry(LocalizationKey label, KeyCode keyboardKey, string joystickKey)
	{
		Entries.Add(new ControlEntry(label, keyboardKey, joystickKey));
	}

	public void AddEntry(LocalizationKey label, KeyCode keyboardKey, string joystickKey, string mouseName)
	{
		Entries.Add(new ControlEntry(label, keyboardKey, joystickKey,mouseName));
	}

	public void AddEntry(LocalizationKey label, Sprite keyboardKey, Sprite joystickKey)
	{
		Entries.Add(new ControlEntry(label, keyboardKey, joystickKey));
	}

	private void AddEntry(LocalizationKey label, KeyCode kk, string jname,string mname, string name, Pole polet)
	{
		Entries.Add(new ControlEntry(label, kk, jname, mname,name, polet));
	}

	/// <summary>
	/// Spacer row: a null label and no keys.
	/// </summary>
	public void AddSpace()
	{
		Entries.Add(new ControlEntry(null, KeyCode.None, KeyCode.None));
	}

	/// <summary>
	/// Divider row, marked by the IMAGE_LINE label rather than by any flag.
	/// </summary>
	public void AddLine()
	{
		Entries.Add(new ControlEntry(new LocalizationKey("IMAGE_LINE"), KeyCode.None, KeyCode.None));
	}

	/// <summary>
	/// List.RemoveRange throws when index or count falls outside the list.
	/// </summary>
	public void RemoveEntries(int index, int count)
	{
		Entries.RemoveRange(index, count);
	}

	internal void AddEntry(LocalizationKey label, string name, Pole polet)
	{
		Entries.Add(new ControlEntry(label, name,  polet));
	}

	internal void AddEntry(LocalizationKey label, string name)
	{
		Entries.Add(new ControlEntry(label, name));
	}

	/// <summary>
	/// One row showing two actions, such as both poles of an axis; the second is kept in
	/// SpecialAltEntry.
	/// </summary>
	internal void AddSpecialEntry(LocalizationKey label, string name1, Pole pole1, string name2, Pole pole2)
	{
		Entries.Add(new ControlEntry(label, name1, pole1, name2, pole2));
	}
}
