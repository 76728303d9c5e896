/*
 * Opens the laptop when it is used. StartUsing activates the laptop canvas and starts a coroutine
 * that hides the player. The coroutine then moves the camera onto LaptopCamera with an eased
 * half-second move and turns on UI input and the LaptopManager canvas group. LaptopManager's exit
 * coroutine reverses the camera, player and input changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UseLaptop : UseAction
{
    public Transform LaptopCamera;
    public Canvas MainCanvas;

    GameObject MainCamera;
    MouseLook MainMouseLook;

    void Start()
    {        
        MainCamera = Camera.main.gameObject;
        MainMouseLook = MainCamera.GetComponent<MouseLook>();
    }

    public override void StartUsing()
    {
        MainCanvas.gameObject.SetActive(true);
        SetCameraScripts();        
    }
	
    void SetCameraScripts()
    {        
        StartCoroutine(MoveCamera(LaptopCamera, 0.5f));
    }

    IEnumerator MoveCamera(Transform destination, float duration)
    {
        // Moves the laptop to the Default layer, so it cannot be used again while open;
        // LaptopManager sets it back to Usable on exit.
        gameObject.layer = LayerMask.NameToLayer("Default");
        
        MainMouseLook.enabled = false;

        // The start pose is recorded before the player is hidden and the camera is re-parented
        // under the destination.
        FastTransform from = new FastTransform(Camera.main.transform, Space.World);
        SetPlayerObjectVisibility(false);

        MainCamera.transform.parent = destination;
        FastTransform to = new FastTransform(destination, Space.World);

        // If the camera is already within 0.1 units of the target, the tween is skipped by zeroing
        // the duration.
        if (Vector3.Distance(from.Position, to.Position) < 0.1f)
        {
            duration = 0f;
        }

        float timer = 0f;
        while (timer <= duration)
        {
            // Unscaled time keeps the move running even when the game's time scale is reduced or
            // paused.
            timer += Time.unscaledDeltaTime;
            float pct = EaseInOutQuad(timer, 0f, 1f, duration);
            Camera.main.transform.position = Vector3.Lerp(from.Position, to.Position, pct);
            Camera.main.transform.rotation = Quaternion.Slerp(from.Rotation, to.Rotation, pct);
            yield return null;
        }

        // The final snap lands exactly on the target, whatever the last eased step produced.
        Camera.main.transform.position = to.Position;
        Camera.main.transform.rotation = to.Rotation;
        Cursor.visible = true;

        MainCamera.transform.position = destination.position;
        MainCamera.transform.rotation = destination.rotation;

        RenderMode rmode = MainCanvas.renderMode;
        MainCanvas.worldCamera = Camera.main;

        // UI controller maps are turned on only after the camera arrives; ExitLaptop turns them
        // off again.
        Rewired.ReInput.players.Players[0].controllers.maps.SetMapsEnabled(true, "UI");

        GetComponentInChildren<LaptopManager>().GetComponent<CanvasGroup>().interactable = true;
        GetComponentInChildren<LaptopManager>().GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    void SetPlayerObjectVisibility(bool visible)
    {
        // Does nothing if the player is already in the requested state.
        if (Singleton<Player>.Instance.gameObject.activeSelf == visible) return;

        if (!visible)
        {            
            Singleton<Player>.Instance.gameObject.SetActive(false);
        }
        else
        {            
            Singleton<Player>.Instance.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Quadratic ease-in-out over the duration. With duration 0.5 and delta 1, time 0.125 maps to
    /// 0.125 and time 0.375 maps to 0.875. The first half accelerates and the second half
    /// decelerates.
    /// </summary>
    float EaseInOutQuad(float time, float from, float delta, float duration)
    {
        time /= duration * 0.5f;
        if (time < 1f)
        {
            return delta * 0.5f * time * time + from;
        }

        time -= 1f;
        return -delta * 0.5f * (time * (time - 2f) - 1f) + from;
    }
}
