/*
 * A tab page that lists dungeons under three tabs. Each tab has its own ScrollRect, item prefab
 * and list, filtered from DataManager.DungeonLiveDatas by MetaData.tab 1, 2 or 3. OnEnable syncs
 * the tab highlight and rebuilds all three lists. OnClickTab only switches which list is visible,
 * and RefreshBattleList rebuilds only the first. selectedTab is never reset, so the last chosen
 * tab persists across disable and enable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDungeonContent : TabContent
{
    [SerializeField] private Text dungeon01TabEnableText;
    [SerializeField] private Text dungeon01TabDisableText;
    [SerializeField] private Text dungeon02TabEnableText;
    [SerializeField] private Text dungeon02TabDisableText;
    [SerializeField] private Text dungeon03TabEnableText;
    [SerializeField] private Text dungeon03TabDisableText;
    [SerializeField] private Text guideText;
    [SerializeField] private UETabButton dungeon01TabBtn;
    [SerializeField] private UETabButton dungeon02TabBtn;
    [SerializeField] private UETabButton dungeon03TabBtn;
    [SerializeField] private ScrollRect list01ScrollRect;
    [SerializeField] private GameObject list01ItemPrefab;
    [SerializeField] private ScrollRect list02ScrollRect;
    [SerializeField] private GameObject list02ItemPrefab;
    [SerializeField] private ScrollRect list03ScrollRect;
    [SerializeField] private GameObject list03ItemPrefab;


    private List<DungeonLiveData> data01List;
    private List<DungeonLiveData> data02List;
    private List<DungeonLiveData> data03List;

    /// <summary>
    /// Compared against each tab button's Index. The default of 0 selects whichever button has
    /// Index 0.
    /// </summary>
    private int selectedTab = 0;

    /// <summary>
    /// Rebuilds only the tab-1 list. The other two keep their current items.
    /// </summary>
    public void RefreshBattleList() {
        Init01List();
    }

    public void OnClickTab(int tabIndex)
    {
        // Clicking the already selected tab does nothing.
        if(selectedTab != tabIndex)
        {
            selectedTab = tabIndex;
            UpdateTab();
        }
    }

    /// <summary>
    /// The enabled and disabled labels of a tab get the same text.
    /// </summary>
    public override void UpdateLocalizeText()
    {
        dungeon01TabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.DUNGEON_TAB_ERADICATION);
        dungeon01TabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.DUNGEON_TAB_ERADICATION);
        dungeon02TabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.DUNGEON_TAB_SNOW);
        dungeon02TabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.DUNGEON_TAB_SNOW);
        dungeon03TabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.DUNGEON_TAB_BOSS);
        dungeon03TabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.DUNGEON_TAB_BOSS);
        guideText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_DUNGEON_GUIDE);
    }

    protected void OnEnable()
    {
        UpdateTab();
        Init01List();
        Init02List();
        Init03List();
    }

    /// <summary>
    /// Each list's visibility follows IsSelected as read back after SetSelected, so exactly the tab
    /// matching selectedTab shows its list.
    /// </summary>
    private void UpdateTab()
    {
        dungeon01TabBtn.SetSelected(dungeon01TabBtn.Index == selectedTab);
        dungeon02TabBtn.SetSelected(dungeon02TabBtn.Index == selectedTab);
        dungeon03TabBtn.SetSelected(dungeon03TabBtn.Index == selectedTab);
        list01ScrollRect.gameObject.SetActive(dungeon01TabBtn.IsSelected);
        list02ScrollRect.gameObject.SetActive(dungeon02TabBtn.IsSelected);
        list03ScrollRect.gameObject.SetActive(dungeon03TabBtn.IsSelected);
    }

    private void Init01List() {
        // FindAll makes a fresh list on each rebuild. The item callback reads the data01List field
        // when it runs, so it always sees the list from the latest rebuild.
        data01List = GameObjectSingleton<DataManager>.Instance.DungeonLiveDatas.FindAll(d => d.MetaData.tab == 1);
        // The container component is added on first use and reused afterwards. ClearList runs
        // before InitListData so each rebuild starts from an empty list.
        UEListContainer container = list01ScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if(container == null)
        {
            container = list01ScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }
        container.ClearList();
        container.InitListData(list01ItemPrefab, data01List.Count, 1, 10, list01ScrollRect, (index, item) =>
        {
            ((UIDungeonItem)item).Data = data01List[index];
        });
    }


    /// <summary>
    /// Same build as Init01List, for dungeons whose tab is 2.
    /// </summary>
    private void Init02List() {
        data02List = GameObjectSingleton<DataManager>.Instance.DungeonLiveDatas.FindAll(d => d.MetaData.tab == 2);
        UEListContainer container = list02ScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (container == null)
        {
            container = list02ScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }
        container.ClearList();
        container.InitListData(list02ItemPrefab, data02List.Count, 1, 10, list02ScrollRect, (index, item) =>
        {
            ((UIDungeonItem)item).Data = data02List[index];
        });
    }


    /// <summary>
    /// Same build as Init01List, for dungeons whose tab is 3.
    /// </summary>
    private void Init03List() {
        data03List = GameObjectSingleton<DataManager>.Instance.DungeonLiveDatas.FindAll(d => d.MetaData.tab == 3);
        UEListContainer container = list03ScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (container == null)
        {
            container = list03ScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }
        container.ClearList();
        container.InitListData(list03ItemPrefab, data03List.Count, 1, 10, list03ScrollRect, (index, item) =>
        {
            ((UIDungeonItem)item).Data = data03List[index];
        });
    }
}
