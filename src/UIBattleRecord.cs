/*
 * PvP battle history tab: sets localized column headers, requests the player's battle results from
 * the server, and binds them in the order received into a scrolling list of record rows. Each
 * UpdateData call clears the shown rows first, so a null or empty answer leaves the list empty
 * rather than showing old rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleRecord : MonoBehaviour
{
    [SerializeField] private Text headerRankText;
    [SerializeField] private Text headerOpponentText;
    [SerializeField] private Text headerTypeText;
    [SerializeField] private Text headerResultText;
    [SerializeField] private ScrollRect listScrollRect;
    [SerializeField] private GameObject listItemPrefab;

    private UEListContainer listContainer;

    public void UpdateData()
    {
        UpdateRecord();
    }

    private void UpdateRecord()
    {
        headerRankText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_COMMON_RANK);
        headerOpponentText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_COMMON_ENEMY);
        headerTypeText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_HISTORY_TYPE);
        headerResultText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_HISTORY_RESULT);

        if (listContainer != null)
            listContainer.ClearList();

        LoadingPop.ShowPopup();
        GameObjectSingleton<NetworkManager>.Instance.GetBattleResult((records) =>
        {
            LoadingPop.HidePopup();
            if (records != null && records.Length > 0)
            {
                // Copies the result array into a list for the row binder.
                List<NTBattleInfo> recordList = new List<NTBattleInfo>(records);
                SetRecordData(recordList);
            }
        });
    }

    /// <summary>
    /// 리스트 초기화
    /// </summary>
    private void SetRecordData(List<NTBattleInfo> recordList)
    {
        // Reuses the list container on the scroll content, adding one only the first time.
        listContainer = listScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (listContainer == null)
        {
            listContainer = listScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }

        listContainer.ClearList();

        // Each prefab instance must carry a UIBattleRecordItem, and the row index maps directly to
        // the record list.
        listContainer.InitListData(listItemPrefab, recordList.Count, 1, 10f, listScrollRect, (int index, UEListComponent item) =>
        {
            (item as UIBattleRecordItem).Data = recordList[index];
        });
    }
}
