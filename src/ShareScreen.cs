/*
 * Uses this object's camera to make shareable screenshots. RenderLast waits for the end of the
 * frame, renders into the preview texture and saves that camera's size and aspect. GrabScreen
 * resizes the camera to targetRatio, renders into final, reads the pixels into an RGB24 Texture2D,
 * then restores the saved preview size and aspect. ShareScreenshotRoutine writes that image as a
 * timestamped PNG in persistentDataPath. Outside the editor it passes the file to NativeShare with
 * the given message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using GAF.Core;
using DG.Tweening;

public class ShareScreen : MonoBehaviour
{
    public GameObject compositionOverlay;

    public RenderTexture preview;
    public RenderTexture final;

    public Vector2 targetRatio;

    float previewOrtho;
    float previewAspect;

    public static ShareScreen instance;

    private Camera cachedCamera;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        cachedCamera = Camera.main;
    }

    public void EnableOverlay(bool enabled)
    {
        compositionOverlay.SetActive(enabled);
    }

    public Texture2D GrabScreen()
    {
        var cam = this.GetComponent<Camera>();

        // Aspect is width over height, so a targetRatio of (9,16) gives 0.5625.
        cam.aspect = targetRatio.x / targetRatio.y;
        cam.orthographicSize = GetTargetSize();
        cam.backgroundColor = cachedCamera.backgroundColor;

        cam.targetTexture = final;
        
        // The active render texture is swapped to final so ReadPixels reads from it, then put back
        // afterwards.
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture.active = cam.targetTexture;
        this.GetComponent<Camera>().Render();

        Texture2D image = new Texture2D(RenderTexture.active.width, RenderTexture.active.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, RenderTexture.active.width, RenderTexture.active.height), 0, 0);
        image.Apply();

        RenderTexture.active = currentRT;

        // Only size and aspect are restored; targetTexture stays on final.
        RestorePreviewCam();

        return image;
    }

    public float GetTargetSize()
    {
        // Result is 160 * (y/x) / 1.5. For (2,3), 1.5 / 1.5 = 1 gives 160; for (1,1) it gives
        // about 106.7.
        float realHeight = 1.5f;
        float desiredRatio = targetRatio.y / targetRatio.x;
        float sizeRatio = desiredRatio / realHeight;
        float targetSize = 160;
        targetSize *= sizeRatio;
        return targetSize;
    }

    public void RenderLast()
    {
        StartCoroutine(ForceRender());
    }

    public void EnableButton()
    {
        GetComponent<LeapDay.Button>().enabled = true;
    }

    public void RestorePreviewCam()
    {
        this.GetComponent<Camera>().orthographicSize = previewOrtho;
        this.GetComponent<Camera>().aspect = previewAspect;
    }

    IEnumerator ForceRender()
    {
        // Waiting for the end of the frame lets the scene finish drawing before this camera
        // renders.
        yield return new WaitForEndOfFrame();
        this.GetComponent<Camera>().backgroundColor = cachedCamera.backgroundColor;
        this.GetComponent<Camera>().targetTexture = preview;
        this.GetComponent<Camera>().Render();

        previewOrtho = this.GetComponent<Camera>().orthographicSize;
        previewAspect = this.GetComponent<Camera>().aspect;
    }

    public void ShareScreenshot()
    {
        StartCoroutine(ShareScreenshotRoutine(string.Empty));
    }

    public void ShareScreenshot(string message)
    {
        StartCoroutine(ShareScreenshotRoutine(message));
    }

    public IEnumerator ShareScreenshotRoutine(string input_message)
    {
        yield return new WaitForEndOfFrame();

        string message = string.Empty;

        message = input_message;
       
        string subject = string.Empty;

        Debug.Log("Attempting screen share...");
        Texture2D texture = GrabScreen();
        byte[] data = texture.EncodeToPNG();

        // The name has a seconds-level timestamp, so two shares in the same second write to the
        // same file.
        string image_path = "Leapday_" + System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png";
        string destination = Path.Combine(Application.persistentDataPath, image_path);
        File.WriteAllBytes(destination, data);

        if (!Application.isEditor)
        {
            new NativeShare()
                .AddFile(destination, null)
                   .SetSubject("#Leapday")
                   .SetText(message)
                   .Share();
        }
    }
}
