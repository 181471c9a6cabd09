/*
 * Switches between the main tab pages and guards entry to some of them. Each tab's index in the
 * tabButtons and tabContents arrays is its Tab enum value, and UpdateContents highlights the
 * matching button and activates only the matching page. Taps go through OnClickTab, which checks
 * access to the battle tab, plays sounds, logs the tab and clears first-visit badges. ForceOpenTab
 * switches pages with none of that. TabContent is the base class the pages override to receive
 * language changes and data refreshes.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Base for tab pages; both hooks do nothing by default, so a page overrides only the ones it
/// needs.
/// </summary>
public class TabContent : MonoBehaviour
{
    public virtual void UpdateLocalizeText() { }
    public virtual void Refresh() { }
}

public class UITabContents : GameObjectSingleton<UITabContents>
{
    private const float ORIGIN_WIDTH = 720f;
    private const float ORIGIN_HEIGHT = 1280f;

    [SerializeField] private UITabButton[] tabButtons;
    [SerializeField] private TabContent[] tabContents;
    [SerializeField] private GameObject goldGuideObj;
    [SerializeField] private GameObject shopNewObj;
    [SerializeField] private GameObject shopEventObj;

    private RectTransform rectTransform;

    /// <summary>
    /// Left at the enum's zero value until a tab is chosen, so the first UpdateContents call in
    /// Awake shows the tab whose value is zero.
    /// </summary>
    private Tab currentTab;

    public void UpdateLocalizeText()
    {
        foreach (var btn in tabButtons)
        {
            btn.UpdateLocalizeText();
        }

        foreach (var content in tabContents)
        {
            content.UpdateLocalizeText();
        }
    }

    public void OnClickTab(int tabIndex)
    {
        // The battle tab must pass three checks in order: a network connection, the PvP service
        // being open, and the player's highest stage reaching the configured opening stage. The
        // first check that fails shows its notice and cancels the switch.
        if (tabIndex == (int)Tab.BATTLE)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                var title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                var msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_NETWORK_ONLY_CONTENT);
                var okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(title, msg, okBtn, null, null);
                return;
            }

            if (!GameObjectSingleton<DataManager>.Instance.IsPvPOpen)
            {
                var title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                var msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_MSG_NOT_SERVICE);
                var okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(title, msg, okBtn, null, null);
                return;
            }

            // For example, with a configured opening stage of 30, a maxStage of 29 is refused and
            // the message is formatted with 30, while a maxStage of 30 passes.
            if (GameObjectSingleton<DataManager>.Instance.UserData.maxStage < (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.battle_open_stage).value)
            {
                var title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                var msg = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_BATTLE_BAN_STAGE),
                    (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.battle_open_stage).value);
                var okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                MessagePop.ShowPopup(title, msg, okBtn, null, null);
                return;
            }
        }

        // Tapping the tab that is already shown only plays the disabled sound and changes nothing.
        if (currentTab == (Tab)tabIndex)
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
            return;
        }

        AudioManager.PlaySFX(SFX_UI.button_tab);

        currentTab = (Tab)tabIndex;
        UpdateContents();

        // The tab is logged only for real switches, after the page has changed.
        GameObjectSingleton<FirebaseManager>.Instance.OpenTab(currentTab);

        // The first visit to the quest tab and the first visit to the shop tab each set a saved
        // flag and hide the matching badge, so each of these blocks runs once per save data.
        if (!GameObjectSingleton<DataManager>.Instance.UserData.showQuestTap && tabIndex == (int)Tab.QUEST)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.showQuestTap = true;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            goldGuideObj.SetActive(false);
        }

        if (!GameObjectSingleton<DataManager>.Instance.UserData.showNewPackage && tabIndex == (int)Tab.SHOP)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.showNewPackage = true;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            shopNewObj.SetActive(false);
        }

        // This class never clears the dungeon guide setting, so the popup shows on every dungeon
        // visit while that setting stays on.
        if (tabIndex == (int)Tab.DUNGEON && GameObjectSingleton<DataManager>.Instance.SettingData.showGuideDungeonEnter)
        {
            GuideDungeonEnterPop.ShowPopup();
        }
    }

    public void ForceOpenTab(Tab tab)
    {
        if (currentTab != tab)
        {
            currentTab = tab;
            UpdateContents();
        }
    }

    public void Refresh()
    {
        for (int i = 0; i < tabContents.Length; i++)
        {
            tabContents[i].Refresh();
        }

        // After the pages refresh, the badge states are read again from saved data, matching what
        // Start sets up.
        goldGuideObj.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.showQuestTap);
        shopNewObj.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.showNewPackage);
        shopEventObj.SetActive(GameObjectSingleton<DataManager>.Instance.IsShopEvent);
    }

    protected override void Awake()
    {
        base.Awake();

        // 0.5625 is 720 / 1280, the portrait reference aspect. On a 1080 x 2340 screen the aspect
        // is about 0.4615, so ratio is about 1.22 and the top offset grows by that factor. At 720
        // x 1280 the ratio is 1 and nothing changes.
        float ratio = 0.5625f / ((float)Screen.width / Screen.height);

        rectTransform = GetComponent<RectTransform>();

        var offsetMax = rectTransform.offsetMax;
        offsetMax.y = offsetMax.y * ratio;
        rectTransform.offsetMax = offsetMax;

        UpdateContents();
    }

    protected void Start()
    {
        goldGuideObj.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.showQuestTap);
        shopNewObj.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.showNewPackage);
        shopEventObj.SetActive(GameObjectSingleton<DataManager>.Instance.IsShopEvent);
    }

    /// <summary>
    /// The loop runs over tabContents but also indexes tabButtons with the same index, so there
    /// must be at least as many buttons as pages.
    /// </summary>
    private void UpdateContents()
    {
        for (int i = 0; i < tabContents.Length; i++)
        {
            tabButtons[i].SetSelected(i == (int)currentTab);
            tabContents[i].gameObject.SetActive(i == (int)currentTab);
        }
    }
}
