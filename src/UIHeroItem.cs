/*
 * A list row that shows one hero's level, stats and gold upgrade buttons, or, when switched to
 * slot mode, an empty slot that either opens the hero list or sells an extra hero slot for
 * diamonds. Assigning Data binds a hero through UpdateData, and assigning Price switches to slot
 * mode through SetSlotBuyMode. While a hero is bound, Update redraws prices, stats and button
 * states every frame. The upgrade handlers spend the 10x and 100x prices cached by that per-frame
 * refresh. Each successful upgrade spends gold, saves user data, levels the hero, saves hero data,
 * may arm the multi buttons, then reports to missions and analytics.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIHeroItem : UEListComponent
{
    // ------------------------------------------------------------------------
    // members
    // ------------------------------------------------------------------------

    #region members (for editor binding)
    [SerializeField] private GameObject content = default;
    /// <summary>
    /// Panel shown in slot mode when the price is 0; its click goes to onClickAdd.
    /// </summary>
    [SerializeField] private GameObject add = default;
    /// <summary>
    /// Panel shown in slot mode when the price is not 0, with the diamond cost in buySlotPriceText;
    /// its click goes to OnClickBuy.
    /// </summary>
    [SerializeField] private GameObject buy = default;
    [SerializeField] private Image thumbImage = default;
    [SerializeField] private Image frameImage = default;
    [SerializeField] private Text nameText = default;
    [SerializeField] private Text levelText = default;
    /// <summary>
    /// Shows "+N" for the hero's forced level, or nothing when that level is 0.
    /// </summary>
    [SerializeField] private Text forcedlevelText = default;
    [SerializeField] private Text atkText = default;
    [SerializeField] private Text hpText = default;
    [SerializeField] private Text defText = default;
    /// <summary>
    /// Overlay enabled each frame while the user's gold is below the matching price. The handlers
    /// check gold again on their own, so this only reflects state.
    /// </summary>
    [SerializeField] private Image upgrade1BtnDisabled = default;
    [SerializeField] private Image upgrade10BtnDisabled = default;
    [SerializeField] private Image upgrade100BtnDisabled = default;
    [SerializeField] private UEButton upgrade1Btn = default;
    [SerializeField] private UEButton upgrade10Btn = default;
    [SerializeField] private UEButton upgrade100Btn = default;
    [SerializeField] private Text priceText = default;
    [SerializeField] private Text price10xText = default;
    [SerializeField] private Text price100xText = default;
    /// <summary>
    /// Filled with the localized level-up label each time a hero is bound.
    /// </summary>
    [SerializeField] private Text levelUPText = default;
    [SerializeField] private UIStar star = default;
    [SerializeField] private Text buySlotPriceText = default;
    #endregion


    // ------------------------------------------------------------------------
    // variables
    // ------------------------------------------------------------------------

    #region variables
    // const
    private const int MULTI_UPGRADE_10 = 10;
    private const int MULTI_UPGRADE_100 = 100;
    /// <summary>
    /// Written into the hero's MultiBtnShowTime when the multi buttons are armed. UpdateLiveData
    /// shows those buttons only while that value is above 0.
    /// </summary>
    private const float MULTI_SHOW_TIME = 4.0f;

    private HeroLiveData data;
    /// <summary>
    /// Cached by UpdateLiveData each frame. OnClickUpgrade10 compares and deducts this cached value
    /// rather than asking DataManager again.
    /// </summary>
    private BigNumber multi10Price;
    private BigNumber multi100Price;
    /// <summary>
    /// Slot price in diamonds. 0 selects the free add-slot panel, and any other value selects the
    /// buy panel.
    /// </summary>
    private int slotBuyPrice;
    #endregion


    // ------------------------------------------------------------------------
    // properties
    // ------------------------------------------------------------------------

    #region properties
    public HeroLiveData Data
    {
        get { return this.data; }
        // Assigning a hero switches the row back to hero mode and redraws it at once.
        set
        {
            this.UpdateData(value);
        }
    }

    public int Price
    {
        get { return this.slotBuyPrice; }
        // Assigning a price hides the hero content and picks the add or buy panel.
        set
        {
            this.SetSlotBuyMode(value);
        }
    }
    #endregion


    // ------------------------------------------------------------------------
    // methods
    // ------------------------------------------------------------------------

    #region methods (for editor binding)
    public void OnClickUpgrade()
    {
        // At or above max level the click is ignored with no sound.
        if (this.data.level >= this.data.CostMetaData.maxLevel)
        {
            // 最大レベルに到達？
            return;
        }

        // The single-level price comes from GetHeroPrice, which is called once for the check and
        // again for the deduction, both before the level changes.
        if (GameObjectSingleton<DataManager>.Instance.UserData.Gold >= GameObjectSingleton<DataManager>.Instance.GetHeroPrice(data))
        {
            // 金足りてる
            // 金を使う
            GameObjectSingleton<DataManager>.Instance.UserData.Gold -= GameObjectSingleton<DataManager>.Instance.GetHeroPrice(data);

            // ------------------------------------------------------------------------
            // レベルアップ
            // ------------------------------------------------------------------------
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            // Gold is saved before the level-up and hero data after it, so one click writes both
            // records.
            this.data.LevelUp(1);
            GameObjectSingleton<DataManager>.Instance.SaveHeroData();

            // 1回目のレベルアップ成功時にMultiボタンを表示する処理
            this.CheckShowMultiButton();

            // ------------------------------------------------------------------------
            // ミッションのレベルアップ処理
            // ------------------------------------------------------------------------
            GameObjectSingleton<MissionManager>.Instance.HeroLevelUp(1);

            // ------------------------------------------------------------------------
            // アナリティクスログ送る
            // ------------------------------------------------------------------------
            AnalyticsManager.HeroLevelUp(this.data.metaId, this.data.level, this.data.forcedLevel);
            AudioManager.PlaySFX(SFX_UI.sfx_use_gold);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    public void OnClickUpgrade10()
    {
        // Refuses when ten more levels would pass maxLevel. With maxLevel 100, level 91 gives 101
        // and returns, while level 90 gives exactly 100 and passes, although UpdateLiveData
        // already hides this button at level 90.
        if (data.level + MULTI_UPGRADE_10 > this.data.CostMetaData.maxLevel)
        {
            // 最大レベルに到達？
            return;
        }

        // Uses the price cached by the last UpdateLiveData, which is the price for the current
        // level.
        if (GameObjectSingleton<DataManager>.Instance.UserData.Gold >= multi10Price)
        {
            // 金足りてる
            // 金を使う
            GameObjectSingleton<DataManager>.Instance.UserData.Gold -= multi10Price;

            // ------------------------------------------------------------------------
            // レベルアップ
            // ------------------------------------------------------------------------
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            // The level rises by 10 in one call, and missions below are credited with 10.
            this.data.LevelUp(MULTI_UPGRADE_10);
            GameObjectSingleton<DataManager>.Instance.SaveHeroData();

            // 1回目のレベルアップ成功時にMultiボタンを表示する処理
            this.CheckShowMultiButton();

            // ------------------------------------------------------------------------
            // ミッションのレベルアップ処理
            // ------------------------------------------------------------------------
            GameObjectSingleton<MissionManager>.Instance.HeroLevelUp(MULTI_UPGRADE_10);

            // ------------------------------------------------------------------------
            // アナリティクスログ送る
            // ------------------------------------------------------------------------
            AnalyticsManager.HeroLevelUp(this.data.metaId, this.data.level, this.data.forcedLevel);
            AudioManager.PlaySFX(SFX_UI.sfx_use_gold);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    public void OnClickUpgrade100()
    {
        // Same cap as the 10x handler with 100 levels: with maxLevel 500, level 401 returns and
        // level 400 passes.
        if (data.level + MULTI_UPGRADE_100 > this.data.CostMetaData.maxLevel)
        {
            // 最大レベルに到達？
            return;
        }

        if (GameObjectSingleton<DataManager>.Instance.UserData.Gold >= multi100Price)
        {
            // 金足りてる
            // 金を使う
            GameObjectSingleton<DataManager>.Instance.UserData.Gold -= multi100Price;

            // ------------------------------------------------------------------------
            // レベルアップ
            // ------------------------------------------------------------------------
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            this.data.LevelUp(MULTI_UPGRADE_100);
            GameObjectSingleton<DataManager>.Instance.SaveHeroData();

            // 1回目のレベルアップ成功時にMultiボタンを表示する処理
            this.CheckShowMultiButton();

            // ------------------------------------------------------------------------
            // ミッションのレベルアップ処理
            // ------------------------------------------------------------------------
            GameObjectSingleton<MissionManager>.Instance.HeroLevelUp(MULTI_UPGRADE_100);

            // ------------------------------------------------------------------------
            // アナリティクスログ送る
            // ------------------------------------------------------------------------
            AnalyticsManager.HeroLevelUp(this.data.metaId, this.data.level, this.data.forcedLevel);
            AudioManager.PlaySFX(SFX_UI.sfx_use_gold);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    /// <summary>
    /// Opens the detail view for the bound hero.
    /// </summary>
    public void OnClick()
    {
        UIHeroContent.Instance.ShowHeroDetail(this.Data);
    }

    public void OnClickBuy()
    {
        // Affordability is checked here before the confirm popup. Inside the popup callback, the
        // slot cap and the purchase result are checked again.
        if (this.slotBuyPrice <= GameObjectSingleton<DataManager>.Instance.UserData.dia)
        {
            MetaDataLoader metaLoader = GameObjectSingleton<MetaDataLoader>.Instance;
            string title = metaLoader.GetLocalizeText(Localize.COMMON_NOTICS);
            // The slot price is inserted into the localized message through string.Format.
            string message = string.Format(metaLoader.GetLocalizeText(Localize.MSG_BUY_SLOT), slotBuyPrice);
            string btnYes = metaLoader.GetLocalizeText(Localize.COMMON_BTN_YES);
            string btnNo = metaLoader.GetLocalizeText(Localize.COMMON_BTN_NO);
            MessagePop.ShowPopup(
                    title,
                    message,
                    btnYes, () =>
                    {
                        // 슬롯 칸수 확인
                        if (GameObjectSingleton<DataManager>.Instance.UserData.heroSlotCount < IntValue.MAX_HERO_SLOT)
                        {
                            // A slot is added only when PurchaseUsingDia reports success. At the
                            // slot cap or on failure, the Yes button does nothing further.
                            if (GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia(this.slotBuyPrice))
                            {
                                // 슬롯 추가해주기
                                GameObjectSingleton<DataManager>.Instance.UserData.heroSlotCount++;
                                // Saves the new slot count, then logs the diamond spend.
                                GameObjectSingleton<DataManager>.Instance.SaveUserData();
                                AnalyticsManager.UseDia(slotBuyPrice, AnalyticsManager.DIA_CAT_USE.BUY_HERO_SLOT);
                                // Rebuilds the battle list so the bought slot appears.
                                UIHeroContent.Instance.RefreshBattleList();
                            }
                        }
                    }, btnNo);
        }
        else
        {
            // With too few diamonds, the popup offers a jump to the shop instead.
            MetaDataLoader metaLoader = GameObjectSingleton<MetaDataLoader>.Instance;
            string title = metaLoader.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = metaLoader.GetLocalizeText(Localize.MSG_COMMON_RACK_DIA);
            string btnYes = metaLoader.GetLocalizeText(Localize.COMMON_BTN_YES);
            string btnNo = metaLoader.GetLocalizeText(Localize.COMMON_BTN_NO);
            MessagePop.ShowPopup(
                    title,
                    message,
                    btnYes, () =>
                    {
                        // ショップ＞ダイヤタブに移動
                        GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
                        // The shop tab is forced open first, then switched to its diamond page.
                        UIShopContent.Instance.ShowDiaTab();
                    }, btnNo);
        }
    }

    public void onClickAdd()
    {
        // In add mode the price is 0, so this passes whenever the diamond count is 0 or more.
        if (this.slotBuyPrice <= GameObjectSingleton<DataManager>.Instance.UserData.dia)
        {
            UIHeroContent.Instance.ShowAllTab();
        }
    }
    #endregion


    // ------------------------------------------------------------------------
    // methods (MonoBehaviour)
    // ------------------------------------------------------------------------

    #region methods (MonoBehaviour)
    protected void Update()
    {
        // Runs only while a hero is bound. In slot mode without a hero, nothing is redrawn.
        if (data != null)
        {
            this.UpdateLiveData();
            this.UpdateLevelStat();
        }
    }
    #endregion


    // ------------------------------------------------------------------------
    // methods (private)
    // ------------------------------------------------------------------------

    #region methods (private)
    private void UpdateData(HeroLiveData data)
    {
        this.data = data;
        // Hero mode shows content and hides both slot panels, the reverse of SetSlotBuyMode.
        this.content.SetActive(true);
        this.add.SetActive(false);
        this.buy.SetActive(false);

        // 썸네일 미설정 시 기본 이미지 로딩 완료 후 사이즈 자동 조절 해야함
        this.thumbImage.sprite = ImageLoader.LoadHeroIcon(this.data.metaId);
        // Resizes the image to the loaded sprite's own pixel size.
        this.thumbImage.SetNativeSize();
        // The frame sprite is chosen by the hero's attribute and star count.
        this.frameImage.sprite = ImageLoader.LoadHeroFrame(this.data.MetaData.attr, this.data.MetaData.star);
        this.frameImage.SetNativeSize();
        this.star.SetStar(data.MetaData.star);

        this.levelUPText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_LVUP);

        // Redraws at once so the row is correct before the next Update.
        this.UpdateLiveData();
        this.UpdateLevelStat();
    }

    private void SetSlotBuyMode(int price)
    {
        this.slotBuyPrice = price;

        this.content.SetActive(false);

        // Price 0 selects the free add-slot panel.
        if (price == 0)
        {
            // 슬롯추가버튼
            this.add.SetActive(true);
            this.buy.SetActive(false);
        }
        else
        {
            // 슬롯구입
            this.add.SetActive(false);
            this.buy.SetActive(true);
            // "n0" prints a whole number with group separators, for example 1500 as "1,500" under
            // an English culture.
            this.buySlotPriceText.text = this.slotBuyPrice.ToString("n0");
        }
    }

    private void UpdateLiveData()
    {
        // Caches the combined 10- and 100-level costs that the multi-upgrade handlers spend.
        this.multi10Price = GameObjectSingleton<DataManager>.Instance.GetHeroNextPrice(this.data, MULTI_UPGRADE_10);
        this.multi100Price = GameObjectSingleton<DataManager>.Instance.GetHeroNextPrice(this.data, MULTI_UPGRADE_100);

        // Korean name for the Korean language setting, and English for every other language.
        this.nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ?
                data.MetaData.nameK : data.MetaData.nameE;
        this.priceText.text = GameObjectSingleton<DataManager>.Instance.GetHeroPrice(this.data).ToString(1);
        this.price10xText.text = this.multi10Price.ToString(1);
        this.price100xText.text = this.multi100Price.ToString(1);

        // Each overlay is on while gold is below its price, and is recomputed every frame.
        this.upgrade1BtnDisabled.enabled = GameObjectSingleton<DataManager>.Instance.UserData.Gold < GameObjectSingleton<DataManager>.Instance.GetHeroPrice(this.data);
        this.upgrade10BtnDisabled.enabled = GameObjectSingleton<DataManager>.Instance.UserData.Gold < this.multi10Price;
        this.upgrade100BtnDisabled.enabled = GameObjectSingleton<DataManager>.Instance.UserData.Gold < this.multi100Price;

        // Shown only while the level is below maxLevel minus 10 and the show time is above 0. With
        // maxLevel 100, level 89 shows the button and level 90 hides it.
        this.upgrade10Btn.gameObject.SetActive(data.level < data.CostMetaData.maxLevel - MULTI_UPGRADE_10 &&
                        data.MultiBtnShowTime > 0f);
        this.upgrade100Btn.gameObject.SetActive(data.level < data.CostMetaData.maxLevel - MULTI_UPGRADE_100 &&
                        data.MultiBtnShowTime > 0f);
    }

    /// <summary>
    /// Level 0 shows no text, exactly maxLevel shows "MAX LV", and any other level shows "LV n".
    /// </summary>
    private void UpdateLevelStat()
    {
        if (data.level == 0)
        {
            this.levelText.text = string.Empty;
        }
        else if (data.level == this.data.CostMetaData.maxLevel)
        {
            this.levelText.text = "MAX LV";
        }
        else
        {
            this.levelText.text = "LV " + data.level.ToString();
        }

        this.forcedlevelText.text = data.forcedLevel == 0 ? string.Empty : "+" + data.forcedLevel;
        // Attack, HP and defence come from DataManager for the current level and are shown with
        // one decimal through BigNumber.ToString(1).
        this.atkText.text = GameObjectSingleton<DataManager>.Instance.GetHeroAttack(data).ToString(1);
        this.hpText.text = GameObjectSingleton<DataManager>.Instance.GetHeroHp(data).ToString(1);
        this.defText.text = GameObjectSingleton<DataManager>.Instance.GetHeroDef(data).ToString(1);
    }

    /// <summary>
    /// Runs right after a level-up, before UpdateLiveData, so it compares the remaining gold with
    /// the 10x price cached for the old level. Passing arms both the 10x and 100x buttons.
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
