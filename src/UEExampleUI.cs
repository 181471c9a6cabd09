/*
 * The button handler instantiates the popup prefab and calls Show on its UEPopup with 0.1 and
 * true.
 */
using UnityEngine;
using UnityEngine.UI;

public class UEExampleUI : UESceneUI
{
    [SerializeField] private GameObject popupPrefab;
    
    public void OnClickShowPopup()
    {
        var go = Instantiate(popupPrefab);
        var popup = go.GetComponent<UEPopup>();
        popup.Show(0.1f, true);
    }
}
