/*
 * Lets the player enter a coupon code, sends it to the server through
 * NetworkManager.RequestCoupon, and applies the returned rewards to saved user data. On an error
 * response, the server code is mapped to a localized message and the popup closes. On success,
 * every reward is applied by its type string and user data is saved. ShowRewards is then started
 * on the DataManager, so its chain of messages keeps running after this popup hides. All rewards
 * are granted before any reward message is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CouponInputPop : UEPopup
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text guideText;
    [SerializeField] private Text btnText;
    [SerializeField] private InputField inputField;

    public static void ShowPopup()
    {
        CouponInputPop pop = UEPopup.GetInstantiateComponent<CouponInputPop>("Prefabs/UI/Pop/CouponInputPop");
        pop.Show();
    }

    public void Show()
    {
        base.Show(UEPopup.DEFAULT_TWEEN_DURATION, true);
        titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_COUPON_TITLE);
        guideText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_COUPON_GUIDE);
        btnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

        // Pre-fills the field from the clipboard when the copied text starts with "WH", so a
        // copied code need not be typed.
        string buffer = GUIUtility.systemCopyBuffer;
        if (buffer.StartsWith("WH")) inputField.text = buffer;
    }

    public void Hide()
    {
        base.Hide(UEPopup.DEFAULT_TWEEN_DURATION, true);
    }

    public void OnClickCoupon()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);
        // The current text is passed by value before the field is cleared on the next line.
        ProgressCoupon(inputField.text);
        // Cleared right after the request is sent; the server response arrives later through the
        // callback.
        inputField.text = string.Empty;
    }

    private void ProgressCoupon(string coupon)
    {
        GameObjectSingleton<NetworkManager>.Instance.RequestCoupon(coupon, (result) => {
            // An error is detected by a non-null error message; the error code then selects the
            // text shown.
            if (result.error.message != null)
            {
                string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(title, GetMessage(result.error.code), ok, null);
                Hide();
                return;
            }

            // Type strings are matched with exact, case-sensitive Equals. A reward whose type is
            // not DIA, HP, KEY or GEM is neither granted here nor shown in ShowRewards.
            foreach (CouponReward reward in result.rewards)
            {
                if (reward.type.Equals("DIA"))
                {
                    GameObjectSingleton<DataManager>.Instance.UserData.AddDia(reward.value);
                    AnalyticsManager.GetDia(reward.value, AnalyticsManager.DIA_CAT_FREE.COUPON);
                }

                if (reward.type.Equals("HP"))
                    GameObjectSingleton<DataManager>.Instance.UserData.AddHeroPoint(reward.value);

                if(reward.type.Equals("KEY"))
                    GameObjectSingleton<DataManager>.Instance.UserData.AddKey(reward.value);

                if (reward.type.Equals("GEM"))
                {
                    // A GEM reward adds its value to every entry in gemList. For example, a value
                    // of 5 with three gem entries adds 5 to each of the three.
                    foreach (GemInfo gem in GameObjectSingleton<DataManager>.Instance.UserData.gemList)
                    {
                        gem.amount += reward.value;
                    }
                }
                    
            }
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            // The coroutine is hosted on DataManager rather than on this popup, which is hidden on
            // the next line.
            GameObjectSingleton<DataManager>.Instance.StartCoroutine(ShowRewards(result.rewards));

            Hide();
        });
    }

    /// <summary>
    /// Shows one message per reward in array order. Each step waits until that message popup
    /// reports CompleteHide, so only one reward message is on screen at a time.
    /// </summary>
    IEnumerator ShowRewards(CouponReward[] rewards)
    {
        foreach (CouponReward reward in rewards)
        {
            if (reward.type.Equals("DIA"))
            {
                string format = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_COUPON_REWARD_DIA);
                // The "n0" format adds group separators and no decimals, so 12000 reads as
                // "12,000" under an English culture.
                string message = string.Format(format, reward.value.ToString("n0"));
                string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                // Diamond amounts over 1000 use the GOLD image and all others use SILVER; 1000
                // gives SILVER and 1001 gives GOLD.
                ImageMessagePopType type = (reward.value > 1000) ? ImageMessagePopType.GOLD : ImageMessagePopType.SILVER;
                ImageMessagePop pop = ImageMessagePop.ShowPopup(type, notics, message, ok, null);
                AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
                yield return new WaitUntil(() => pop.CompleteHide);
            }

            if (reward.type.Equals("HP"))
            {
                string format = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_COUPON_REWARD_HP);
                string message = string.Format(format, reward.value.ToString("n0"));
                string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                MessagePop pop = MessagePop.ShowPopup(notics, message, ok, null, null, null);
                yield return new WaitUntil(() => pop.CompleteHide);
            }
            if (reward.type.Equals("KEY"))
            {
                string format = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_COUPON_REWARD_KEY);
                string message = string.Format(format, reward.value.ToString("n0"));
                string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                MessagePop pop = MessagePop.ShowPopup(notics, message, ok, null, null, null);
                yield return new WaitUntil(() => pop.CompleteHide);
            }
            if (reward.type.Equals("GEM"))
            {
                string format = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_COUPON_REWARD_GEM);
                string message = string.Format(format, reward.value.ToString("n0"));
                string ok = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                string notics = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                MessagePop pop = MessagePop.ShowPopup(notics, message, ok, null, null, null);
                yield return new WaitUntil(() => pop.CompleteHide);
            }
        }
    }

    /// <summary>
    /// Three known server codes map to specific texts. Any other code, including null, falls
    /// through to the not-exist message.
    /// </summary>
    private string GetMessage(string code)
    {
        switch (code)
        {
            case "coupon/coupon_already_used":
                return GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COUPON_ALREADY_USE);
            case "coupon/coupon_pub_already_used":
                return GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COUPON_NO_MORE);
            case "coupon/coupon_expired":
                return GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COUPON_EXPIRED);
            default:
                return GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COUPON_NOT_EXIST);
        }
    }

}
