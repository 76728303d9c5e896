/*
 * Shows a control entry as two button sprites, the entry and its SpecialAltEntry, in place of the
 * single image; Hide swaps back. Sprites follow the active device: keyboard entries use
 * KeyboardKey or, when that is None, MouseName, while other devices use JoystickName or, when that
 * is empty, the KeyCode.None sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using GoldDigger;

public class SpecialControlEntry : MonoBehaviour {
  public GameObject SingleImage;
  public Image Image1;
  public Image Image2;
  public void SetSpecialControlEntry(ControlEntry o)
  {
    
    gameObject.SetActive(true); SingleImage.SetActive(false);
    Image1.gameObject.SetActive(true);
    Image2.gameObject.SetActive(true);
    Image1.sprite = GetSprite(o);
    Image2.sprite = GetSprite(o.SpecialAltEntry);
  }

  public Sprite GetSprite(ControlEntry o)
  {
    if (InputManager.GetDevice() == InputDevice.Keyboard) {
      if (o.KeyboardKey != KeyCode.None) {
        return Singleton<ButtonsManager>.Instance.GetButton(o.KeyboardKey);
      } else {
        return Singleton<ButtonsManager>.Instance.GetButtonMouse(o.MouseName);
      }
    } else {
      if (!string.IsNullOrEmpty(o.JoystickName)) {
        return Singleton<ButtonsManager>.Instance.GetButtonJoy(o.JoystickName);
      } else {
        return Singleton<ButtonsManager>.Instance.GetButton(KeyCode.None);
      }
    }
  }

    internal void Hide()
    {
        SingleImage.SetActive(true);
        Image1.gameObject.SetActive(false);
        Image2.gameObject.SetActive(false);
    }
}
