/*
 * Maps input keys and button names to sprites for on-screen prompts by matching sprite names in
 * serialized arrays, and returns BlankButton when nothing matches. Keyboard keys are tried against
 * the sprite names first and then against the explicit key bindings. Joystick names try a
 * controller-specific set first.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class ButtonIconBind {
    public KeyCode Key;
    public Sprite Image;
}

public class ButtonsManager : Singleton<ButtonsManager> {
    public Sprite[] DefaultButtons;
    public Sprite[] JoystickButtons;
    public Sprite[] MouseButtons;
    public ButtonIconBind[] AdditionalButtons;
    public Sprite BlankButton;

    public Sprite[] XboxOneSpecial;
    public Sprite[] PS4Special;

    /// <summary>
    /// The sprite name must equal KeyCode.ToString(). SingleOrDefault throws if two entries match,
    /// so names in DefaultButtons and keys in AdditionalButtons must each be unique.
    /// </summary>
    public Sprite GetButton(KeyCode code) {
        Sprite s = DefaultButtons.SingleOrDefault(p => p.name == code.ToString());

        if (s == null) {
            ButtonIconBind b = AdditionalButtons.SingleOrDefault(p => p.Key == code);
            s = (b != null) ? b.Image : BlankButton;
        }

        return s;
    }

    internal Sprite GetButtonJoy(string name) {
        Sprite s = JoystickButtons.FirstOrDefault(p => p.name == name);

        // On an Xbox One or PS4 controller the special set replaces the first lookup. A name
        // missing from that set falls back to JoystickButtons and then to BlankButton.
        if (InputManager.IsXboxOneController()) {
            s = XboxOneSpecial.FirstOrDefault(p => p.name == name);
        }

        else if (InputManager.IsPS4Controller()) {
            s = PS4Special.FirstOrDefault(p => p.name == name);
        }

        if (s == null) {
            s = JoystickButtons.FirstOrDefault(p => p.name == name);
        }

        if (s == null) {
            s = BlankButton;
        }

        return s;
    }

    internal Sprite GetButtonMouse(string name) {
        // A duplicate name in MouseButtons makes SingleOrDefault throw rather than pick one.
        Sprite s = MouseButtons.SingleOrDefault(p => p.name == name);

        if (s == null) {
            s = BlankButton;
        }

        return s;
    }
}
