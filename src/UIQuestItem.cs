/*
 * A list row for one quest showing its name, level, reward, a countdown gauge, and 1x, 10x and
 * 100x gold upgrade buttons. Assigning Data binds the quest, sets its icon and per-level reward
 * text, and redraws through UpdateLiveData. Update keeps calling UpdateLiveData every frame while
 * a quest is bound, recomputing prices, timer and button states. The upgrade handlers spend the
 * prices cached by that refresh, save user data, level the quest, save quest data, arm the multi
 * buttons, and report to missions and analytics. No level cap is checked here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIQuestItem : UEListComponent
{
    // ------------------------------------------------------------------------
    // members
    // ------------------------------------------------------------------------

    #region members (for editor binding)
    [SerializeField] private Color titleEnabledColor = default;
    [SerializeField] private Color titleDisabledColor = default;
    /// <summary>
    /// Overlay shown only while the quest level is 0.
    /// </summary>
    [SerializeField] private Image thumbDisabledImage = default;
    [SerializeField] private Image thumbImage = default;
    [SerializeField] private Text nameText = default;
    [SerializeField] private Text levelText = default;
    [SerializeField] private Text rewardText = default;
    [SerializeField] private Text leftTimeText = default;
    /// <summary>
    /// Fill amount is elapsed time over quest duration, from 0 to 1.
    /// </summary>
    [SerializeField] private Image timeGage = default;
    [SerializeField] private Image upgrade1BtnDisabled = default;
    [SerializeField] private Image upgrade10BtnDisabled = default;
    [SerializeField] private Image upgrade100BtnDisabled = default;
    [SerializeField] private UEButton upgrade1Btn = default;
    [SerializeField] private UEButton upgrade10Btn = default;
    [SerializeField] private UEButton upgrade100Btn = default;
    /// <summary>
    /// Set once when Data is assigned and not redrawn each frame.
    /// </summary>
    [SerializeField] private Text addRewardText = default;
    [SerializeField] private Text priceText = default;
    [SerializeField] private Text price10xText = default;
    [SerializeField] private Text price100xText = default;
    #endregion


    // ------------------------------------------------------------------------
    // variables
    // ------------------------------------------------------------------------

    #region variables
    // const
    private const int MULTI_UPGRADE_10 = 10;
    private const int MULTI_UPGRADE_100 = 100;
    /// <summary>
    /// Written into the quest's MultiBtnShowTime. UpdateLiveData shows the multi buttons only while
    /// that value is above 0.
    /// </summary>
    private const float MULTI_SHOW_TIME = 4.0f;


    private QuestLiveData data;
    /// <summary>
    /// Single-level price cached by UpdateLiveData. OnClickUpgrade compares and deducts this value.
    /// </summary>
    private BigNumber price;
    private BigNumber multi10Price;
    private BigNumber multi100Price;
    #endregion


    // ------------------------------------------------------------------------
    // properties
    // ------------------------------------------------------------------------

    #region properties
    public QuestLiveData Data
    {
        get { return this.data; }
        set
        {
            this.UpdateData(value);
        }
    }
    #endregion


    // ------------------------------------------------------------------------
    // methods
    // ------------------------------------------------------------------------

    #region methods (for editor binding)
    public void OnClickUpgrade()
    {
        // There is no max-level guard here, so only gold decides the outcome.
        if (GameObjectSingleton<DataManager>.Instance.UserData.Gold >= price)
        {
            // 金足りてる
            // 金を使う
            GameObjectSingleton<DataManager>.Instance.UserData.Gold -= price;

            // ------------------------------------------------------------------------
            // レベルアップ
            // ------------------------------------------------------------------------
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            // Gold is saved before the level-up and quest data after it.
            data.LevelUp(1);
            GameObjectSingleton<DataManager>.Instance.SaveQuestData();

            // 1回目のレベルアップ成功時にMultiボタンを表示する処理
            this.CheckShowMultiButton();

            // ------------------------------------------------------------------------
            // ミッションのレベルアップ処理
            // ------------------------------------------------------------------------
            GameObjectSingleton<MissionManager>.Instance.QuestUp(1);

            // Level 1 right after a single level-up means the quest has just gone from 0 to 1. In
            // this class QuestOpen is reported only on this path.
            if (this.data.level == 1)
            {
                GameObjectSingleton<MissionManager>.Instance.QuestOpen();
            }

            // ------------------------------------------------------------------------
            // アナリティクスログ送る
            // ------------------------------------------------------------------------
            AnalyticsManager.QuestUp(data.MetaData.id, data.level);
            AudioManager.PlaySFX(SFX_UI.sfx_use_gold);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    public void OnClickUpgrade10()
    {
        if (GameObjectSingleton<DataManager>.Instance.UserData.Gold >= multi10Price)
        {
            // 金足りてる
            // 金を使う
            GameObjectSingleton<DataManager>.Instance.UserData.Gold -= multi10Price;

            // ------------------------------------------------------------------------
            // レベルアップ
            // ------------------------------------------------------------------------
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            // Ten levels are applied in one call. Starting from 0, the level lands on 10, so
            // QuestOpen is not reported.
            data.LevelUp(MULTI_UPGRADE_10);
            GameObjectSingleton<DataManager>.Instance.SaveQuestData();

            // 1回目のレベルアップ成功時にMultiボタンを表示する処理
            this.CheckShowMultiButton();

            // ------------------------------------------------------------------------
            // ミッションのレベルアップ処理
            // ------------------------------------------------------------------------
            GameObjectSingleton<MissionManager>.Instance.QuestUp(MULTI_UPGRADE_10);

            // ------------------------------------------------------------------------
            // アナリティクスログ送る
            // ------------------------------------------------------------------------
            AnalyticsManager.QuestUp(data.MetaData.id, data.level);
            AudioManager.PlaySFX(SFX_UI.sfx_use_gold);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    public void OnClickUpgrade100()
    {
        if (GameObjectSingleton<DataManager>.Instance.UserData.Gold >= multi100Price)
        {
            // 金足りてる
            // 金を使う
            GameObjectSingleton<DataManager>.Instance.UserData.Gold -= multi100Price;

            // ------------------------------------------------------------------------
            // レベルアップ
            // ------------------------------------------------------------------------
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            // Same flow as the 10x handler, with the cached 100-level price and 100 levels.
            data.LevelUp(MULTI_UPGRADE_100);
            GameObjectSingleton<DataManager>.Instance.SaveQuestData();

            // 1回目のレベルアップ成功時にMultiボタンを表示する処理
            this.CheckShowMultiButton();

            // ------------------------------------------------------------------------
            // ミッションのレベルアップ処理
            // ------------------------------------------------------------------------
            GameObjectSingleton<MissionManager>.Instance.QuestUp(MULTI_UPGRADE_100);

            // ------------------------------------------------------------------------
            // アナリティクスログ送る
            // ------------------------------------------------------------------------
            AnalyticsManager.QuestUp(data.MetaData.id, data.level);
            AudioManager.PlaySFX(SFX_UI.sfx_use_gold);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }
    #endregion


    // ------------------------------------------------------------------------
    // methods (MonoBehaviour)
    // ------------------------------------------------------------------------

    #region methods (MonoBehaviour)
    protected void Update()
    {
        if (data != null)
        {
            // Redraws every frame so the timer, gauge and affordability overlays track live
            // values.
            this.UpdateLiveData();
        }
    }
    #endregion


    // ------------------------------------------------------------------------
    // methods (private)
    // ------------------------------------------------------------------------

    #region methods (private)
    private void UpdateData(QuestLiveData data)
    {
        this.data = data;

        // 썸네일 미설정 시 기본 이미지 로딩 완료 후 사이즈 자동 조절 해야함
        this.thumbImage.sprite = ImageLoader.LoadQuestIcon(this.data.id);
        this.thumbImage.SetNativeSize();

        // The "+" reward per level is fixed until Data is assigned again.
        this.addRewardText.text = "+" + GameObjectSingleton<DataManager>.Instance.GetQuestIncReward(this.data).ToString(1);

        this.UpdateLiveData();
    }

    private void UpdateLiveData()
    {
        // These three cached prices feed both the labels below and the click handlers.
        this.price = GameObjectSingleton<DataManager>.Instance.GetQuestPrice(data);
        this.multi10Price = GameObjectSingleton<DataManager>.Instance.GetQuestNextPrice(data, MULTI_UPGRADE_10);
        this.multi100Price = GameObjectSingleton<DataManager>.Instance.GetQuestNextPrice(data, MULTI_UPGRADE_100);

        this.nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ?
                data.MetaData.nameK : data.MetaData.nameE;
        this.nameText.color = data.level > 0 ? this.titleEnabledColor : this.titleDisabledColor;
        this.thumbDisabledImage.enabled = data.level == 0;
        // Level 0 shows no text. Otherwise the level is formatted through BigNumber.
        this.levelText.text = data.level == 0 ? string.Empty : "LV " + new BigNumber(data.level).ToString(1);

        float duration = GameObjectSingleton<DataManager>.Instance.GetQuestDuration(data);
        // Remaining time is duration minus elapsed time. With a duration of 90 and 30 elapsed, 60
        // seconds remain and show as "00:01:00", and the gauge fills to about 0.33.
        TimeSpan time = TimeSpan.FromSeconds(duration - data.currentTime);
        this.timeGage.fillAmount = data.currentTime / duration;
        // TimeSpan.Hours excludes whole days, so 25 hours remaining shows as "01".
        this.leftTimeText.text = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);

        this.rewardText.text = GameObjectSingleton<DataManager>.Instance.GetQuestReward(data).ToString(1);

        this.priceText.text = this.price.ToString(1);
        this.price10xText.text = this.multi10Price.ToString(1);
        this.price100xText.text = this.multi100Price.ToString(1);

        // Each overlay is on while gold is below its price.
        this.upgrade1BtnDisabled.enabled = GameObjectSingleton<DataManager>.Instance.UserData.Gold < this.price;
        this.upgrade10BtnDisabled.enabled = GameObjectSingleton<DataManager>.Instance.UserData.Gold < this.multi10Price;
        this.upgrade100BtnDisabled.enabled = GameObjectSingleton<DataManager>.Instance.UserData.Gold < this.multi100Price;

        // Unlike the hero row, visibility depends only on the show time, with no level limit.
        this.upgrade10Btn.gameObject.SetActive((data.MultiBtnShowTime > 0.0f));
        this.upgrade100Btn.gameObject.SetActive((data.MultiBtnShowTime > 0.0f));
    }

    /// <summary>
    /// Runs right after a level-up, before UpdateLiveData, so the remaining gold is compared with
    /// the 10x price cached for the old level. Passing arms both multi buttons.
    /// </summary>
    private void CheckShowMultiButton()
    {
        if (GameObjectSingleton<DataManager>.Instance.UserData.Gold >= this.multi10Price)
        {
            this.data.MultiBtnShowTime = MULTI_SHOW_TIME;
        }
    }
    #endregion
}
