/*
 * One day cell of the login reward calendar, holding that day's number and reward as inspector
 * data. LoginRewardPop puts each cell into the done, selected or normal state; SetSelected also
 * records which login day a claim belongs to. Start fills the day and reward labels. Clicking a
 * selected cell claims it: the cell clears its selection, saves today as the last login day along
 * with the login day, grants the reward and pushes the user to the network.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginRewardItem : MonoBehaviour
{
    [SerializeField] GameReward reward;
    [SerializeField] int day;

    [SerializeField] Text dayText;
    [SerializeField] Text rewardText;
    [SerializeField] GameObject doneObj;
    [SerializeField] GameObject selectedObj;

    /// <summary>
    /// Set by SetSelected and cleared by a claim; OnClickItem grants nothing unless it is set.
    /// </summary>
    private bool isSeleted;
    /// <summary>
    /// The login day passed to SetSelected, written to the user data when the cell is claimed.
    /// </summary>
    private int loginDay;

    public int Day
    {
        get { return day; }
    }

    public bool IsSeleted
    {
        get { return isSeleted; }
    }

    public void SetDone()
    {
        doneObj.SetActive(true);
        selectedObj.SetActive(false);
    }

    public void SetSelected(int loginDay)
    {
        this.loginDay = loginDay;
        isSeleted = true;

        doneObj.SetActive(false);
        selectedObj.SetActive(true);
    }

    public void SetNormal()
    {
        doneObj.SetActive(false);
        selectedObj.SetActive(false);
    }

    public void OnClickItem()
    {
        if (isSeleted)
        {
            AudioManager.PlaySFX(SFX_UI.button_click);

            //get reward
            isSeleted = false;
            SetDone();

            // Saving today's day count together with the new loginDay makes LoginRewardPop mark
            // this day as done, not selected, if it is opened again the same day.
            GameObjectSingleton<DataManager>.Instance.UserData.UpdateLastLoginDay(CommonUtils.TodayCount);
            GameObjectSingleton<DataManager>.Instance.UserData.loginDay = loginDay;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();

            GetReward();

            GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, (updated) => { });
        }
    }

    protected void Start()
    {
        dayText.text = day + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TITLE_DAY);
        // DIA and HEROPOINT show the localized currency name followed by the amount. HERO treats
        // value as a hero meta id and shows the Korean or English name. Other types leave the
        // label as the prefab set it.
        switch (reward.type)
        {
            case RewardType.DIA:
                rewardText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_DIA) + " "
                    + reward.value.ToString();
                break;
            case RewardType.HEROPOINT:
                rewardText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_HEROP) + " " + reward.value.ToString();
                break;
            case RewardType.HERO:
                var metaData = GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(
                    h => h.id == reward.value);
                rewardText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? metaData.nameK : metaData.nameE;
                break;
        }
    }

    /// <summary>
    /// Grants the reward by type and always finishes with the login reward notice, even for a type
    /// that grants nothing.
    /// </summary>
    private void GetReward()
    {
        switch (reward.type)
        {
            case RewardType.DIA:
                GameObjectSingleton<DataManager>.Instance.UserData.AddDia(reward.value);
                GameObjectSingleton<DataManager>.Instance.SaveUserData();

                // Diamonds from login rewards are logged under the free category.
                AnalyticsManager.GetDia(reward.value, AnalyticsManager.DIA_CAT_FREE.LOGIN_REWARD);

                AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
                break;
            case RewardType.HEROPOINT:
                GameObjectSingleton<DataManager>.Instance.UserData.AddHeroPoint(reward.value);
                GameObjectSingleton<DataManager>.Instance.SaveUserData();
                break;
            case RewardType.HERO:
                // lastHeroId is post-incremented, so this hero takes the current id and the
                // counter moves on; here value is the hero's meta id.
                var liveData = new HeroLiveData(GameObjectSingleton<DataManager>.Instance.UserData.lastHeroId++, reward.value)
                    .SetState(HeroState.NONE);
                liveData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(
                    data => data.id == liveData.metaId));
                liveData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(
                    data => data.id == liveData.metaId));
                GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Add(liveData);
                GameObjectSingleton<DataManager>.Instance.SaveHeroData();
                HeroPop.ShowPopup(liveData, HeroPopType.NEW);

                GameObjectSingleton<MissionManager>.Instance.NewHero();
                break;
        }

        string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        string msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_LOGIN_REWARD);
        string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        MessagePop.ShowPopup(title, msg, btn, null, null, null);
    }
}
