/*
 * Shows the player's pending PvP reward beside the full reward table. UpdateData refreshes the
 * user from the server and then calls SetData. SetData reads the first entry of
 * NetworkManager.User.rewards, finds the amounts for its rank in PvpRewardDatas and caches them in
 * diaReward and bpReward. OnClickGetBtn claims that reward on the server and credits the cached
 * amounts on success. SetData must have run with a reward before a claim, because the claim reads
 * the reward field.
 */
using BEANS;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleRuleReward : MonoBehaviour
{
    [SerializeField] private Text rewardDateText;
    [SerializeField] private Text rewardRankText;
    [SerializeField] private Text rewardDiaText;
    [SerializeField] private Text rewardBpText;
    [SerializeField] private GameObject getBtnObj;
    [SerializeField] private GameObject doneObj;

    [SerializeField] private Text guideText;
    [SerializeField] private Text shopBtnText;
    [SerializeField] private Text rewardBtnText;
    [SerializeField] private Text headerRankText1;
    [SerializeField] private Text headerRankText2;
    [SerializeField] private Text headerRewardText1;
    [SerializeField] private Text headerRewardText2;
    [SerializeField] private Text myRankingText;
    [SerializeField] private Text myRewardDiaText;
    [SerializeField] private Text myRewardBpText;
    [SerializeField] private GameObject shopBtn;
    [SerializeField] private List<UIBattleRewardItem> items;

    private NTRewards reward;
    private int diaReward;
    private int bpReward;

    public void UpdateData()
    {
        LoadingPop.ShowPopup();
        // The callback ignores its user argument. SetData reads NetworkManager.User directly
        // instead.
        GameObjectSingleton<NetworkManager>.Instance.RequestUser(NetworkManager.User.uid, user =>
        {
            LoadingPop.HidePopup();
            SetData();
        });
    }

    /// <summary>
    /// Only shows a notice popup. No purchase or navigation happens here.
    /// </summary>
    public void OnClickShopBtn()
    {
        string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_READY_FOR_OPEN);
        string okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        MessagePop.ShowPopup(title, message, okBtn);
    }

    public void OnClickGetBtn()
    {
        LoadingPop.ShowPopup();
        // The claim is keyed by rewardDate from the reward that the last SetData call stored.
        GameObjectSingleton<NetworkManager>.Instance.RequestGetPvpReward(NetworkManager.User.uid, reward.rewardDate, user =>
        {
            LoadingPop.HidePopup();
            // A null user means the claim failed. Nothing is credited, and the loading popup has
            // already been hidden.
            if(user != null)
            {
                // The amounts come from the tier lookup in SetData, not from the server reply.
                // Zero amounts are skipped.
                if(diaReward > 0)
                {
                    GameObjectSingleton<DataManager>.Instance.UserData.AddDia(diaReward);
                    AnalyticsManager.GetDia(diaReward, AnalyticsManager.DIA_CAT_FREE.PVP_REWARD);
                    AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
                }
                if(bpReward > 0)
                {
                    GameObjectSingleton<DataManager>.Instance.UserData.AddBattlePoint(bpReward);
                }
                GameObjectSingleton<DataManager>.Instance.SaveUserData();
                // Redraws from NetworkManager.User so the claim and done toggles follow its
                // current rewarded flag.
                SetData();
                // The update result is ignored. The local save above has already happened.
                GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, (updated) => { });
            }
        });
    }

    private void SetData()
    {
        if(NetworkManager.User != null && NetworkManager.User.rewards != null && NetworkManager.User.rewards.Count > 0)
        {
            // Only the first reward entry is shown or claimable.
            reward = NetworkManager.User.rewards[0];

            rewardDateText.text = reward.rewardDate;
            rewardRankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), reward.rank.ToString("n0"));
            // These 20 and 20 values stay in place when the rank matches no tier. Ranges are
            // inclusive, and the first match wins. For example, rank 37 takes the values of an
            // 11–50 tier.
            diaReward = 20;
            bpReward = 20;
            foreach (PvpRewardData pvpRewardData in GameObjectSingleton<MetaDataLoader>.Instance.PvpRewardDatas)
            {
                if(pvpRewardData.start <= reward.rank && pvpRewardData.end >= reward.rank)
                {
                    diaReward = pvpRewardData.rewardDia;
                    bpReward = pvpRewardData.rewardBp;
                    break;
                }
            }
            rewardDiaText.text = diaReward.ToString("n0");
            rewardBpText.text = bpReward.ToString("n0");
            // The get button and the done marker are mutually exclusive, both driven by the
            // rewarded flag.
            getBtnObj.SetActive(!reward.rewarded);
            doneObj.SetActive(reward.rewarded);
        }
        else
        {
            rewardDateText.text = "-";
            rewardRankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), "-");
            rewardDiaText.text = "-";
            rewardBpText.text = "-";
            // Without a reward both are hidden, so the claim path cannot be reached with a null
            // reward.
            getBtnObj.SetActive(false);
            doneObj.SetActive(false);
        }
        guideText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_REWARD_GUIDE);
        shopBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_STORE);
        rewardBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_GET_REWARD);
        headerRankText1.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_COMMON_RANK);
        headerRankText2.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_COMMON_RANK);
        headerRewardText1.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_COMMON_REWARD);
        headerRewardText2.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_COMMON_REWARD);

        // Row i shows tier i. This throws if PvpRewardDatas has fewer entries than there are rows.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Data = GameObjectSingleton<MetaDataLoader>.Instance.PvpRewardDatas[i];
        }
    }
}
