/*
 * Wraps strings in Unity rich-text colour tags and runs coroutines that lerp a transform's local
 * scale or a CanvasGroup's alpha over unscaled time, then set the end value and call an optional
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UETool
{
	public static string ConvertToColorRichText(Color color,string str)
	{
		// Each channel is truncated to two hex digits and alpha is dropped, e.g. r=1, g=0.5, b=0
		// gives #FF7F00.
		return ConvertToColorRichText(string.Format("#{0:X2}{1:X2}{2:X2}", (int)(color.r*255f),(int)(color.g*255f),(int)(color.b*255f)),str);
	}

	public static string ConvertToColorRichText(string color, string str)
	{
		return string.Format("<color={0}>{1}</color>", color, str);
	}

    public static IEnumerator ScaleTo(Transform transform, Vector3 from, Vector3 to, float duration, UnityAction action = null)
    {
        float counter = 0;
        while (counter < duration)
        {
            transform.localScale = Vector3.Lerp(from, to, counter / duration);
            yield return new WaitForEndOfFrame();
            // Unscaled time keeps the tween running while Time.timeScale is zero.
            counter += Time.unscaledDeltaTime;
        }
        transform.localScale = to;
        if(action != null)
        {
            action.Invoke();
        }
    }

    public static IEnumerator AlphaTo(CanvasGroup canvasGroup, float from, float to, float duration, UnityAction action = null)
    {
        // A zero duration skips the loop, so the end value and the callback apply at once.
        for (float counter = 0; counter < duration; counter += Time.unscaledDeltaTime)
        {
            canvasGroup.alpha = Mathf.Lerp(from, to, counter / duration);
            yield return new WaitForEndOfFrame();
        }
        canvasGroup.alpha = to;
        if (action != null)
        {
            action.Invoke();
        }
    }
}
