/*
 * Shows a one-button guide explaining attributes. Show plays the base show and then fills the
 * title, description and button label from the metadata loader. The okay button plays a click and
 * hides the popup. Nothing is stored, so the guide can be opened any number of times.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideAttributePop : UEPopup
{
    [SerializeField] Text titleText;
    [SerializeField] Text desc1Text;
    [SerializeField] Text buttonConfirmText;

    public static void ShowPopup()
    {
        var popup = GetInstantiateComponent<GuideAttributePop>("Prefabs/UI/Pop/GuideAttributePop");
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
        titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_ATTR_GUIDE_TITLE);
        desc1Text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_ATTR_GUIDE_GUIDE_01);
        buttonConfirmText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
    }
}
