/*
 * Shows one hero's details in a Unity panel and handles its actions: force upgrades of 1, 10 or
 * 100 levels paid in heroP, resting, sending to battle and advancement. ShowDetail stores the
 * HeroLiveData, and InitData fills the labels that depend only on hero and language. While the
 * panel is active, Update re-runs UpdateLiveData and UpdateLevelStat every frame, so prices,
 * disabled overlays and button visibility follow currency changes at once. Each upgrade handler
 * deducts heroP, saves user and hero data, reports to missions and analytics, then redraws the
 * panel. The +10 and +100 buttons appear only for a few seconds after a paid upgrade leaves heroP
 * at or above the cached +10 price.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 영웅 상세.
/// </summary>
public class UIHeroDetail : MonoBehaviour
{
    /// <summary>
    /// Level steps for the two multi-upgrade buttons; the same values feed the price lookups, the
    /// max-level guards and the button visibility checks.
    /// </summary>
    private const int MULTI_UPGRADE_10 = 10;
    private const int MULTI_UPGRADE_100 = 100;
    /// <summary>
    /// Seconds the multi-upgrade buttons stay visible, counted down by Time.deltaTime in
    /// UpdateLiveData.
    /// </summary>
    private const float MULTI_SHOW_TIME = 4.0f;

    [SerializeField]
    private Image thumbImage = null;
    [SerializeField]
    private Image frameImage = null;
    [SerializeField]
    private Text nameText = null;
    [SerializeField]
    private Text levelText = null;
    [SerializeField]
    private Text forcedlevelText = null;
    [SerializeField]
    private Image attrImage = null;
    [SerializeField]
    private Text attrText = null;
    [SerializeField]
    private Image typeImage = null;
    [SerializeField]
    private Text typeText = null;
    [SerializeField]
    private Text titleAtkText = null;
    [SerializeField]
    private Text titleHpText = null;
    [SerializeField]
    private Text titleDefText = null;
    [SerializeField]
    private Text titleCriText = null;
    [SerializeField]
    private Text titleCriRateText = null;
    [SerializeField]
    private Text titleSpeedText = null;
    [SerializeField]
    private Text atkText = null;
    [SerializeField]
    private Text hpText = null;
    [SerializeField]
    private Text defText = null;
    [SerializeField]
    private Text criText = null;
    [SerializeField]
    private Text forceAtkText = null;
    [SerializeField]
    private Text forceHpText = null;
    [SerializeField]
    private Text forceDefText = null;
    [SerializeField]
    private Text forceCriText = null;
    [SerializeField]
    private Text criRateText = null;
    [SerializeField]
    private Text speedText = null;
    [SerializeField]
    private Text gradeUpText = null;
    [SerializeField]
    private Text gradeDoneText = null;
    [SerializeField]
    private Image upgrade1BtnDisabled = null;
    [SerializeField]
    private Image upgrade10BtnDisabled = null;
    [SerializeField]
    private Image upgrade100BtnDisabled = null;
    [SerializeField]
    private Text uprgade1BtnText = null;
    [SerializeField]
    private Text uprgade10BtnText = null;
    [SerializeField]
    private Text uprgade100BtnText = null;
    [SerializeField]
    private Text uprgadeDoneBtnText = null;
    [SerializeField]
    private UEButton upgrade1Btn = null;
    [SerializeField]
    private UEButton upgrade10Btn = null;
    [SerializeField]
    private UEButton upgrade100Btn = null;
    [SerializeField]
    private UEButton upgradeDoneButton = null;
    [SerializeField]
    private Text priceText = null;
    [SerializeField]
    private Text price10xText = null;
    [SerializeField]
    private Text price100xText = null;
    [SerializeField]
    private UIStar star = null;
    [SerializeField]
    private UIStar gradeUpStar = null;
    [SerializeField]
    private List<UIHeroSkillItem> skillItems = null;
    [SerializeField]
    private GameObject restButton = null;
    [SerializeField]
    private GameObject moveToBattleButton = null;
    [SerializeField]
    private GameObject gradeUpButton = null;
    [SerializeField]
    private GameObject gradeDoneButton = null;
    [SerializeField]
    private Text restText = null;
    [SerializeField]
    private Text moveToBattleText = null;
    [SerializeField]
    private Text skillLevelText = null;
    [SerializeField]
    private Text skillDescText = null;

    /// <summary>
    /// Hero being shown. It is set by InitData and never cleared, so Update and UpdateLocalizeText
    /// keep working on the last hero shown.
    /// </summary>
    private HeroLiveData data = null;
    /// <summary>
    /// Total heroP cost of the next 10 and 100 force levels, cached by UpdateLiveData and charged
    /// by OnClickForce10 and OnClickForce100.
    /// </summary>
    private long multi10Price = 0;
    private long multi100Price = 0;
    /// <summary>
    /// Remaining seconds the multi-upgrade buttons are shown; zero or below hides them.
    /// </summary>
    private float multiBtnShowTime = 0;

    /// <summary>
    /// 텍스트 다국어 갱신.
    /// </summary>
    public void UpdateLocalizeText()
    {
        // Before any hero has been shown there is nothing to relabel, so the call is skipped.
        if (data != null)
        {
            InitData(data);
        }
    }

    /// <summary>
    /// 상세 보기.
    /// </summary>
    /// <param name="data">영웅 데이터</param>
    public void ShowDetail(HeroLiveData data)
    {
        // Labels are filled before activation, so the first frame already shows this hero.
        InitData(data);

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// 강화.
    /// </summary>
    public void OnClickForce()
    {
        // No upgrade is possible once forcedLevel has reached the cost table's maxLevel.
        if (this.data.forcedLevel >= this.data.CostMetaData.maxLevel)
        {
            return;
        }

        // If heroP is short, only the disabled sound plays and no data is touched.
        if (DataManager.Instance.UserData.heroP >= this.data.CurrentForcePrice)
        {
            // Currency is deducted and saved before ForceUp, so the user data holds the payment
            // before the hero data holds the level.
            DataManager.Instance.UserData.heroP -= this.data.CurrentForcePrice;
            DataManager.Instance.SaveUserData();

            this.data.ForceUp(1);
            DataManager.Instance.SaveHeroData();
            MissionManager.Instance.HeroForceLevelUp(1);

            // Runs before UpdateLiveData, so it compares the new balance with the +10 price cached
            // before this upgrade.
            CheckShowMultiButton();

            // The panel is refreshed at once so the new level, stats, prices and unlocked skills
            // appear in the same click.
            this.UpdateLiveData();
            this.UpdateLevelStat();
            this.UpdateSkillList();

            AnalyticsManager.HeroForceUp(this.data.metaId, this.data.level, this.data.forcedLevel);

            AudioManager.PlaySFX(SFX_UI.button_click);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    /// <summary>
    /// 강화 10배.
    /// </summary>
    public void OnClickForce10()
    {
        // The +10 step must fit entirely under maxLevel. With maxLevel 100, forcedLevel 91 gives
        // 101 and returns, while 90 gives 100 and goes ahead.
        if (this.data.forcedLevel + MULTI_UPGRADE_10 > this.data.CostMetaData.maxLevel)
        {
            return;
        }

        // The charge is the multi10Price cached by the last UpdateLiveData, not a fresh lookup.
        if (DataManager.Instance.UserData.heroP >= this.multi10Price)
        {
            DataManager.Instance.UserData.heroP -= this.multi10Price;
            DataManager.Instance.SaveUserData();

            this.data.ForceUp(MULTI_UPGRADE_10);
            DataManager.Instance.SaveHeroData();
            MissionManager.Instance.HeroForceLevelUp(MULTI_UPGRADE_10);

            CheckShowMultiButton();

            this.UpdateLiveData();
            this.UpdateLevelStat();
            this.UpdateSkillList();

            AnalyticsManager.HeroForceUp(this.data.metaId, this.data.level, this.data.forcedLevel);

            AudioManager.PlaySFX(SFX_UI.button_click);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    /// <summary>
    /// 강화 100배.
    /// </summary>
    public void OnClickForce100()
    {
        // With maxLevel 100 this is only allowed at forcedLevel 0, since 0 + 100 is the only sum
        // that does not exceed 100.
        if (this.data.forcedLevel + MULTI_UPGRADE_100 > this.data.CostMetaData.maxLevel)
        {
            return;
        }

        // The charge is the multi100Price cached by the last UpdateLiveData.
        if (DataManager.Instance.UserData.heroP >= this.multi100Price)
        {
            DataManager.Instance.UserData.heroP -= this.multi100Price;
            DataManager.Instance.SaveUserData();

            this.data.ForceUp(MULTI_UPGRADE_100);
            DataManager.Instance.SaveHeroData();
            MissionManager.Instance.HeroForceLevelUp(MULTI_UPGRADE_100);

            CheckShowMultiButton();

            this.UpdateLiveData();
            this.UpdateLevelStat();
            this.UpdateSkillList();

            AnalyticsManager.HeroForceUp(this.data.metaId, this.data.level, this.data.forcedLevel);

            AudioManager.PlaySFX(SFX_UI.button_click);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    /// <summary>
    /// 휴식.
    /// </summary>
    public void OnClickRest()
    {
        // At least two heroes must be LIVE, so resting can never leave the battle list empty; with
        // one LIVE hero only a notice is shown.
        if (DataManager.Instance.HeroLiveDatas.FindAll(hero => hero.state == HeroState.LIVE).Count < 2)
        {
            string title = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string desc = MetaDataLoader.Instance.GetLocalizeText(Localize.MSG_COMMON_MINIMUM_SLOT);
            string btnName = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, desc, btnName);
        }
        else if (this.data.level == 1 && this.data.forcedLevel == 0)
        {
            this.data.state = HeroState.NONE;
            DataManager.Instance.SaveHeroData();

            // Both lists are refreshed because the hero moves from the battle list to the rest
            // list.
            UIHeroContent.Instance.RefreshBattleList();
            UIHeroContent.Instance.RefreshRestList();

            this.gameObject.SetActive(false);

            // The scene hero with the same metaId is removed from the field.
            ThemeManager.Instance.PulloutHero(ThemeManager.Instance.Heros.Find(h => h.LiveData.metaId == this.data.metaId));
        }
        else
        {
            // A hero with progress needs confirmation, because resting resets its levels and
            // refunds the force cost.
            string title = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string desc = MetaDataLoader.Instance.GetLocalizeText(Localize.MSG_HERO_REST_LV_RESET);
            string yesName = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
            string noName = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
            MessagePop.ShowPopup(
                title,
                desc,
                yesName,
                () =>
                {
                    // The refund is read before state and levels are reset, so it is taken from
                    // the hero as it stood before the reset.
                    long heroP = this.data.GetTotalForceLevelPrice();
                    this.data.state = HeroState.NONE;
                    this.data.ResetLevels();
                    DataManager.Instance.SaveHeroData();

                    // The refund is added and saved only after the reset hero data has been saved.
                    DataManager.Instance.UserData.heroP += heroP;
                    DataManager.Instance.SaveUserData();

                    UIHeroContent.Instance.RefreshBattleList();
                    UIHeroContent.Instance.RefreshRestList();

                    this.gameObject.SetActive(false);

                    ThemeManager.Instance.PulloutHero(ThemeManager.Instance.Heros.Find(h => h.LiveData.metaId == this.data.metaId));
                },
                noName);
        }
    }

    /// <summary>
    /// 출전.
    /// </summary>
    public void OnClickMoveToBattle()
    {
        // heroSlotCount caps how many heroes may be LIVE at once; when the count has reached it, a
        // notice is shown instead.
        int limitCount = DataManager.Instance.UserData.heroSlotCount;

        if (DataManager.Instance.HeroLiveDatas.FindAll(hero => hero.state == HeroState.LIVE).Count >= limitCount)
        {
            string title = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string desc = MetaDataLoader.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_SLOT);
            string btnName = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, desc, btnName);
        }
        else
        {
            // The hero goes back to LIVE with whatever levels it has now; nothing is charged.
            this.data.state = HeroState.LIVE;
            DataManager.Instance.SaveHeroData();

            UIHeroContent.Instance.RefreshBattleList();
            UIHeroContent.Instance.RefreshRestList();

            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 승급.
    /// </summary>
    public void OnClickGradeUp()
    {
        // Advancement requires forcedLevel to be at maxLevel; below it, a notice is shown and the
        // advancement screen is not opened.
        if (this.data.forcedLevel < this.data.CostMetaData.maxLevel)
        {
            string title = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string desc = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_ADT_NEED_MAXLV);
            string btnName = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, desc, btnName);
        }
        else
        {
            // The advancement flow is handed to UIHeroContent along with this hero.
            UIHeroContent.Instance.ShowAdvancement(this.data);
        }
    }

    /// <summary>
    /// 닫기.
    /// </summary>
    public void OnClickClose()
    {
        // Resetting the timer means the multi-upgrade buttons start hidden the next time the panel
        // opens.
        multiBtnShowTime = 0;
        // The list is refreshed because upgrades made here may have changed what it shows.
        UIHeroContent.Instance.RefreshList();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity calls this only while the panel is active, so the per-frame refresh stops once the
    /// panel is closed.
    /// </summary>
    protected void Update()
    {
        // Keeps prices, disabled overlays and stats in step with heroP changes made elsewhere
        // while the panel is open.
        if (this.data != null)
        {
            UpdateLiveData();
            UpdateLevelStat();
        }
    }

    /// <summary>
    /// Fills everything that depends only on the hero and the language, then runs the three
    /// per-hero refreshes. Both ShowDetail and UpdateLocalizeText call it.
    /// </summary>
    private void InitData(HeroLiveData data)
    {
        this.data = data;

        thumbImage.sprite = ImageLoader.LoadHeroIcon(this.data.metaId);
        thumbImage.SetNativeSize();

        frameImage.sprite = ImageLoader.LoadHeroFrame(this.data.MetaData.attr, this.data.MetaData.star);
        frameImage.SetNativeSize();

        star.SetStar(this.data.MetaData.star);
        // The advancement preview shows one star above the hero's current star count.
        gradeUpStar.SetStar(this.data.MetaData.star + 1);

        attrImage.sprite = ImageLoader.LoadIcon(this.data.MetaData.attr);
        attrImage.SetNativeSize();

        // The attribute and type enum values are used directly as ids into the localize table.
        attrText.text = MetaDataLoader.Instance.LocalizeDatas.Find(localize => localize.id == (int)this.data.MetaData.attr).GetLocalText(GameManager.Instance.Language);
        attrText.color = CommonUtils.GetAttrTextColor(this.data.MetaData.attr);

        typeImage.sprite = ImageLoader.LoadIcon(this.data.MetaData.type);
        typeImage.SetNativeSize();

        typeText.text = MetaDataLoader.Instance.LocalizeDatas.Find(localize => localize.id == (int)this.data.MetaData.type).GetLocalText(GameManager.Instance.Language);

        uprgade1BtnText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_BT_POWER_UP) + "+1";
        uprgade10BtnText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_BT_POWER_UP) + "+10";
        uprgade100BtnText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_BT_POWER_UP) + "+100";
        uprgadeDoneBtnText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_ADT_MAX_POWER);

        // When pro is 3, the done button shows in place of the grade-up button; both need a LIVE
        // hero at max forcedLevel.
        gradeUpButton.SetActive(this.data.state == HeroState.LIVE && this.data.forcedLevel == this.data.CostMetaData.maxLevel && this.data.MetaData.pro != 3);
        gradeDoneButton.SetActive(this.data.state == HeroState.LIVE && this.data.forcedLevel == this.data.CostMetaData.maxLevel && this.data.MetaData.pro == 3);
        // Only a resting (NONE) hero can be sent to battle, and only a LIVE one can rest or be
        // upgraded.
        moveToBattleButton.SetActive(this.data.state == HeroState.NONE);
        restButton.SetActive(this.data.state == HeroState.LIVE);
        upgrade1Btn.gameObject.SetActive(this.data.state == HeroState.LIVE);
        moveToBattleText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_BT_JOIN_BATTLE);
        restText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_BT_REST);
        gradeDoneText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_ADT_MAX_POWER);
        gradeUpText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_ADVANCEMENT);
        skillLevelText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_MSG_SKILL_LEVEL); ;
        skillDescText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_MSG_SKILL); ;

        titleAtkText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.STAT_ATTACK) + " : ";
        titleHpText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.STAT_HP) + " : ";
        titleDefText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.STAT_DEF) + " : ";
        titleCriText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.STAT_CRITICAL) + " : ";
        titleCriRateText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.STAT_CRI_RATE) + " : ";
        titleSpeedText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.STAT_SPEED) + " : ";

        UpdateLiveData();
        UpdateLevelStat();
        UpdateSkillList();
    }

    /// <summary>
    /// Recomputes prices and button states for the current heroP, then counts down the multi-button
    /// timer by one frame. It runs every frame from Update, and also once more after each upgrade
    /// and in InitData.
    /// </summary>
    private void UpdateLiveData()
    {
        // The +1 price comes from DataManager here, while OnClickForce charges
        // data.CurrentForcePrice.
        long heroForcePrice = DataManager.Instance.GetHeroForcePrice(this.data);
        this.multi10Price = DataManager.Instance.GetHeroNextForcePrice(this.data, MULTI_UPGRADE_10);
        this.multi100Price = DataManager.Instance.GetHeroNextForcePrice(this.data, MULTI_UPGRADE_100);

        nameText.text = GameManager.Instance.Language == Language.KR ? this.data.MetaData.nameK : this.data.MetaData.nameE;

        priceText.text = heroForcePrice.ToString();
        price10xText.text = this.multi10Price.ToString();
        price100xText.text = this.multi100Price.ToString();

        // Each disabled overlay is shown when heroP is below that button's price; the buttons
        // themselves stay visible.
        upgrade1BtnDisabled.enabled = DataManager.Instance.UserData.heroP < heroForcePrice;
        upgrade10BtnDisabled.enabled = DataManager.Instance.UserData.heroP < this.multi10Price;
        upgrade100BtnDisabled.enabled = DataManager.Instance.UserData.heroP < this.multi100Price;

        // Because this runs every frame, these settings override the ones in InitData: here only
        // state and pro decide visibility, with no check on forcedLevel.
        gradeUpButton.SetActive(data.state == HeroState.LIVE && data.MetaData.pro != 3);
        gradeDoneButton.SetActive(data.state == HeroState.LIVE && data.MetaData.pro == 3);
        upgrade1Btn.gameObject.SetActive(this.data.state == HeroState.LIVE && this.data.forcedLevel < this.data.CostMetaData.maxLevel);
        // The +10 button needs room for ten more levels and a running timer. With maxLevel 100 it
        // shows only while forcedLevel is 90 or less.
        upgrade10Btn.gameObject.SetActive(this.data.state == HeroState.LIVE && this.data.forcedLevel <= this.data.CostMetaData.maxLevel - MULTI_UPGRADE_10 && this.multiBtnShowTime > 0);
        upgrade100Btn.gameObject.SetActive(this.data.state == HeroState.LIVE && this.data.forcedLevel <= this.data.CostMetaData.maxLevel - MULTI_UPGRADE_100 && this.multiBtnShowTime > 0);
        // The done marker takes the place of the upgrade buttons once forcedLevel equals maxLevel.
        upgradeDoneButton.gameObject.SetActive(this.data.state == HeroState.LIVE && this.data.forcedLevel == this.data.CostMetaData.maxLevel);

        // The timer keeps going below zero; any value of zero or less hides the multi buttons.
        this.multiBtnShowTime -= Time.deltaTime;
    }

    /// <summary>
    /// Writes the level and force labels and the stat values from DataManager's formulas.
    /// </summary>
    private void UpdateLevelStat()
    {
        // Level 0 shows no level text at all.
        if (this.data.level == 0)
        {
            this.levelText.text = string.Empty;
        }
        else if (this.data.level == this.data.CostMetaData.maxLevel)
        {
            this.levelText.text = "MAX LV";
        }
        else
        {
            this.levelText.text = "LV " + this.data.level.ToString();
        }

        // Force bonuses are shown as "+N" and left blank at forcedLevel 0.
        this.forcedlevelText.text = this.data.forcedLevel == 0 ? string.Empty : "+" + this.data.forcedLevel;
        this.atkText.text = DataManager.Instance.GetHeroLevelAttack(this.data).ToString(IntValue.ONE);
        this.hpText.text = DataManager.Instance.GetHeroLevelHp(this.data).ToString(IntValue.ONE);
        this.defText.text = DataManager.Instance.GetHeroLevelDef(this.data).ToString(IntValue.ONE);
        this.criText.text = DataManager.Instance.GetHeroLevelCritical(this.data).ToString(IntValue.ONE);
        this.forceAtkText.text = this.data.forcedLevel == 0 ? string.Empty : "+" + DataManager.Instance.GetHeroForceAttack(this.data).ToString(IntValue.ONE);
        this.forceHpText.text = this.data.forcedLevel == 0 ? string.Empty : "+" + DataManager.Instance.GetHeroForceHp(this.data).ToString(IntValue.ONE);
        this.forceDefText.text = this.data.forcedLevel == 0 ? string.Empty : "+" + DataManager.Instance.GetHeroForceDef(this.data).ToString(IntValue.ONE);
        this.forceCriText.text = this.data.forcedLevel == 0 ? string.Empty : "+" + DataManager.Instance.GetHeroForceCritical(this.data).ToString(IntValue.ONE);
        // The rate is a fraction shown as a whole percent, so 0.25 becomes "25%".
        this.criRateText.text = (DataManager.Instance.GetHeroCriticalRate(this.data) * 100).ToString("n0") + "%";
        // Speed is base move times the speed multiplier, scaled by 100. For example, move 1.2 with
        // multiplier 1.5 shows "180".
        this.speedText.text = (this.data.MetaData.move * DataManager.Instance.GetHeroMoveSpeedUp(this.data) * 100).ToString("n0");
    }

    /// <summary>
    /// 멀티 강화 버튼 표시 여부 확인.
    /// </summary>
    private void CheckShowMultiButton()
    {
        // The multi buttons are only offered when the balance still covers ten levels; otherwise
        // the timer is left as it was.
        if (DataManager.Instance.UserData.heroP >= this.multi10Price)
        {
            this.multiBtnShowTime = MULTI_SHOW_TIME;
        }
    }

    /// <summary>
    /// Slot i is filled from the hero's i-th skill and hidden when the hero has fewer skills than
    /// slots.
    /// </summary>
    private void UpdateSkillList()
    {
        for (int i = 0; i < this.skillItems.Count; i++)
        {
            if (i < this.data.MetaData.SkillDatas.Count)
            {
                // HERO_SKILL_LEVEL[i] is the unlock threshold for slot i. It is checked twice,
                // against level and against forcedLevel, and SetSkillData receives both results.
                int requireLevel = IntValue.HERO_SKILL_LEVEL[i];
                this.skillItems[i].gameObject.SetActive(true);
                this.skillItems[i].SetSkillData(this.data.MetaData.SkillDatas[i], requireLevel, requireLevel <= this.data.level, requireLevel <= this.data.forcedLevel);
            }
            else
            {
                this.skillItems[i].gameObject.SetActive(false);
            }
        }
    }
}
