/*
 * Pressing C starts a coroutine that hides all children. For each yaw angle 45, 135, 225 and 315,
 * it rotates this object and shows one child at a time, waiting for end of frame before saving a
 * transparent screenshot named after the child and angle beside the Assets folder.
 */
using UnityEngine;
using System.Collections;

public class CaptureBuildingToFile : MonoBehaviour {
    public IEnumerator capture() {
        yield return new WaitForEndOfFrame();

        for (var i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        for (var ry = 45; ry < 360; ry += 90) {
            transform.rotation = Quaternion.Euler(0, ry, 0);

            for (var i = 0; i < transform.childCount; i++) {
                var xform = transform.GetChild(i);
                xform.gameObject.SetActive(true);

                yield return new WaitForEndOfFrame();
                zzTransparencyCapture.captureScreenshot(Application.dataPath + "/../" + xform.name + "_" + ry.ToString() + ".png");

                xform.gameObject.SetActive(false);
            }
        }
    }

    public void Update() {
        if (Input.GetKeyDown(KeyCode.C)) {
            StartCoroutine(capture());
        }
    }
}
