/*
 * A list on a scroll view's content: one item per index, cloned from the prefab under this object
 * as needed and kept for reuse. Items past the count are deactivated; each active item is bound to
 * its index through the update callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UEListContainer : MonoBehaviour
{
    public delegate void OnUpdateItem(int index, UEListComponent item);

    private readonly List<UEListComponent> items = new List<UEListComponent>();
    private OnUpdateItem onUpdateItem;
    private int count;

    public void InitListData(GameObject itemPrefab, int count, int columns, float spacing, ScrollRect scrollRect, OnUpdateItem onUpdateItem)
    {
        this.count = count;
        this.onUpdateItem = onUpdateItem;
        while (items.Count < count)
        {
            GameObject item = Instantiate(itemPrefab);
            item.transform.SetParent(transform);
            item.transform.localScale = Vector3.one;
            items.Add(item.GetComponent<UEListComponent>());
        }
        RefreshAll();
    }

    public void ClearList()
    {
        count = 0;
        RefreshAll();
    }

    public void RefreshAll()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(i < count);
            if (i < count)
            {
                onUpdateItem(i, items[i]);
            }
        }
    }
}
