/*
 * Base of every popup. GetInstantiateComponent clones a popup prefab from Resources; Show scales
 * the body up and fades the dark background in, Hide does the reverse and then destroys the popup.
 * Popups between Show and Hide count as open for HasPopup and HideAll.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UEPopup : MonoBehaviour
{
    public const float DEFAULT_TWEEN_DURATION = 0.3f;

    private static readonly List<UEPopup> openPopups = new List<UEPopup>();

    [SerializeField] protected Transform popBody;
    [SerializeField] protected UEPopupBackground darkBackground;

    protected bool canBackgroundClose = true;

    private UnityAction onCompleteHide;

    public bool CompleteHide { get; private set; }

    public static bool HasPopup
    {
        get
        {
            // Popups destroyed with their scene compare equal to null and no longer count.
            openPopups.RemoveAll(popup => popup == null);
            return openPopups.Count > 0;
        }
    }

    public static T GetInstantiateComponent<T>(string resourcePath) where T : Component
    {
        return Instantiate(Resources.Load<GameObject>(resourcePath)).GetComponent<T>();
    }

    public static void HideAll()
    {
        foreach (UEPopup popup in openPopups.ToArray())
        {
            if (popup != null)
            {
                popup.Hide(DEFAULT_TWEEN_DURATION, true);
            }
        }
    }

    public void Show(float duration = DEFAULT_TWEEN_DURATION, bool useDarkBackground = true)
    {
        CompleteHide = false;
        openPopups.Add(this);
        if (useDarkBackground)
        {
            darkBackground.Show(duration);
        }
        StartCoroutine(UETool.ScaleTo(popBody, Vector3.zero, Vector3.one, duration, OnCompleteShow));
    }

    public void Hide(float duration = DEFAULT_TWEEN_DURATION, bool useDarkBackground = true)
    {
        // A second Hide while the first is still closing is ignored.
        if (!openPopups.Remove(this))
        {
            return;
        }
        if (useDarkBackground)
        {
            darkBackground.Hide(duration);
        }
        StartCoroutine(UETool.ScaleTo(popBody, popBody.localScale, Vector3.zero, duration, OnCompleteHide));
    }

    public void SetOnCompleteHide(UnityAction callback)
    {
        onCompleteHide = callback;
    }

    public void OnClickBackground()
    {
        if (canBackgroundClose)
        {
            Hide(DEFAULT_TWEEN_DURATION, true);
        }
    }

    protected virtual void OnCompleteShow()
    {
    }

    protected virtual void OnCompleteHide()
    {
        CompleteHide = true;
        if (onCompleteHide != null)
        {
            onCompleteHide.Invoke();
        }
        Destroy(gameObject);
    }
}
