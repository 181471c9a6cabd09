/*
 * Shows a cross-promotion popup for a given CPCType and pays a one-time diamond reward when the
 * player returns to the app after tapping its button. OnClickOkay sets clicked and opens an
 * external page. OnApplicationFocus then runs the reward path on the next focus gain. The saved
 * cpcClickList lets each type pay out at most once.
 */
using UnityEngine;

public class CPCPopup : UEPopup
{
    [SerializeField] private GameObject wonderStoneObj;
    [SerializeField] private GameObject wonderStoneBtnKR;
    [SerializeField] private GameObject wonderStoneBtnEN;
    /// <summary>
    /// Set when the external page is opened and cleared on the next focus gain, so focus changes
    /// without a prior tap do nothing.
    /// </summary>
    private bool clicked;
    private CPCType type;


    public static void ShowPopup(CPCType type)
    {
        CPCPopup pop = UEPopup.GetInstantiateComponent<CPCPopup>("Prefabs/UI/Pop/CPCPopup");
        pop.Show(type);
    }

    public void Show(CPCType type)
    {
        base.Show(UEPopup.DEFAULT_TWEEN_DURATION, true);
        this.type = type;
        Init();
    }

    public void Hide()
    {
        base.Hide(UEPopup.DEFAULT_TWEEN_DURATION, true);
    }

    public void OnClickOkay()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);
        wonderStoneObj.SetActive(false);

        clicked = true;
        Application.OpenURL("https://crosspromo.example/atgg?pid=CrossPromotion");
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        // Focus returns after the external page was opened; clicked is reset first so later focus
        // events are ignored.
        if (focusStatus && clicked)
        {
            clicked = false;
            // This type was already rewarded in saved data, so the popup just closes without
            // paying again.
            if (GameObjectSingleton<DataManager>.Instance.UserData.cpcClickList.Contains((int)type))
            {
                Hide();
                return;
            }

            // The reward amount is read from config and cast to int; the same value is used for
            // analytics and the message below.
            GameObjectSingleton<DataManager>.Instance.UserData.AddDia((int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.cpc_reward).value);
            // Recording the type and saving right away is what blocks a second payout on a later
            // return.
            GameObjectSingleton<DataManager>.Instance.UserData.cpcClickList.Add((int)type);
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            AnalyticsManager.GetDia((int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.cpc_reward).value, AnalyticsManager.DIA_CAT_FREE.CPC_REWARD);
            GameObjectSingleton<UIMain>.Instance.UpdateCPC();
            Hide();

            string message = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DIA_REWARD), (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.cpc_reward).value);
            string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            MessagePop.ShowPopup(notics, message, ok, null, null, null);
            AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
        }
    }

    private void Init()
    {
        if (type == CPCType.WONDERSTONE)
        {
            wonderStoneObj.SetActive(true);
            wonderStoneBtnKR.SetActive(GameObjectSingleton<GameManager>.Instance.Language == Language.KR);
            // The KR and EN buttons are mutually exclusive: exactly one is active, chosen by the
            // current language.
            wonderStoneBtnEN.SetActive(GameObjectSingleton<GameManager>.Instance.Language != Language.KR);
        }
    }
}
