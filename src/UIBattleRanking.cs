/*
 * PvP ranking tab: shows the player's own ranking row and a scrolling list of ranked users loaded
 * from the server. Refresh uses the cached network user when it has a uid. Otherwise it goes
 * through UpdateData, which first updates the network user and only then loads the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleRanking : MonoBehaviour
{
    [SerializeField] private UIBattleRankingItem myInfo;
    [SerializeField] private ScrollRect listScrollRect;
    [SerializeField] private GameObject listItemPrefab;

    [SerializeField] private Text headerRankText;
    [SerializeField] private Text headerNameText;
    [SerializeField] private Text headerHeroesText;

    private UEListContainer listContainer;

    public void Refresh()
    {
        if (NetworkManager.User != null && NetworkManager.User.uid != null)
        {
            myInfo.Data = NetworkManager.User;

            // The user is already known, so the list loads directly without the user round trip.
            UpdateRankingList();
        }
        else
        {
            UpdateData();
        }
    }

    public void UpdateData()
    {
        LoadingPop.ShowPopup();
        GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, (updated) =>
        {
            LoadingPop.HidePopup();
            if (NetworkManager.User != null && NetworkManager.User.uid != null)
            {
                myInfo.Data = NetworkManager.User;
            }

            UpdateRankingList();
        });
    }

    private void UpdateRankingList()
    {
        headerRankText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_RANKING);
        headerNameText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_HEADER_NAME);
        headerHeroesText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_HEADER_HEROES);

        // Old rows are cleared before the request, so a null or empty answer leaves the list
        // empty.
        if (listContainer != null)
            listContainer.ClearList();

        LoadingPop.ShowPopup();
        GameObjectSingleton<NetworkManager>.Instance.LoadPvPRankingList(1, 100, (rankingList) =>
        {
            LoadingPop.HidePopup();
            if (rankingList != null && rankingList.Count > 0)
            {
                SetRankingData(rankingList);
            }
        });
    }

    /// <summary>
    /// 리스트 초기화
    /// </summary>
    private void SetRankingData(List<NTUser> rankingList)
    {
        // Reuses the container on the scroll content, adding one only the first time.
        listContainer = listScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (listContainer == null)
        {
            listContainer = listScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }

        listContainer.ClearList();

        // Rows keep the order received; each prefab instance must carry a UIBattleRankingItem.
        listContainer.InitListData(listItemPrefab, rankingList.Count, 1, 10f, listScrollRect, (int index, UEListComponent item) =>
        {
            (item as UIBattleRankingItem).Data = rankingList[index];
        });
    }
}
