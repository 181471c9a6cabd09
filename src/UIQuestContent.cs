/*
 * Quest tab showing three summary figures (stage clear reward, chest reward, income per second)
 * above a scrolling list of quest rows. Start waits until GameManager reports data loaded, then
 * Init sets the localized titles and builds the list. Refresh and language changes reuse the same
 * list container. Update counts frames and redraws the summary figures on a fixed frame interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIQuestContent : TabContent
{
    // ------------------------------------------------------------------------
    // members
    // ------------------------------------------------------------------------

    #region members (for editor binding)
    [SerializeField]
    private Text stageClearTitleText = default;
    [SerializeField]
    private Text stageClearValueText = default;
    [SerializeField]
    private Text chestTitleText = default;
    [SerializeField]
    private Text chestValueText = default;
    [SerializeField]
    private Text incomeTitleText = default;
    [SerializeField]
    private Text incomeValueText = default;
    [SerializeField]
    private ScrollRect scrollRect = default;
    [SerializeField]
    private GameObject itemPrefab = default;
    #endregion

    #region variables
    private List<QuestLiveData> dataList;
    private UEListContainer listContainer;
    /// <summary>
    /// Frame countdown. After each redraw it is set to 30 and drops by one per frame, and it
    /// redraws again once it goes below 0, which is every 32nd frame.
    /// </summary>
    private int refreshCount;
    #endregion


    #region overrides
    public override void UpdateLocalizeText()
    {
        // A language change reruns Init, refreshing titles, quest names and list rows.
        this.Init();
    }

    public override void Refresh()
    {
        this.InitList();
    }
    #endregion

    #region methods (MonoBehaviour)
    protected IEnumerator Start()
    {
        yield return new WaitUntil(() => GameObjectSingleton<GameManager>.Instance.DataLoaded);
        this.Init();
    }

    protected void Update()
    {
        // The counter starts at 0, so the first redraw happens on the second Update, whether or
        // not data has loaded yet.
        if (this.refreshCount < 0)
        {
            // 0.5초마다 갱신
            this.RefreshState();
            this.refreshCount = 30;
        }
        else
        {
            this.refreshCount--;
        }
    }
    #endregion

    #region methods (private)
    private void Init()
    {
        this.stageClearTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_QUEST_STATE_STAGE_CLEAR);
        this.chestTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_QUEST_STATE_CHEST_OPEN);
        this.incomeTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_QUEST_STATE_INCOME);

        this.InitList();
    }

    private void InitList()
    {
        // Reassigned on every call. The row callback reads this field, so it always binds from the
        // latest list.
        this.dataList = GameObjectSingleton<DataManager>.Instance.QuestLiveDatas;

        // The container is added to the scroll content only once. Later calls just refresh the
        // rows it already has, and keep the item count given at creation.
        if (this.listContainer == null)
        {
            this.listContainer = this.scrollRect.content.gameObject.AddComponent<UEListContainer>();
            this.listContainer.ClearList();
            // The callback binds row index to quest data by assigning UIQuestItem.Data.
            this.listContainer.InitListData(
                    this.itemPrefab,
                    this.dataList.Count,
                    1,
                    10,
                    this.scrollRect,
                (index, item) =>
                {
                    ((UIQuestItem)item).Data = this.dataList[index];
                });
        }
        else
        {
            this.listContainer.RefreshAll();
        }
    }

    private void RefreshState()
    {
        this.stageClearValueText.text = GameObjectSingleton<DataManager>.Instance.GetPortalReward().ToString(1);
        this.chestValueText.text = GameObjectSingleton<DataManager>.Instance.GetChestReward().ToString(1);
        // Income per second is shown with one decimal through BigNumber.ToString(1).
        this.incomeValueText.text = GameObjectSingleton<DataManager>.Instance.GetQuestRewardPerSec().ToString(1);
    }
    #endregion
}
