/*
 * Shows a one-button guide about rebirth. Init fills the title, the button and a two-part
 * description from the metadata loader, and the okay button plays a click and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideRebirthPop : UEPopup
{
    [SerializeField] Text titleText;
    [SerializeField] Text descText;
    [SerializeField] Text buttonConfirmText;

    public static void ShowPopup()
    {
        var popup = GetInstantiateComponent<GuideRebirthPop>("Prefabs/UI/Pop/GuideRebirthPop");
        popup.Show();
    }

    public void Show()
    {
        base.Show(DEFAULT_TWEEN_DURATION, true);
        Init();
    }
    public void Hide()
    {
        base.Hide(DEFAULT_TWEEN_DURATION, true);
    }

    public void OnClickOkay()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);
        Hide();
    }

    // private methods
    private void Init()
    {
        titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_GUIDE);
        buttonConfirmText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        // The two localized messages are joined with a newline: the low-level notice first, then
        // the reward explanation.
        descText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_REBIRTH_LV_LOW) + "\n" 
            + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_REBIRTH_REWARD);
    }
}
