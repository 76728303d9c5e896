using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// One message card of the PDA on the HUD (PDAManager.MessagePrefab): a title, a text and a
// coloured icon; the main quest card keeps the current objective line.
public class PDAMessageView : MonoBehaviour
{
    public enum IconColor
    {
        Yellow,
        Blue
    }

    public Text Title;
    public Text Body;
    public Image Icon;
    public Color YellowColor = new Color(1f, 0.8f, 0.1f);
    public Color BlueColor = new Color(0.2f, 0.6f, 1f);
    public float BackAnimTime = 0.5f;
    public bool IsMainQuest;

    public void Set(string title, string info, IconColor color, bool isMainQuest, string extra)
    {
        IsMainQuest = isMainQuest;
        if (Title != null)
            Title.text = LocaleManager.GetValue(title);
        if (Body != null)
            Body.text = LocaleManager.GetValue(info) + extra;
        if (Icon != null)
            Icon.color = color == IconColor.Yellow ? YellowColor : BlueColor;
    }

    public void SwitchText(string info)
    {
        if (Body != null)
            Body.text = LocaleManager.GetValue(info);
    }

    public IEnumerator PlayBackAnim()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
            animator.SetTrigger("Back");
        yield return new WaitForSeconds(BackAnimTime);
        Destroy(gameObject);
        yield return null;
        if (Singleton<PDAManager>.IsInstanced())
            Singleton<PDAManager>.Instance.RefreshList();
    }
}
