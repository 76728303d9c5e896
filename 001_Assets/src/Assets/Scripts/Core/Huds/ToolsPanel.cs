/*
 * Shows the tool bar briefly on each tool change: ShowTools activates the canvas at full alpha,
 * outlines only the slot in hand and restarts a fade-out that runs as a coroutine on the Player,
 * keeping its handle so a new call stops the previous fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ToolsPanel
{
    public CanvasGroup ToolCanvas;
    public RectTransform[] Tools;

    private Image[] _images;
    private int _toolsC;
    private RectTransform _mainToolsRect;
    private bool IsHiding;
    private int _CurrID = -1;

    private Coroutine _currCoroutine;

    public void Start()
    {
    }

    public void Update()
    {
    }

    public void ShowTools()
    {
        ToolCanvas.gameObject.SetActive(true);
        if (ToolCanvas.alpha < 1.0f)
            ToolCanvas.alpha = 1.0f;
        for (var i = 0; i < Tools.Length; i++)
        {
            Tools[i].transform.Find("Outline").gameObject.SetActive(false);
        }
        // Slots are offset by one: no tool (-1) outlines slot 0 and tool 0 outlines slot 1, so
        // Tools needs at least one more entry than the player has tools.
        Tools[Player.Instance.CurrentToolId + 1].transform.Find("Outline").gameObject.SetActive(true);
        if (_currCoroutine != null)
            Player.Instance.StopCoroutine(_currCoroutine);
        _currCoroutine = Player.Instance.StartCoroutine(HideTools());
    }

    /// <summary>
    /// Lowers alpha by one per second, so a full fade takes about a second before the canvas is
    /// deactivated.
    /// </summary>
    public IEnumerator HideTools()
    {
        while (ToolCanvas.alpha > 0.0f)
        {
            ToolCanvas.alpha -= Time.deltaTime;
            yield return null;
        }
        ToolCanvas.alpha = 0.0f;
        ToolCanvas.gameObject.SetActive(false);
        _currCoroutine = null;
    }
}
