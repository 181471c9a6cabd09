/*
 * Shows a localized guide for entering dungeons, with a confirm button and a "no more" button.
 * Only the "no more" button changes state: it turns off showGuideDungeonEnter in the config data
 * and saves the settings before hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideDungeonEnterPop : UEPopup
{
    [SerializeField] Text titleText;
    [SerializeField] Text contentText;
    [SerializeField] Text buttonNoMoreText;
    [SerializeField] Text buttonConfirmText;

    public static void ShowPopup()
    {
        var popup = GetInstantiateComponent<GuideDungeonEnterPop>("Prefabs/UI/Pop/GuideDungeonEnterPop");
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

    public void OnClickNoMore()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);

        // The flag is written to the config data and saved as settings, so the choice persists
        // after this popup closes.
        GameObjectSingleton<DataManager>.Instance.SettingData.showGuideDungeonEnter = false;
        GameObjectSingleton<DataManager>.Instance.SaveSettingData();

        Hide();
    }

    // private methods
    private void Init()
    {
        titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_GUIDE);
        buttonNoMoreText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NOMORE);
        buttonConfirmText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        contentText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GUIDE_DUNGEON);
    }
}
