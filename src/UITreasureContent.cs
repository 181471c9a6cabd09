/*
 * Fills the treasure tab's scrolling list with every treasure, sorted by ascending grade, and
 * rebuilds the list each time the page is enabled or refreshed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITreasureContent : TabContent
{
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private Text guideText;

    private List<TreasureLiveData> dataList;

    public override void UpdateLocalizeText()
    {
        guideText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TREASURE_GUIDE);
    }

    public override void Refresh()
    {
        InitList();
    }

    protected void OnEnable()
    {
        InitList();
    }

    private void InitList()
    {
        dataList = GameObjectSingleton<DataManager>.Instance.TreasureLiveDatas;
        // Sorts the list returned by the data manager in place; List.Sort is unstable, so
        // treasures of equal grade may change order between rebuilds.
        dataList.Sort((TreasureLiveData d1, TreasureLiveData d2) => { return d1.MetaData.grade.CompareTo(d2.MetaData.grade); });

        var listContainer = scrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (listContainer == null)
        {
            listContainer = scrollRect.content.gameObject.AddComponent<UEListContainer>();
        }
        listContainer.ClearList();
        // The callback binds each row index to the treasure at that index and casts the row to
        // UITreasureItem, so itemPrefab must carry that component.
        listContainer.InitListData(itemPrefab, dataList.Count, 1, 10f, scrollRect, (int index, UEListComponent item) =>
        {
            ((UITreasureItem)item).Data = dataList[index];
        });
    }
}
