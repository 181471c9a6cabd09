/*
 * Pressing C waits for end of frame, then saves a full-screen transparent screenshot beside
 * Assets, named by the seconds since startup.
 */
using UnityEngine;
using System.Collections;

public class TransparencyCaptureToFile : MonoBehaviour {
    public IEnumerator capture() {
        yield return new WaitForEndOfFrame();

        zzTransparencyCapture.captureScreenshot(Application.dataPath + "/../capture_" + Time.realtimeSinceStartup.ToString() + ".png");
    }

    // Update is called once per frame
    public void Update() {
        if (Input.GetKeyDown(KeyCode.C)) {
            StartCoroutine(capture());
        }
    }
}
