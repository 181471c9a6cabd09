/*
 * Fades a CanvasGroup backdrop from clear up to alphaValue on Show and back down on Hide, turning
 * on raycast blocking and interaction only after the fade-in completes and turning both off after
 * the fade-out.
 */
using UnityEngine;

public class UEPopupBackground : MonoBehaviour
{
    [SerializeField]
    float alphaValue = .8f;
    
    CanvasGroup canvasGroup;

    public void Show(float tweenDuration)
    {
        canvasGroup = this.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;
        this.gameObject.SetActive(true);
        // Each fade takes half the given duration, e.g. 0.6 gives 0.3 seconds, and Hide reuses the
        // group cached here.
        this.StartCoroutine(UETool.AlphaTo(canvasGroup, 0, alphaValue, tweenDuration / 2, OnCompleteShow));
    }

    public void Hide(float tweenDuration)
    {
        if(this.gameObject.activeSelf)
        {
            this.StartCoroutine(UETool.AlphaTo(canvasGroup, alphaValue, 0, tweenDuration / 2, OnCompleteHide));
        }
    }
    
    void OnCompleteShow()
    {
        this.GetComponent<CanvasGroup>().blocksRaycasts = true;
        this.GetComponent<CanvasGroup>().interactable = true;
    }

    void OnCompleteHide()
    {
        this.GetComponent<CanvasGroup>().blocksRaycasts = false;
        this.GetComponent<CanvasGroup>().interactable = false;
    }

}
