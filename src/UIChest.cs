/*
 * Runs a one-shot chest popup. Show resets the panel to its closed look, slides it from x 130 to x
 * -30 and fades it from alpha 0 to 1. A click on the chest counts and saves the opening. The
 * OpenChest coroutine then rolls key and diamond rewards against configured caps and rates, adds
 * gold, saves, and reveals each non-zero reward 0.3 seconds apart. It may then try an interstitial
 * ad and chains into Hide, which fades the panel out and parks it back at x 130.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIChest : MonoBehaviour
{
    public GameObject closed;
    public GameObject opened;

    public CanvasGroup canvasGroup;
    public STweenPositionX tweenPosX;
    public STweenAlpha tweenAlpha;

    public GameObject gold;
    public Text goldText;
    public GameObject key;
    public Text keyText;
    public GameObject dia;
    public Text diaText;

    /// <summary>
    /// Set by Show and cleared only at the very end of Hide, after the fade-out, so callers see the
    /// chest as showing until it is fully gone.
    /// </summary>
    private bool isShowing;
    /// <summary>
    /// Blocks a second opening of the same chest; only Show resets it.
    /// </summary>
    private bool isOpened;

    public float PosY = 3.5f;
    private readonly int endPosX = -30;
    private readonly int beginPosX = 130;
    private readonly int hidePosX = 130;

    public bool IsShowing
    {
        get
        {
            return isShowing;
        }
    }

    public void Show()
    {
        isOpened = false;
        isShowing = true;
        // Forced to 0 so the fade-in starts from invisible.
        canvasGroup.alpha = 0;

        closed.SetActive(true);
        opened.SetActive(false);

        gold.SetActive(false);
        key.SetActive(false);
        dia.SetActive(false);

        tweenPosX.Begin(beginPosX, endPosX, SimpleTweenerEx.EasingType.LinearEasing);
        tweenAlpha.Begin(0, 1, SimpleTweenerEx.EasingType.LinearEasing);
    }

    public void OnClickChest()
    {
        // OpenChest sets the flag, but StartCoroutine runs the coroutine up to its first yield at
        // once, so the flag is already true when this method returns and a double tap cannot open
        // the chest twice.
        if (isOpened)
            return;

        // The open counter is saved here; the rewards are saved in a separate save inside
        // OpenChest.
        GameObjectSingleton<DataManager>.Instance.UserData.chestOpen++;
        GameObjectSingleton<DataManager>.Instance.SaveUserData();

        StartCoroutine(OpenChest());
    }

    private IEnumerator OpenChest()
    {
        AudioManager.PlaySFX(SFX.sfx_check_click);
        isOpened = true;
        closed.SetActive(false);
        opened.SetActive(true);

        bool upgraded = GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.purchased;

        //update Key
        int rewardKey = 0;
        int ableKey = (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.chest_key_cap).value;
        // Example: with a configured cap of 5 the upgraded cap is 15. A roll is attempted only
        // while the running total accChestKey is below it, and the check happens before the grant,
        // so a total of 14 plus a roll of 9 ends at 23.
        ableKey *= upgraded ? 3 : 1;
        float rateKey = GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.chest_key_rate).value;
        if (GameObjectSingleton<DataManager>.Instance.UserData.accChestKey < ableKey && Random.Range(0f, 1f) < rateKey)
        {
            // Unity's integer Random.Range excludes its upper bound, so this gives 1 to 3 keys, or
            // 1 to 9 when upgraded.
            rewardKey = Random.Range(1, upgraded ? 10 : 4);
            GameObjectSingleton<DataManager>.Instance.UserData.AddKey(rewardKey);
            GameObjectSingleton<DataManager>.Instance.UserData.accChestKey += rewardKey;
        }

        //update Dia
        int rewardDia = 0;
        int ableDia = (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.chest_dia_cap).value;
        ableDia *= upgraded ? 3 : 1;
        float rateDia = GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.chest_dia_rate).value;
        // Same rule as for keys, with its own cap, rate and running total.
        if (GameObjectSingleton<DataManager>.Instance.UserData.accChestDia < ableDia && Random.Range(0f, 1f) < rateDia)
        {
            rewardDia = Random.Range(1, upgraded ? 10 : 4);
            GameObjectSingleton<DataManager>.Instance.UserData.AddDia(rewardDia);
            GameObjectSingleton<DataManager>.Instance.UserData.accChestDia += rewardDia;
        }

        //update Gold
        BigNumber rewardGold = GameObjectSingleton<DataManager>.Instance.GetChestReward();
        GameObjectSingleton<DataManager>.Instance.UserData.AddGold(rewardGold);

        // One save covers the key, diamond and gold grants and both running totals.
        GameObjectSingleton<DataManager>.Instance.SaveUserData();
        GameObjectSingleton<MissionManager>.Instance.OpenChest();
        AnalyticsManager.OpenChest(rewardKey, rewardDia);

        //show open chest panel
        if (rewardGold > 0)
        {
            // Each row appears only for a non-zero reward, followed by a 0.3 s real-time pause, so
            // all three rows pop in over 0.9 s even when the time scale is 0.
            goldText.text = rewardGold.ToString(1);
            gold.SetActive(true);
            yield return new WaitForSecondsRealtime(0.3f);
        }
        if (rewardKey > 0)
        {
            keyText.text = rewardKey.ToString();
            key.SetActive(true);
            yield return new WaitForSecondsRealtime(0.3f);
        }
        if (rewardDia > 0)
        {
            AnalyticsManager.GetDia(rewardDia, AnalyticsManager.DIA_CAT_FREE.OPEN_CHEST);
            diaText.text = rewardDia.ToString();
            dia.SetActive(true);
            yield return new WaitForSecondsRealtime(0.3f);
        }

        int rebirthLevel = (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.rebirth_level).value;
        // The interstitial is tried only for a non-upgraded chest, past the configured rebirth
        // stage, and only when diamonds were granted. The ad counter is bumped and saved only if
        // an ad was actually shown.
        if (!upgraded && GameObjectSingleton<DataManager>.Instance.UserData.stage > rebirthLevel && rewardDia > 0)
        {
            bool success = GameObjectSingleton<AdmobManager>.Instance.CheckAndShowInterstitial();
            GameObjectSingleton<MissionManager>.Instance.ShowAd();
            AnalyticsManager.RequestShowAd(ADType.INTERSTITIAL, ADRewardType.ETC, ADPlacement.CHEST, success, rewardDia, rewardKey);
            if (success)
            {
                GameObjectSingleton<DataManager>.Instance.UserData.interAd++;
                GameObjectSingleton<DataManager>.Instance.SaveUserData();
            }
        }

        // Started last, so the hide delay begins after the final reward row and any ad attempt.
        StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        yield return new WaitForSecondsRealtime(0.3f);

        //hide UI
        tweenAlpha.Begin(1, 0, SimpleTweenerEx.EasingType.LinearEasing);
        // Waits the fade's full duration in real time, then sets alpha to exactly 0.
        yield return new WaitForSecondsRealtime(tweenAlpha.Duration);
        canvasGroup.alpha = 0;

        //set state
        isShowing = false;
        Vector2 pos = GetComponent<RectTransform>().anchoredPosition;
        // Only x moves, back to the slide's starting position, so the next Show's tween starts
        // from where the panel already sits; y is kept.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(hidePosX, pos.y);
    }
}
