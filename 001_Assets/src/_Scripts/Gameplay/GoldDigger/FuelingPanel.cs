/*
 * Shows the refuel panel at full opacity with the given fill level, then fades it out over about
 * one second. Each call stops the running fade and starts a new one, so repeated calls keep the
 * panel visible.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

public class FuelingPanel : MonoBehaviour
{
    public CanvasGroup FuelCanvas;
    public Image FuelProgess;

    public void SetFuelLevel(float level)
    {
        FuelCanvas.alpha = 1f;
        FuelProgess.fillAmount = level;
        StopAllCoroutines();
        StartCoroutine(HidePanel());
        GetComponentInChildren<Text>().text = new LocalizationKey("HUD_REFUELING").GetLocalized();
    }

    IEnumerator HidePanel()
    {
        float time = 1f;
        // Alpha follows the remaining time, going from 1 down to 0 frame by frame. The last line
        // forces 0 in case the loop stopped just above it.
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            FuelCanvas.alpha = time;
            time -= Time.deltaTime;

        }
        FuelCanvas.alpha = 0f;
    }
}
