/*
 * Hosts the four PvP tabs (challenge, ranking, record and reward) and keeps one of them visible
 * and refreshed. selectedTab is the shared state: OnClickTab changes it, UpdateTab turns it into
 * button highlights and panel visibility, and the matching panel's UpdateData reloads its data.
 * Enabling the object repeats this for the current tab, and Awake publishes the latest instance
 * through a static accessor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleContent : TabContent
{
    private static UIBattleContent instance;

    [SerializeField] private Localize challengeTabLocalizeText;
    [SerializeField] private Localize rankingTabLocalizeText;
    [SerializeField] private Localize recordTabLocalizeText;
    [SerializeField] private Localize rewardTabLocalizeText;
    [SerializeField] private Text challengeTabEnableText;
    [SerializeField] private Text challengeTabDisableText;
    [SerializeField] private Text rankingTabEnableText;
    [SerializeField] private Text rankingTabDisableText;
    [SerializeField] private Text recordTabEnableText;
    [SerializeField] private Text recordTabDisableText;
    [SerializeField] private Text rewardTabEnableText;
    [SerializeField] private Text rewardTabDisableText;

    [SerializeField] private UETabButton challengeTabBtn;
    [SerializeField] private UETabButton recordTabBtn;
    [SerializeField] private UETabButton rankingTabBtn;
    [SerializeField] private UETabButton rewardTabBtn;

    [SerializeField] private UIBattleChallenge challengeTab;
    [SerializeField] private UIBattleRanking rankingTab;
    [SerializeField] private UIBattleRecord recordTab;
    [SerializeField] private UIBattleRuleReward rewardTab;

    private List<NTUser> battleDataList;
    private List<NTUser> rankingList;

    /// <summary>
    /// Tab index 0 is challenge, 1 ranking, 2 record and 3 reward. It starts at 0, so the first
    /// enable shows the challenge tab, and any other value reloads no panel.
    /// </summary>
    private int selectedTab = 0;

    public static UIBattleContent Instance
    {
        get { return instance; }
    }

    public void OnClickTab(int tabIndex)
    {
        // Clicking the tab that is already shown does nothing, so its data is not fetched again.
        if (selectedTab != tabIndex)
        {
            selectedTab = tabIndex;
            RefreshDatas();
        }
    }

    /// <summary>
    /// Each tab's enabled and disabled labels share one localize key, so both states show the same
    /// text.
    /// </summary>
    public override void UpdateLocalizeText()
    {
        challengeTabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(challengeTabLocalizeText);
        challengeTabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(challengeTabLocalizeText);
        rankingTabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(rankingTabLocalizeText);
        rankingTabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(rankingTabLocalizeText);
        recordTabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(recordTabLocalizeText);
        recordTabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(recordTabLocalizeText);
        rewardTabEnableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(rewardTabLocalizeText);
        rewardTabDisableText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(rewardTabLocalizeText);
    }

    /// <summary>
    /// Reloads the selected panel's data without touching tab visibility.
    /// </summary>
    public override void Refresh()
    {
        if (selectedTab == 0)
            challengeTab.UpdateData();
        else if (selectedTab == 1)
            rankingTab.UpdateData();
        else if (selectedTab == 2)
            recordTab.UpdateData();
        else if (selectedTab == 3)
            rewardTab.UpdateData();
    }

    protected void Awake()
    {
        instance = this;
    }

    protected void OnEnable()
    {
        RefreshDatas();
    }

    private void UpdateTab()
    {
        // A button counts as selected when its Index equals selectedTab, and each panel is shown
        // from its button's state. The inspector Index values must therefore match the 0 to 3
        // order used by the refresh chains.
        challengeTabBtn.SetSelected(challengeTabBtn.Index == selectedTab);
        recordTabBtn.SetSelected(recordTabBtn.Index == selectedTab);
        rankingTabBtn.SetSelected(rankingTabBtn.Index == selectedTab);
        rewardTabBtn.SetSelected(rewardTabBtn.Index == selectedTab);

        challengeTab.gameObject.SetActive(challengeTabBtn.IsSelected);
        rankingTab.gameObject.SetActive(rankingTabBtn.IsSelected);
        recordTab.gameObject.SetActive(recordTabBtn.IsSelected);
        rewardTab.gameObject.SetActive(rewardTabBtn.IsSelected);
    }

    private void RefreshDatas()
    {
        // Visibility is updated first, so the panel whose data is reloaded next is the one shown.
        UpdateTab();

        if (selectedTab == 0)
            challengeTab.UpdateData();
        else if (selectedTab == 1)
            rankingTab.UpdateData();
        else if (selectedTab == 2)
            recordTab.UpdateData();
        else if (selectedTab == 3)
            rewardTab.UpdateData();
    }
}
