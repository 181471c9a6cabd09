/*
 * One row of the treasure list: it shows a treasure's icon, grade, level and effect text plus a
 * buy, upgrade or max-level button, and it carries out buying with diamonds and upgrading with
 * gems. Assigning Data fills the parts that do not change. Update then refreshes the name,
 * buttons, costs and effect text every frame, so the row follows language changes and gem
 * balances. Upgrade costs come from GetPrices, which lists only the gem types with a positive
 * cost, in a fixed order; the affordability check, the cost display and the deduction all use that
 * list. After each purchase or upgrade, the user data and treasure data are saved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITreasureItem : UEListComponent
{
    [SerializeField] private Image thumbImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text descText;
    [SerializeField] private Text buyText;
    [SerializeField] private UIStar star;
    [SerializeField] private GameObject buyBtn;
    [SerializeField] private GameObject upgradeBtn;
    [SerializeField] private GameObject maxLvBtn;
    [SerializeField] private Text buyPriceText;
    [SerializeField] private Image upgradeBtnDisabled;
    [SerializeField] private Image upgrade1Icon;
    [SerializeField] private Image upgrade2Icon;
    [SerializeField] private Text upgradeAmountText;
    [SerializeField] private Text upgradePrice1Text;
    [SerializeField] private Text upgradePrice2Text;
    [SerializeField] private Text maxLvBtnText;

    private TreasureLiveData data;
    /// <summary>
    /// Setting Data runs the full UpdateData pass; reading it returns the bound treasure.
    /// </summary>
    public TreasureLiveData Data
    {
        set => UpdateData(value);
        get => data;
    }

    public void OnClickUpgrade()
    {
        // At or above max level, a tap only plays the disabled sound.
        if (data.level >= data.MetaData.maxLevel)
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
            return;
        }

        var prices = GetPrices();
        // Every cost is checked before any gem is taken, so a shortage in one gem type leaves all
        // balances untouched. For example, a cost of 50 Aquamarine and 20 Topaz against holdings
        // of 60 and 10 is refused.
        foreach (var info in prices)
        {
            if (info.amount > GameObjectSingleton<DataManager>.Instance.UserData.GetGemAmount(info.gem))
            {
                AudioManager.PlaySFX(SFX_UI.button_disabled);
                return;
            }
        }

        AudioManager.PlaySFX(SFX_UI.button_click);

        // Subtracts each cost from the matching entry of the user's gem list, the same list the
        // gem status panel displays.
        foreach (var info in prices)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.gemList.Find(g => g.gem == info.gem).amount -= info.amount;
        }

        // User data is saved right after the gems are deducted, and treasure data is saved after
        // the level-up, each through its own save call.
        GameObjectSingleton<DataManager>.Instance.SaveUserData();

        data.LevelUp();
        GameObjectSingleton<DataManager>.Instance.SaveTreasureData();
        GameObjectSingleton<MissionManager>.Instance.TreasureLevelUp();

        // data.level is read after LevelUp, so analytics receives the new level.
        AnalyticsManager.TreasureUp(data.id, data.level);
    }

    public void OnClickBuy()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);

        var msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_BUY_TREASURE);
        var title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        var yesBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
        var noBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
        // Nothing is spent until the player confirms, and the diamond balance is checked inside
        // the confirmation callback, at the moment of confirming.
        MessagePop.ShowPopup(title, msg, yesBtn, () =>
        {
            if (GameObjectSingleton<DataManager>.Instance.UserData.dia >= data.MetaData.priceJewel)
            {
                // PurchaseUsingDia reports whether the spend succeeded; on false the callback ends
                // with no level-up and no message.
                if (GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia(data.MetaData.priceJewel))
                {
                    GameObjectSingleton<DataManager>.Instance.SaveUserData();

                    // Leveling from 0 to 1 marks the treasure as owned, so after the redraw below
                    // the buy button gives way to the upgrade button.
                    data.LevelUp();
                    GameObjectSingleton<DataManager>.Instance.SaveTreasureData();

                    UpdateLiveData();
                    UpdateLevelStat();

                    AnalyticsManager.PurchaseTreasure(data.id);
                    AnalyticsManager.UseDia(data.MetaData.priceJewel, AnalyticsManager.DIA_CAT_USE.TREASURE);
                }
            }
            else
            {
                // When diamonds are short, a second popup offers to open the shop's diamond tab.
                var lackTitle = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                var lackMsg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_DIA);
                var lackYesBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
                var lackNoBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
                MessagePop.ShowPopup(lackTitle, lackMsg, lackYesBtn, () =>
                {
                    GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
                    UIShopContent.Instance.ShowDiaTab();
                }, lackNoBtn);
            }
        }, noBtn);
    }

    protected void Update()
    {
        // The row redraws only after Data has been assigned.
        if (data != null)
        {
            UpdateLiveData();
            UpdateLevelStat();
        }
    }

    private void UpdateData(TreasureLiveData data)
    {
        this.data = data;

        // SetNativeSize resizes the image to the pixel size of the loaded sprite.
        thumbImage.sprite = ImageLoader.LoadTreasureIcon(this.data.MetaData.id);
        thumbImage.SetNativeSize();

        star.SetStar(this.data.MetaData.grade);

        buyPriceText.text = this.data.MetaData.priceJewel.ToString("n0");
        maxLvBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_MAX_LEVEL);

        UpdateLiveData();
        UpdateLevelStat();
    }

    private void UpdateLiveData()
    {
        // Korean text is used for Language.KR and English text for every other language.
        nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? data.MetaData.nameK : data.MetaData.nameE;

        // The three buttons are mutually exclusive: level 0 shows buy, levels from 1 to one below
        // maxLevel show upgrade, and maxLevel or higher shows the max-level label.
        buyBtn.SetActive(data.level == 0);

        upgradeBtn.SetActive(data.level > 0 && data.level < data.MetaData.maxLevel);

        maxLvBtn.SetActive(data.level >= data.MetaData.maxLevel);

        // Any level above 0 reads prices[0] and prices[1], so every owned treasure, including one
        // at max level, needs at least two gem types with a positive cost.
        if (data.level > 0)
        {
            var prices = GetPrices();
            bool enable = true;
            foreach (var info in prices)
            {
                if (info.amount > GameObjectSingleton<DataManager>.Instance.UserData.GetGemAmount(info.gem))
                {
                    enable = false;
                    break;
                }
            }

            // The disabled overlay shows when any listed cost exceeds the player's amount of that
            // gem.
            upgradeBtnDisabled.enabled = !enable;
            upgrade1Icon.sprite = ImageLoader.LoadGemIcon(prices[0].gem, true);
            upgrade2Icon.sprite = ImageLoader.LoadGemIcon(prices[1].gem, true);
            upgradePrice1Text.text = prices[0].amount.ToString("n0");
            upgradePrice2Text.text = prices[1].amount.ToString("n0");
        }
        else
        {
            buyText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_PURCHASE);
        }
    }

    private void UpdateLevelStat()
    {
        // incValue is shown as a percentage, so 0.05 becomes +5%.
        upgradeAmountText.text = "+" + (data.MetaData.incValue * 100f) + "%";

        // An unowned treasure shows no level; an owned one shows a label such as LV 12.
        levelText.text = data.level == 0 ? string.Empty : "LV " + data.level.ToString("n0");

        var desc = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? data.MetaData.infoK : data.MetaData.infoE;
        // The localized description is a format string whose {0} placeholder receives the effect
        // value from GetValueStr.
        descText.text = string.Format(desc, GetValueStr());
    }

    /// <summary>
    /// Gems are added in the order Emerald, Aquamarine, Amethyst, Topaz, Ruby, skipping zero or
    /// negative costs. With costs of 0, 50, 0, 20 and 0, the list is Aquamarine 50 then Topaz 20,
    /// which fill the first and second price slots.
    /// </summary>
    private List<GemInfo> GetPrices()
    {
        var list = new List<GemInfo>();

        if (data.CostEmerald > 0)
        {
            list.Add(new GemInfo(Gem.Emerald, data.CostEmerald));
        }

        if (data.CostAquamarine > 0)
        {
            list.Add(new GemInfo(Gem.Aquamarine, data.CostAquamarine));
        }

        if (data.CostAmethyst > 0)
        {
            list.Add(new GemInfo(Gem.Amethyst, data.CostAmethyst));
        }

        if (data.CostTopaz > 0)
        {
            list.Add(new GemInfo(Gem.Topaz, data.CostTopaz));
        }

        if (data.CostRuby > 0)
        {
            list.Add(new GemInfo(Gem.Ruby, data.CostRuby));
        }

        return list;
    }

    /// <summary>
    /// Picks the first stat, in a fixed order, whose base value in the metadata is positive, so
    /// only that one stat appears in the text. At level 0 it shows the base value; otherwise it
    /// shows the current value from the live data. Either way the value is multiplied by 100 to
    /// read as a percentage, so an atk of 0.1 gives "10". Returns an empty string when no listed
    /// stat is positive.
    /// </summary>
    private string GetValueStr()
    {
        if (data.MetaData.atk > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.atk * 100f).ToString();
            }
            else
            {
                return (data.Atk * 100f).ToString();
            }
        }

        else if (data.MetaData.def > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.def * 100f).ToString();
            }
            else
            {
                return (data.Def * 100f).ToString();
            }
        }

        else if (data.MetaData.attackSpeedI > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.attackSpeedI * 100f).ToString();
            }
            else
            {
                return (data.AttackSpeedI * 100f).ToString();
            }
        }
        else if (data.MetaData.chestReward > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.chestReward * 100f).ToString();
            }
            else
            {
                return (data.ChestReward * 100f).ToString();
            }
        }

        else if (data.MetaData.portalReward > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.portalReward * 100f).ToString();
            }
            else
            {
                return (data.PortalReward * 100f).ToString();
            }
        }
        else if (data.MetaData.heroRecruitD > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.heroRecruitD * 100f).ToString();
            }
            else
            {
                return (data.HeroRecruitD * 100f).ToString();
            }
        }
        else if (data.MetaData.heroUpD > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.heroUpD * 100f).ToString();
            }
            else
            {
                return (data.HeroUpD * 100f).ToString();
            }
        }
        else if (data.MetaData.offlineReward > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.offlineReward * 100f).ToString();
            }
            else
            {
                return (data.OfflineReward * 100f).ToString();
            }
        }
        else if (data.MetaData.rebirthKey > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.rebirthKey * 100f).ToString();
            }
            else
            {
                return (data.RebirthKey * 100f).ToString();
            }
        }
        else if (data.MetaData.rebirthPoint > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.rebirthPoint * 100f).ToString();
            }
            else
            {
                return (data.RebirthPoint * 100f).ToString();
            }
        }
        else if (data.MetaData.questTimeD > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.questTimeD * 100f).ToString();
            }
            else
            {
                return (data.QuestTimeD * 100f).ToString();
            }
        }
        else if (data.MetaData.questUpD > 0)
        {
            if (data.level == 0)
            {
                return (data.MetaData.questUpD * 100f).ToString();
            }
            else
            {
                return (data.QuestUpD * 100f).ToString();
            }
        }

        return string.Empty;
    }
}
