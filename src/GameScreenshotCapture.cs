using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Captures the screen to GameMainController's ScreenshotPath once delayShotCapture is
/// cleared, reports onScreenshotProcessFinished and destroys itself.
/// </summary>
public class GameScreenshotCapture : MonoBehaviour
{
    public bool delayShotCapture = false;

    public event Action onScreenshotProcessFinished;

    bool mFinished = false;

    void Start()
    {
        StartCoroutine(CaptureScreenshot());
    }

    IEnumerator CaptureScreenshot()
    {
        while (delayShotCapture && !mFinished)
        {
            yield return null;
        }
        yield return new WaitForEndOfFrame();
        if (mFinished)
        {
            yield break;
        }
        Application.CaptureScreenshot(GameMainController.SharedController.ScreenshotPath);
        Finish();
    }

    /// <summary>
    /// Ends at once without capturing.
    /// </summary>
    public void ProcessBackEvent()
    {
        Finish();
    }

    void Finish()
    {
        if (mFinished)
        {
            return;
        }
        mFinished = true;
        if (onScreenshotProcessFinished != null)
        {
            onScreenshotProcessFinished();
        }
        Destroy(gameObject);
    }
}
