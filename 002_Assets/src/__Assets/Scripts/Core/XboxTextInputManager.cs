/*
 * Lazily created single instance that, when asked for text input, remembers the currently selected
 * UI object and focuses the given InputField.
 */
using UnityEngine;
using UnityEngine.UI;

public class XboxTextInputManager
{
    private static bool _keyboardOpen;
    InputField _inputField;

    static XboxTextInputManager _instance;

    public static XboxTextInputManager instance
    {
        get
        {
            // Created on first access; the private constructor prevents other instances.
            if (_instance == null) _instance = new XboxTextInputManager();
            return _instance;
        }
    }
    public static bool keyboardOpen { get { return _keyboardOpen; } }



    GameObject _previous;

    private XboxTextInputManager()
    {
    }

    public void VirtualKeyboard(ref InputField gt, string DefaultInput, string Title = "Save Game", string Desc = "Enter a Name for Your Saved Game")
    {
        if (keyboardOpen) return;
        // The selection is stored before focus moves to the field.
        _previous = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        _inputField = gt;
        gt.Select();
    }
}
