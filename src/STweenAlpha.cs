/*
 * Fades the CanvasGroup on this object.
 */
using UnityEngine;

public class STweenAlpha : STweenFloat
{
    /// <summary>
    /// Fetched on the first Apply and then cached, so the CanvasGroup must sit on this same object.
    /// </summary>
    private CanvasGroup canvasGroup;

    protected override void Apply(float value)
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        canvasGroup.alpha = value;
    }
}
