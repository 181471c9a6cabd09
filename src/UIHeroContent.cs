/*
 * Drives the hero tab, which has two sub-tabs: one lists heroes in battle plus open and
 * purchasable slots, the other lists resting heroes. Both lists are rebuilt from DataManager's
 * roster into list containers, and selectedTab decides which sub-tab is visible. Other panels
 * reach this one through the static Instance to refresh lists, open the detail or advancement
 * panels, or jump to the shop. Enabling the tab rebuilds both lists, and disabling it hides the
 * detail and advancement panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHeroContent : TabContent
{
    /// <summary>
    /// Set in Awake, so it is null until this object has awoken.
    /// </summary>
    private static UIHeroContent instance;

    [SerializeField] private Localize battleTabLocalizeText;
    [SerializeField] private Localize allTabLocalizeText;
    [SerializeField] private Localize heroRecuitLocalizeText;
    
    [SerializeField] private Text battleTabEnableText;
    [SerializeField] private Text battleTabDisableText;
    [SerializeField] private Text allTabEnableText;
    [SerializeField] private Text allTabDisableText;
    [SerializeField] private Text heroRecuitBtnText;

    [SerializeField] private UETabButton battleTabBtn;
    [SerializeField] private UETabButton allTabBtn;

    [SerializeField] private GameObject battleTab;
    [SerializeField] private GameObject allTab;

    [SerializeField] private ScrollRect battleListScrollRect;
    [SerializeField] private ScrollRect allListScrollRect;

    [SerializeField] private GameObject battleListItemPrefab;
    [SerializeField] private GameObject allListItemPrefab;

    [SerializeField] private UIHeroDetail heroDetail;
    [SerializeField] private UIHeroAdvancement heroAdvancement;

    private List<HeroLiveData> battleDataList;
    private List<HeroLiveData> restDataList;

    /// <summary>
    /// 0 is the battle sub-tab and 1 the resting-hero sub-tab. These values must match the tab
    /// buttons' Index values for UpdateTab to select the right one.
    /// </summary>
    private int selectedTab = 0;

    public static UIHeroContent Instance
    {
        get
        {
            return instance;
        }
    }
    
    public void ShowHeroDetail(HeroLiveData data)
    {
        heroDetail.ShowDetail(data);
    }

    public void RefreshBattleList()
    {
        InitBattleList();
    }

    public void RefreshRestList()
    {
        InitRestList();
    }
    

    /// <summary>
    /// Rebuilds only the list of the selected sub-tab.
    /// </summary>
    public void RefreshList()
    {
        if(selectedTab == 0)
        {
            InitBattleList();
        }
        else if(selectedTab == 1)
        {
            InitRestList();
        }
    }


    public void OnClickTab(int tabIndex)
    {
        // Clicking the tab that is already selected does nothing. Otherwise the tab switches and
        // only its own list is rebuilt.
        if (selectedTab != tabIndex)
        {
            selectedTab = tabIndex;
            UpdateTab();

            if (selectedTab == 0)
            {
                InitBattleList();
            }
            else if (selectedTab == 1)
            {
                InitRestList();
            }
        }
    }

    /// <summary>
    /// Switches to the resting-hero tab without rebuilding its list.
    /// </summary>
    public void ShowAllTab()
    {
        if (selectedTab != 1)
        {
            selectedTab = 1;

            UpdateTab();
        }
    }

    public void MoveToHeroShop()
    {
        GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);

        UIShopContent.Instance.ShowHeroTab();
    }

    public override void UpdateLocalizeText()
    {
        battleTabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(battleTabLocalizeText);
        battleTabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(battleTabLocalizeText);
        allTabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(allTabLocalizeText);
        allTabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(allTabLocalizeText);
        heroRecuitBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(heroRecuitLocalizeText);

        heroDetail.UpdateLocalizeText();
        // Child panels relabel themselves; the advancement panel does so only while it is open.
        heroAdvancement.UpdateLocalizeText();
    }

    public override void Refresh()
    {
        UpdateTab();
        InitBattleList();
        InitRestList();
    }

    public void ShowAdvancement(HeroLiveData data)
    {
        // 재료 선택 보여주기
        heroAdvancement.ShowAdvancement(data);
    }

    public void HideDetail()
    {
        heroDetail.gameObject.SetActive(false);
    }

    protected void Awake()
    {
        instance = this;
    }

    protected void OnEnable()
    {
        UpdateTab();
        InitBattleList();
        InitRestList();
    }

    protected void OnDisable()
    {
        // Leaving the tab closes any open detail or advancement panel.
        heroDetail.gameObject.SetActive(false);
        heroAdvancement.gameObject.SetActive(false);
    }

    private void UpdateTab()
    {
        // A button is selected when its Index equals selectedTab, and each tab's content is shown
        // only while its button is selected.
        battleTabBtn.SetSelected(battleTabBtn.Index == selectedTab);
        allTabBtn.SetSelected(allTabBtn.Index == selectedTab);

        battleTab.SetActive(battleTabBtn.IsSelected);
        allTab.SetActive(allTabBtn.IsSelected);
    }

    private void InitBattleList()
    {
        // Without the DataManager singleton, the list is left as it is.
        if (GameObjectSingleton<DataManager>.Instance == null) { return; }

        // 실전에 나와있는 동료들 세팅
        battleDataList = GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.FindAll((hero) => { return hero.state == HeroState.LIVE; });
        // Order: higher star first, then higher forced level, then higher level.
        battleDataList.Sort((d1, d2) =>
        {
            if(d1.MetaData.star == d2.MetaData.star) {
                if(d1.forcedLevel == d2.forcedLevel)
                {
                    return d2.level.CompareTo(d1.level);
                }
                else
                {
                    return d2.forcedLevel.CompareTo(d1.forcedLevel);
                }
            }
            else
            {
                return d2.MetaData.star.CompareTo(d1.MetaData.star);
            }
        });

        // Reuses the container on the scroll content, adding one the first time.
        UEListContainer container = battleListScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (container == null)
        {
            container = battleListScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }

        // While below MAX_HERO_SLOT, one extra row is added for buying the next slot, e.g. 3 owned
        // slots give 4 rows. At the maximum, only owned slots show.
        int size = GameObjectSingleton<DataManager>.Instance.UserData.heroSlotCount;
        if(size < IntValue.MAX_HERO_SLOT)
        {
            ++size;
        }
        container.ClearList();
        container.InitListData(battleListItemPrefab, size, 1, 10f, battleListScrollRect, delegate(int index, UEListComponent item)
        {
            // The first rows hold LIVE heroes in sorted order. Remaining owned slots show as empty
            // with price 0, and the extra row takes its price from HERO_SLOT_PRICE at its own
            // index.
            if (index < battleDataList.Count)
            {
                (item as UIHeroItem).Data = battleDataList[index];
            }
            else
            {
                if (index < GameObjectSingleton<DataManager>.Instance.UserData.heroSlotCount) { (item as UIHeroItem).Price = 0; }
                else { (item as UIHeroItem).Price = Price.HERO_SLOT_PRICE[index]; }
            }
        });
    }

    private void InitRestList()
    {
        if (GameObjectSingleton<DataManager>.Instance == null) { return; }

        // 쉬고 있는 동료들 세팅
        restDataList = GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.FindAll((hero) => { return hero.state == HeroState.NONE; });
        // Same order as the battle list: star, then forced level, then level, all descending.
        restDataList.Sort((d1, d2) =>
        {
            if (d1.state == d2.state)
            {
                if (d1.MetaData.star == d2.MetaData.star)
                {
                    if (d1.forcedLevel == d2.forcedLevel)
                    {
                        return d2.level.CompareTo(d1.level);
                    }
                    else
                    {
                        return d2.forcedLevel.CompareTo(d1.forcedLevel);
                    }
                }
                else
                {
                    return d2.MetaData.star.CompareTo(d1.MetaData.star);
                }
            }
            else
            {
                return d1.state.CompareTo(d2.state);
            }
        });

        UEListContainer container = allListScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (container == null)
        {
            container = allListScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }
        container.ClearList();
        // One row per resting hero, each bound to the entry at its index.
        container.InitListData(allListItemPrefab, restDataList.Count, 1, 10f, allListScrollRect, delegate (int index, UEListComponent item)
        {
            (item as UIHeroAllItem).Data = restDataList[index];
        });
    }
}
