/*
 * Builds the training screen. UITrainingContent takes DataManager's training list, sorts it by
 * MetaData.order, and fills a UEListContainer whenever the panel is enabled or refreshed. Each
 * UITrainingItem shows one training's name, level and effect text. On click it spends dia through
 * DataManager to raise the level, saves, and redraws. When dia runs short it offers to open the
 * shop's dia tab through UIShopContent.Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UITrainingItem : UEListComponent
{
    [SerializeField]
    Image thumbImage;
    [SerializeField]
    Text nameText;
    [SerializeField]
    Text levelText;
    [SerializeField]
    Text descText;
    [SerializeField]
    Text upgradeAmountText;
    [SerializeField]
    Text upgradePriceText;
    [SerializeField]
    Text maxLvBtnText;
    [SerializeField]
    GameObject maxLvButton;
    [SerializeField]
    GameObject upgradeButton;

    TrainingLiveData data;
    /// <summary>
    /// Assigning data stores it and redraws the icon and all texts through UpdateData.
    /// </summary>
    public TrainingLiveData Data { get { return data; } set { UpdateData(value); } }

    /// <summary>
    /// At max level only the disabled sound plays. Otherwise user data is saved with the dia
    /// already spent, then LevelUp runs and training data is saved. PriceJewel is logged before
    /// LevelUp, so the analytics record the price actually paid.
    /// </summary>
    public void OnClickTraining()
    {
        if (data.level >= data.MetaData.maxLevel)
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
            return;
        }
        
        AudioManager.PlaySFX(SFX_UI.button_click);

        if (GameObjectSingleton<DataManager>.Instance.UserData.dia >= data.PriceJewel)
        {
            if (GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia(data.PriceJewel))
            {
                GameObjectSingleton<DataManager>.Instance.SaveUserData();
                AnalyticsManager.UseDia(data.PriceJewel, AnalyticsManager.DIA_CAT_USE.TRAINING);
                data.LevelUp();
                GameObjectSingleton<DataManager>.Instance.SaveTrainingData();

                UpdateLiveData();
                UpdateLevelStat();

                AnalyticsManager.Training(data.metaId, data.level);
            }
        }
        else
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_DIA);
            string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
            string cancel = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);

            // Yes forces the shop tab open and switches it to the dia tab; No only closes the
            // popup.
            MessagePop.ShowPopup(title, message, confirm, () =>
            {
                GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
                UIShopContent.Instance.ShowDiaTab();
            }, cancel, null);
        }
    }

    void UpdateData(TrainingLiveData data)
    {
        this.data = data;
        this.thumbImage.sprite = ImageLoader.LoadTrainingIcon(this.data.MetaData.id);
        this.thumbImage.SetNativeSize();

        UpdateLiveData();
        UpdateLevelStat();
    }

    void UpdateLiveData()
    {
        this.nameText.text = (Language.KR == GameObjectSingleton<GameManager>.Instance.Language) ? data.MetaData.nameK : data.MetaData.nameE;
        this.upgradePriceText.text = data.PriceJewel.ToString("n0");
        this.maxLvBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_MAX_LEVEL);

        // The two buttons are complementary: exactly one is active, depending on whether the level
        // has reached maxLevel.
        this.upgradeButton.SetActive(data.level < data.MetaData.maxLevel);
        this.maxLvButton.SetActive(data.level >= data.MetaData.maxLevel);
    }

    /// <summary>
    /// At level 0 there is no level label, and the description uses the start value sValue in gray.
    /// Once trained, it uses CurValue in white. Percentage values are scaled by 100, so an incValue
    /// of 0.05 shows "+5%". Minute values show one decimal, so 1.5 gives "+1.5" followed by the
    /// localized minute word.
    /// </summary>
    void UpdateLevelStat()
    {
        this.levelText.text = (this.data.level == 0) ? string.Empty : "LV " + this.data.level.ToString("n0");

        string formatText = (Language.KR == GameObjectSingleton<GameManager>.Instance.Language) ? this.data.MetaData.infoK : this.data.MetaData.infoE;

        if (this.data.MetaData.valueType == TrainingValueType.PERCENTAGE)
        {
            this.upgradeAmountText.text = "+" + (this.data.MetaData.incValue * 100f) + "%";
            this.descText.text = string.Format(formatText, (this.data.level == 0) ? (this.data.MetaData.sValue * 100f).ToString() : (this.data.CurValue * 100f).ToString());
        }
        else if (this.data.MetaData.valueType == TrainingValueType.MINUTE)
        {
            this.upgradeAmountText.text = "+" + this.data.MetaData.incValue.ToString("0.0") + GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_MINUTE);
            this.descText.text = string.Format(formatText, (this.data.level == 0) ? this.data.MetaData.sValue.ToString("0.0") : this.data.CurValue.ToString("0.0"));
        }

        this.descText.color = (this.data.level == 0) ? Color.gray : Color.white;
    }
}

public class UITrainingContent : TabContent
{
    [SerializeField]
    ScrollRect scrollRect;
    [SerializeField]
    GameObject itemPrefab;
    List<TrainingLiveData> dataList;

    public override void UpdateLocalizeText()
    {
    }

    public override void Refresh()
    {
        InitList();
    }

    protected void OnEnable()
    {
        InitList();
    }

    /// <summary>
    /// dataList is DataManager's own list, so Sort reorders it in place. The list callback then
    /// binds item i to element i of that sorted order.
    /// </summary>
    void InitList()
    {
        dataList = GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas;
        dataList.Sort((TrainingLiveData d1, TrainingLiveData d2)=> { return d1.MetaData.order.CompareTo(d2.MetaData.order); });

        UEListContainer container = scrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (container == null)
        {
            container = scrollRect.content.gameObject.AddComponent<UEListContainer>();
        }
        container.ClearList();
        container.InitListData(itemPrefab, dataList.Count, 1, 10, scrollRect, (index, item) =>
        {
            (item as UITrainingItem).Data = dataList[index];
        });
    }
}
