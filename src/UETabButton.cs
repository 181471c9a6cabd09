/*
 * One tab of a tab bar: its index in the bar, set in the Inspector, and the selected look, which
 * SetSelected switches.
 */
using UnityEngine;

public class UETabButton : MonoBehaviour
{
    [SerializeField] private int index;
    [SerializeField] private GameObject selectedObject;
    [SerializeField] private GameObject unselectedObject;

    public int Index
    {
        get { return index; }
    }

    public bool IsSelected { get; private set; }

    public void SetSelected(bool selected)
    {
        IsSelected = selected;
        selectedObject.SetActive(selected);
        unselectedObject.SetActive(!selected);
    }
}
