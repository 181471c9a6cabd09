/*
 * One button of the tab bar: it shows a localized label and toggles a highlight object when
 * UITabContents marks it selected or not.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITabButton : MonoBehaviour
{
    [SerializeField] private Localize btnLocalizeText;
    [SerializeField] private Tab tab;
    [SerializeField] private GameObject selectedObject;
    [SerializeField] private Text nameText;

    private bool selected = false;

    public void OnClickTab()
    {
        if (selected)
            return;
    }

    /// <summary>
    /// Stores the flag and shows or hides the highlight in one step, so the two never disagree.
    /// </summary>
    public void SetSelected(bool selected)
    {
        this.selected = selected;
        selectedObject.SetActive(selected);
    }

    public void UpdateLocalizeText()
    {
        nameText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(btnLocalizeText);
    }

    protected void Start()
    {

    }
}
