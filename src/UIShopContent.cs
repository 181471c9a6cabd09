/*
 * Drives the shop screen, which has four tabs (buff, package, hero, dia) and the package slots
 * shown in the package tab. UIShopContent first waits for GameManager.DataLoaded. It then fills
 * every tab by giving each slot the metadata record whose id equals the slot's enum value, and
 * builds the hero list from DataManager.ShopHeroList. selectedTab is the shared state: 0 is buff,
 * 1 package, 2 hero and 3 dia, matched against each tab button's Index. A package purchase goes
 * through PurchaseManager.BuyItem (skipped in the editor). A coroutine then grants rewards, sets
 * the purchased flag and saves, shows its popups one after another, and calls Init again so the
 * buttons match the new state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One package slot in the package tab. The buttons it shows depend on the product id in its
/// PackageShopData.
/// </summary>
public class UIPackageShopItem : UEListComponent
{
    /// <summary>
    /// Set per slot in the Inspector. UIShopContent.InitPackageList casts it to int to find the
    /// PackageShopData with the same id.
    /// </summary>
    public PackageShopID packageShopID;

    [SerializeField]
    Text nameText;
    [SerializeField]
    Image imageKR;
    [SerializeField]
    Image imageEN;
    [SerializeField]
    Text contentText;
    [SerializeField]
    Text priceButtonText;
    [SerializeField]
    Text buyButtonText;
    [SerializeField]
    Text doneButtonText;
    [SerializeField]
    Text showButtonText;
    [SerializeField]
    GameObject priceButton;
    [SerializeField]
    GameObject buyButton;
    [SerializeField]
    GameObject doneButton;
    [SerializeField]
    GameObject moveButton;


    PackageShopData packageShopData;
    /// <summary>
    /// Assigning data calls Init at once, so the slot redraws as soon as UIShopContent hands it a
    /// record. Init reads the record's fields directly, so the value must not be null.
    /// </summary>
    public PackageShopData PackageShopData { get { return packageShopData; } set { packageShopData = value; Init(); } }

    /// <summary>
    /// Branches on packageShopData.productId, not on the packageShopID field. Any other product id
    /// plays only the click sound.
    /// </summary>
    public void OnClickBuy()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);

        if (this.packageShopData.productId == PackageShopID.speical_package_01)
        {
            PurchaseSpeicalPackage01();
        }
        else if (this.packageShopData.productId == PackageShopID.chest_package_01)
        {
            PurchaseChestPackage01();
        }
        else if(this.packageShopData.productId == PackageShopID.growth_package_01)
        {
            ShowGrowthPackage01();
        }
        else if(this.packageShopData.productId == PackageShopID.growth_package_02)
        {
            ShowGrowthPackage02();
        }
    }

    /// <summary>
    /// Runs only once data has been assigned. Because the localized labels and the KR/EN image are
    /// refreshed every frame, a language change shows without calling Init again.
    /// </summary>
    protected void Update()
    {
        if(packageShopData != null)
        {
            UpdateData();
        }
    }

    /// <summary>
    /// Picks which buttons are visible. For the special and chest packages, priceButton shows the
    /// store price while the package is unpurchased, and all four buttons are hidden after
    /// purchase. For the growth packages, buyButton shows before purchase and moveButton after.
    /// Init never turns doneButton on.
    /// </summary>
    void Init()
    {
        // Korean uses nameK; every other language falls back to nameE.
        nameText.text = (Language.KR == GameObjectSingleton<GameManager>.Instance.Language) ? packageShopData.nameK : packageShopData.nameE;
        if (this.packageShopData.productId == PackageShopID.speical_package_01)
        {
            buyButton.SetActive(false);
            moveButton.SetActive(false);
            priceButton.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.purchased);
            doneButton.SetActive(false);
            priceButtonText.text = GameObjectSingleton<PurchaseManager>.Instance.GetProductPrice(GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.productId);
        }
        else if (this.packageShopData.productId == PackageShopID.chest_package_01)
        {
            buyButton.SetActive(false);
            moveButton.SetActive(false);
            priceButton.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.purchased);
            doneButton.SetActive(false);
            priceButtonText.text = GameObjectSingleton<PurchaseManager>.Instance.GetProductPrice(GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.productId);
        }
        else if(this.packageShopData.productId == PackageShopID.growth_package_01)
        {
            priceButton.SetActive(false);
            doneButton.SetActive(false);
            buyButton.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.purchased);
            moveButton.SetActive(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.purchased);
        }
        else if(this.packageShopData.productId == PackageShopID.growth_package_02)
        {
            priceButton.SetActive(false);
            doneButton.SetActive(false);
            buyButton.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.purchased);
            moveButton.SetActive(GameObjectSingleton<DataManager>.Instance.UserData.growthPackage02.purchased);
        }
    }

    /// <summary>
    /// In the editor the store call is skipped and the reward coroutine starts directly, so the
    /// reward flow runs without a real purchase.
    /// </summary>
    void PurchaseSpeicalPackage01()
    {
        if (Application.isEditor)
        {
            StartCoroutine(PostPurchaseSpeicalPackage01());
            return;
        }

        // On success the reward coroutine runs on this component. On failure only a notice is
        // shown, and nothing is granted or saved.
        GameObjectSingleton<PurchaseManager>.Instance.BuyItem(GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.productId, (success) =>
        {
            if (success)
            {
                StartCoroutine(PostPurchaseSpeicalPackage01());
            }
            else
            {
                string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_PURCHASE);
                string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(title, message, confirm, null, null, null);
            }
        });
    }

    /// <summary>
    /// Rewards are granted, the flag is set and local data is saved before any popup opens, so the
    /// purchase is recorded even if a popup is never closed. Each popup is awaited in turn, then
    /// the cloud save runs and Init hides the price button.
    /// </summary>
    IEnumerator PostPurchaseSpeicalPackage01()
    {
        GameObjectSingleton<DataManager>.Instance.UserData.AddDia(GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.dia);
        GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.purchased = true;

        GameObjectSingleton<DataManager>.Instance.SaveUserData();
        AnalyticsManager.GetDia(GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.dia, AnalyticsManager.DIA_CAT_PAID.SPECIAL_1);

        // The id is lastHeroId's value before the increment, and the stored counter then goes up
        // by one. For example, a counter of 41 gives this hero id 41 and leaves the counter at 42.
        HeroLiveData liveData = (new HeroLiveData(GameObjectSingleton<DataManager>.Instance.UserData.lastHeroId++, GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.hero))
                              .SetState(HeroState.NONE);


        // Both lookups match on the new hero's metaId through List.Find, which yields null when no
        // entry has that id.
        liveData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(data => data.id == liveData.metaId));
        liveData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(data => data.id == liveData.metaId));

        GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Add(liveData);
        GameObjectSingleton<DataManager>.Instance.SaveHeroData();

        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_SUCCESS_PURCHASE);
            string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            var pop = MessagePop.ShowPopup(title, message, confirm, null, null, null);
            // Suspends the coroutine until this popup reports CompleteHide, so the next popup
            // opens only after this one has fully closed.
            yield return new WaitUntil(() => pop.CompleteHide);
        }

        // The dia popup appears only when the package grants dia. For example, dia 0 goes straight
        // to the hero step.
        if (GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.dia > 0)
        {
            AudioManager.PlaySFX(SFX_UI.sfx_get_dia);

            string message = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_DIA_PURCHASE), GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.dia);
            string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);

            var pop = ImageMessagePop.ShowPopup(ImageMessagePopType.DIA_M, title, message, confirm, null, null, null);
            yield return new WaitUntil(() => pop.CompleteHide);
        }

        // The hero popup and MissionManager.NewHero run only when the package names a hero id
        // above zero. The coroutine waits for that popup before the cloud save.
        if(GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.hero > 0)
        {
            var pop = HeroPop.ShowPopup(liveData, HeroPopType.NEW);
            GameObjectSingleton<MissionManager>.Instance.NewHero();

            yield return new WaitUntil(() => pop.CompleteHide);
        }

        // The cloud save waits until every popup has closed. Init then sees purchased as true and
        // hides priceButton.
        GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(false, null);
        Init();
    }

    /// <summary>
    /// Same purchase path as the special package but with the chestUpgrade product. Failure shows
    /// the same notice and grants nothing.
    /// </summary>
    void PurchaseChestPackage01()
    {
        if (Application.isEditor)
        {
            StartCoroutine(PostPurchaseChestPackage01());
            return;
        }

        GameObjectSingleton<PurchaseManager>.Instance.BuyItem(GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.productId, (success) =>
        {
            if (success)
            {
                StartCoroutine(PostPurchaseChestPackage01());
            }
            else
            {
                string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FAIL_PURCHASE);
                string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(title, message, confirm, null, null, null);
            }
        });
    }

    /// <summary>
    /// Follows the special-package reward order without the hero step. It adds the dia, flags the
    /// purchase, saves, logs it under CHEST_UP, runs the success and dia popups, then does the
    /// cloud save and Init.
    /// </summary>
    IEnumerator PostPurchaseChestPackage01()
    {
        GameObjectSingleton<DataManager>.Instance.UserData.AddDia(GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.dia);
        GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.purchased = true;

        GameObjectSingleton<DataManager>.Instance.SaveUserData();
        AnalyticsManager.GetDia(GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.dia, AnalyticsManager.DIA_CAT_PAID.CHEST_UP);

        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_SUCCESS_PURCHASE);
            string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            var pop = MessagePop.ShowPopup(title, message, confirm, null, null, null);
            yield return new WaitUntil(() => pop.CompleteHide);
        }

        if (GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.dia > 0)
        {
            AudioManager.PlaySFX(SFX_UI.sfx_get_dia);

            string message = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GET_DIA_PURCHASE), GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.dia);
            string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);

            var pop = ImageMessagePop.ShowPopup(ImageMessagePopType.DIA_M, title, message, confirm, null, null, null);
            yield return new WaitUntil(() => pop.CompleteHide);
        }

        GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(false, null);
        Init();
    }
    
    /// <summary>
    /// Growth package 01 is not bought from this button; it only opens GrowthPackagePop.
    /// </summary>
    void ShowGrowthPackage01()
    {
        GrowthPackagePop.ShowPopup();
    }

    /// <summary>
    /// Growth package 02 opens only after package 01 has been purchased. Until then a condition
    /// notice is shown instead.
    /// </summary>
    void ShowGrowthPackage02()
    {
        if(!GameObjectSingleton<DataManager>.Instance.UserData.growthPackage01.purchased)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GROWTH_PACK_2_COND);
            string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, message, confirm, null, null, null);
            return;
        }

        GrowthPackageExPop.ShowPopup();
    }

    /// <summary>
    /// Enables imageKR only for Korean and imageEN only for English; any other language leaves both
    /// disabled.
    /// </summary>
    void UpdateData()
    {
        imageKR.enabled = GameObjectSingleton<GameManager>.Instance.Language == Language.KR;
        imageEN.enabled = GameObjectSingleton<GameManager>.Instance.Language == Language.EN;
        
        buyButtonText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_BUY);
        showButtonText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_SHOW);
        doneButtonText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_DONE);
    }
}

/// <summary>
/// Owns tab switching and list building for the shop. Other screens reach it through the static
/// Instance to jump to the dia tab.
/// </summary>
public class UIShopContent : TabContent
{
    /// <summary>
    /// Assigned in Awake, so Instance is null until this component has awoken. If several instances
    /// exist, the last one to wake wins.
    /// </summary>
    static UIShopContent instance;
    public static UIShopContent Instance { get { return instance; } }

    [SerializeField]
    UETabButton buffTabBtn;
    [SerializeField]
    UETabButton packageTabBtn;
    [SerializeField]
    UETabButton heroTabBtn;
    [SerializeField]
    UETabButton diaTabBtn;
    [SerializeField]
    GameObject buffTab;
    [SerializeField]
    GameObject packageTab;
    [SerializeField]
    GameObject heroTab;
    [SerializeField]
    GameObject diaTab;
    [SerializeField]
    List<UIBuffShopItem> buffShopItems;
    [SerializeField]
    List<UIPackageShopItem> packageShopItems;
    [SerializeField]
    List<UIDiaShopItem> diaShopItems;

    [SerializeField]
    ScrollRect heroShopScrollRect;
    [SerializeField]
    GameObject heroShopItemPrefab;
    [SerializeField]
    Text reaminTimeText;
    [SerializeField]
    Text refreshPriceText;

    [SerializeField]
    Text shop01TabEnableText;
    [SerializeField]
    Text shop01TabDisableText;
    [SerializeField]
    Text shop02TabEnableText;
    [SerializeField]
    Text shop02TabDisableText;
    [SerializeField]
    Text shop03TabEnableText;
    [SerializeField]
    Text shop03TabDisableText;
    [SerializeField]
    Text shop04TabEnableText;
    [SerializeField]
    Text shop04TabDisableText;

    [SerializeField]
    GameObject shopEventObj;

    /// <summary>
    /// Starts at 0, so the buff tab is selected first. UpdateTab works only if the tab buttons'
    /// Index values match these numbers.
    /// </summary>
    int selectedTab = 0;

    /// <summary>
    /// Each tab's enabled and disabled labels get the same localized text.
    /// </summary>
    public override void UpdateLocalizeText()
    {
        shop01TabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SHOP_TAB_BUFF);
        shop01TabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SHOP_TAB_BUFF);
        
        shop02TabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SHOP_TAB_PACKAGE);
        shop02TabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SHOP_TAB_PACKAGE);
        
        shop03TabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SHOP_TAB_HERO);
        shop03TabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SHOP_TAB_HERO);
        
        shop04TabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SHOP_TAB_DIA);
        shop04TabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SHOP_TAB_DIA);
    }

    /// <summary>
    /// Rebuilds all four lists whichever tab is selected, after first syncing the tab visibility.
    /// </summary>
    public override void Refresh()
    {
        UpdateTab();
        RefreshBuffList();
        RefreshPackageList();
        RefreshDiaList();
        RefreshHeroList();
    }

    public void RefreshBuffList()
	{
        InitBuffList();
	}

    public void RefreshPackageList()
    {
        InitPackageList();
    }

    public void RefreshDiaList()
    {
        InitDiaList();
    }

    public void RefreshHeroList()
	{
        InitHeroList();
	}

    /// <summary>
    /// Rebuilds only the selected tab's list; a selectedTab outside 0 to 3 does nothing.
    /// </summary>
    public void RefreshList()
	{
        if(selectedTab == 0)
		{
            InitBuffList();
		}
        else if(selectedTab == 1)
        {
            InitPackageList();
        }
        else if(selectedTab == 2)
		{
            InitHeroList();
		}
        else if(selectedTab == 3)
		{
            InitDiaList();
		}
	}

	/// <summary>
	/// Clicking the tab that is already selected does nothing. Opening the dia tab calls
	/// NetworkManager.CheckConfig before the dia list is rebuilt.
	/// </summary>
	public void OnClickTab(int tabIndex)
    {
        if (selectedTab != tabIndex)
        {
            selectedTab = tabIndex;

            UpdateTab();

            if(selectedTab == 0)
			{
                InitBuffList();
			}
            else if(selectedTab == 1)
            {
                InitPackageList();
            }
            else if(selectedTab == 2)
			{
                InitHeroList();
            }
            else if (selectedTab == 3)
            {
                GameObjectSingleton<NetworkManager>.Instance.CheckConfig();
                InitDiaList();
            }
        }
    }

    /// <summary>
    /// Unlike OnClickTab, the Show methods only switch the visible panel and rebuild no list, so
    /// the panel shows whatever its last Init loaded.
    /// </summary>
    public void ShowPackageTab()
	{
		if(selectedTab != 1)
		{
            selectedTab = 1;

            UpdateTab();
		}
	}

    public void ShowDiaTab()
    {
        if (selectedTab != 3)
        {
            selectedTab = 3;

            UpdateTab();

            GameObjectSingleton<NetworkManager>.Instance.CheckConfig();
        }
    }

	public void ShowHeroTab()
	{
        if (selectedTab != 2)
        {
            selectedTab = 2;

            UpdateTab();
        }
	}

    /// <summary>
    /// Reads recruit_price from config as an int each time. If dia covers it and PurchaseUsingDia
    /// returns true, the hero list is regenerated and redrawn and the spend is logged; a false
    /// return does nothing. For example, with a price of 50 and dia 30, a Yes/No popup appears, and
    /// Yes opens the shop's dia tab.
    /// </summary>
    public void OnClickRefresh()
    {
        if(GameObjectSingleton<DataManager>.Instance.UserData.dia >= (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.recruit_price).value)
        {
            if(GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia((int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.recruit_price).value))
            {
                GameObjectSingleton<DataManager>.Instance.ReFreshShopHeroList();
                InitHeroList();
                AnalyticsManager.UseDia((int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.recruit_price).value, AnalyticsManager.DIA_CAT_USE.NEW_HERO_REFRESH);
            }
        }
        else
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_DIA);
            string confirm = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
            string cancel = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);

            MessagePop.ShowPopup(title, message, confirm, () =>
            {
                GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
                UIShopContent.Instance.ShowDiaTab();
            }, cancel, null);
        }
    }

    protected void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Start is a coroutine, so the tab and list setup waits until GameManager reports DataLoaded;
    /// the lists read MetaDataLoader and DataManager. refreshPriceText is set only here.
    /// </summary>
    protected IEnumerator Start()
    {
        yield return new WaitUntil(()=>GameObjectSingleton<GameManager>.Instance.DataLoaded);

        UpdateTab();
        InitBuffList();
        InitPackageList();
        InitHeroList();
        InitDiaList();
        
        refreshPriceText.text = ((int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.recruit_price).value).ToString();
    }

    /// <summary>
    /// Shows the time left on the hero list every frame and regenerates the list once its end time
    /// has passed. With no ShopHeroList the label is blanked.
    /// </summary>
    protected void Update()
    {
        if(GameObjectSingleton<DataManager>.Instance.ShopHeroList != null)
        {
            string str = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_REFRESH_LEFT_TIME);
            // The difference between endTime and now is in ticks; TotalSeconds converts it to
            // seconds, and the cast to long drops the fraction.
            long leftTime = (long)TimeSpan.FromTicks(GameObjectSingleton<DataManager>.Instance.ShopHeroList.endTime - GameManager.Now.Ticks).TotalSeconds;
            // Splits the seconds into minutes and seconds. For example, 754 gives 12 and 34, shown
            // as "12:34".
            int min = (int)(leftTime / 60);
            int sec = (int)(leftTime % 60);
            reaminTimeText.text = str + " " + min.ToString("00") + ":" + sec.ToString("00");

            // Checked after the label is written. When the list has expired it is regenerated and
            // redrawn in the same frame.
            if(GameObjectSingleton<DataManager>.Instance.ShopHeroList.endTime < GameManager.Now.Ticks)
            {
                GameObjectSingleton<DataManager>.Instance.ReFreshShopHeroList();
                InitHeroList();
            }
        }
        else
        {
            reaminTimeText.text = string.Empty;
        }
    }

    /// <summary>
    /// Marks a button selected when its Index equals selectedTab, then shows each panel from its
    /// own button's IsSelected. The panels therefore follow the button state rather than
    /// selectedTab directly.
    /// </summary>
    void UpdateTab()
    {
        buffTabBtn.SetSelected(buffTabBtn.Index == selectedTab);
        packageTabBtn.SetSelected(packageTabBtn.Index == selectedTab);
        heroTabBtn.SetSelected(heroTabBtn.Index == selectedTab);
        diaTabBtn.SetSelected(diaTabBtn.Index == selectedTab);

        buffTab.SetActive(buffTabBtn.IsSelected);
        packageTab.SetActive(packageTabBtn.IsSelected);
        heroTab.SetActive(heroTabBtn.IsSelected);
        diaTab.SetActive(diaTabBtn.IsSelected);
    }

    void InitBuffList()
    {
        foreach (var shopItem in buffShopItems)
        {
            // Matches each slot's buffShopType, cast to int, against BuffShopData ids.
            shopItem.BuffShopData = GameObjectSingleton<MetaDataLoader>.Instance.BuffShopDatas.Find(s => s.id == (int)shopItem.buffShopType);
        }
    }

    public void InitPackageList()
    {
        foreach (var packageItem in packageShopItems)
        {
            // Each assignment runs the slot's Init, so this also redraws every package slot's
            // buttons.
            packageItem.PackageShopData = GameObjectSingleton<MetaDataLoader>.Instance.PackageShopDatas.Find(s => s.id == (int)packageItem.packageShopID);
        }
    }

    /// <summary>
    /// During a shop event, each slot looks up its diaShopEventType record; otherwise it looks up
    /// its diaShopType record. shopEventObj is visible only during an event.
    /// </summary>
    void InitDiaList()
    {
        foreach(var shopItem in diaShopItems)
        {
            if(GameObjectSingleton<DataManager>.Instance.IsShopEvent)
            {
                shopItem.DiaShopData = GameObjectSingleton<MetaDataLoader>.Instance.DiaShopDatas.Find(s => s.id == (int)shopItem.diaShopEventType);
            }
            else
            {
                shopItem.DiaShopData = GameObjectSingleton<MetaDataLoader>.Instance.DiaShopDatas.Find(s => s.id == (int)shopItem.diaShopType);
            }
        }

        shopEventObj.SetActive(GameObjectSingleton<DataManager>.Instance.IsShopEvent);
    }

    void InitHeroList()
    { 
        // Sorts DataManager's own shopHeroes list in place by star, ascending. The new order stays
        // in DataManager, and the item binding below depends on it.
        GameObjectSingleton<DataManager>.Instance.ShopHeroList.shopHeroes.Sort((ShopHero d1, ShopHero d2) => { return d1.MetaData.star.CompareTo(d2.MetaData.star); });

        // Reuses the UEListContainer on the scroll content, or adds one the first time. It is
        // cleared before being filled so old entries do not remain.
        UEListContainer container = heroShopScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (container == null)
        {
            container = heroShopScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }

        container.ClearList();
        // Creates one entry per shop hero. The callback gives the item at position index the hero
        // at the same index of the sorted list.
        container.InitListData(heroShopItemPrefab, GameObjectSingleton<DataManager>.Instance.ShopHeroList.shopHeroes.Count, 1, 10, heroShopScrollRect, (index, item) => {
            (item as UIHeroShopItem).Data = GameObjectSingleton<DataManager>.Instance.ShopHeroList.shopHeroes[index];
        });
    }
}
