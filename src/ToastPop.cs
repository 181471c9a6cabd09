/*
 * A short notice with no buttons and no dark background that closes by itself after its duration
 * (the enum value, in seconds of unscaled time).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ToastPop : UEPopup
{
    public enum Duration
    {
        NORMAL = 2,
    }

    [SerializeField] Text messageText;

    public static void ShowPopup(string msg, Duration duration)
    {
        var popup = GetInstantiateComponent<ToastPop>("Prefabs/UI/Pop/ToastPop");
        popup.Show(DEFAULT_TWEEN_DURATION, false);
        popup.messageText.text = msg;
        popup.StartCoroutine(popup.HideAfter((int)duration));
    }

    IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        Hide(DEFAULT_TWEEN_DURATION, false);
    }
}
