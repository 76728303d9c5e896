// The kind of device the player last used (InputManager.GetDevice()).
public enum InputDevice
{
    Keyboard,
    Joystick
}
