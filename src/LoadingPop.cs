/*
 * Keeps a single loading overlay. ShowPopup creates and shows it only while the static reference
 * is null, and HidePopup hides that instance when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPop : UEPopup
{
    static LoadingPop loadingInstance = null;

    public static void ShowPopup()
    {
        if (loadingInstance == null)
        {
            loadingInstance = GetInstantiateComponent<LoadingPop>("Prefabs/UI/Pop/LoadingPop");
            loadingInstance.Show(DEFAULT_TWEEN_DURATION, true);
        }
    }
    public static void HidePopup()
    {
        if (loadingInstance != null)
        {
            loadingInstance.Hide(DEFAULT_TWEEN_DURATION, true);
        }
    }
}
