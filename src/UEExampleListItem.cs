/*
 * The ItemName setter stores the name and immediately writes it into the first Text found among
 * the item's children.
 */
using UnityEngine;
using UnityEngine.UI;

public class UEExampleListItem : UEListComponent
{
    private string itemName;

    public string ItemName
    {
        get { return itemName; }
        set
        {
            itemName = value;
            SetData();
        }
    }

    private void SetData()
    {
        GetComponentInChildren<Text>().text = itemName;
    }
}
