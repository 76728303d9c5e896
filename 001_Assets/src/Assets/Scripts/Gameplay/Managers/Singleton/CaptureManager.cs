/*
 * Drives a capture camera while ShouldCapture is set. Each late frame it turns this object toward
 * LookAt and swaps the main camera for its own child camera. On F12 it renders a ShotWidth by
 * ShotHeight frame, writes it as a PNG and plays a shutter sound. Awake needs the first child to
 * be the camera object, and keeps it inactive until capture starts.
 */
using System;
using System.IO;
using UnityEngine;

public class CaptureManager : Singleton<CaptureManager> {
    public CaptureCamera CameraToUse {
        get;
        set;
    }

    public bool ShouldCapture;

    public Transform LookAt;

    [Header("System")]
    public AudioClip ShutterSound;
    private GameObject MyCamera;
    private AudioSource MySource;

    [Header("Screenshot (F12)")]
    public int ShotWidth = 1920;
    public int ShotHeight = 1080;

    public override void Awake() {
        base.Awake();

        MySource = Utils.GetNewUIAudioSource(gameObject, false, ShutterSound);
        MyCamera = transform.GetChild(0).gameObject;
        MyCamera.SetActive(false);
    }

    public GameObject GetCamera() {
        return MyCamera;
    }

    void LateUpdate() {
        if (!ShouldCapture)
            return;

        if (LookAt != null)
            transform.LookAt(LookAt);

        switch (CameraToUse) {
            case CaptureCamera.Standard: {
                // The activeSelf check makes the swap happen only on the first capturing frame.
                // Later frames leave both cameras as they are.
                if (!MyCamera.activeSelf) {
                    Camera.main.gameObject.SetActive(false);
                    MyCamera.SetActive(true);
                }
                break;
            }

            default:
            break;
        }

        if (ShouldCapture && Input.GetKeyDown(KeyCode.F12)) {
            // create a new render texture
            var texture = new RenderTexture(ShotWidth, ShotHeight, 24 /*depth*/);

            // apply target a specific texture
            MyCamera.GetComponent<Camera>().targetTexture = texture;

            // The order matters. The camera renders into the RenderTexture, and only then is that
            // texture made active, because ReadPixels copies from whatever RenderTexture.active is
            // into the CPU-side Texture2D.
            var shot = new Texture2D(ShotWidth, ShotHeight, TextureFormat.RGB24, false);
            MyCamera.GetComponent<Camera>().Render();
            RenderTexture.active = texture;
            shot.ReadPixels(new Rect(0, 0, ShotWidth, ShotHeight), 0, 0);

            // cleanup
            MyCamera.GetComponent<Camera>().targetTexture = null;

            // Clearing the target and the active texture hands the camera back to normal rendering
            // before the temporary texture is destroyed.
            RenderTexture.active = null;

            Destroy(texture);

            byte[] bytes = shot.EncodeToPNG();
            Destroy(shot);

            // The stamp runs down to hundredths of a second, so two shots taken within the same
            // second still get distinct names. The path is relative, and File.WriteAllBytes throws
            // if the screenshots folder does not exist.
            var dateTime = DateTime.Now.ToString("yyMMdd_HHmmss_ff");
            var filename = string.Format("screenshots/screenshot_{0}.png", dateTime);

            File.WriteAllBytes(filename, bytes);

            MySource.Play();
        }
    }
}

public enum CaptureCamera {
    Standard
}
