/*
 * Drives the top status bar: it shows the player's diamonds, keys, battle points, hero points and
 * gold, answers taps on those items, and pops short floating labels for gold and diamond gains.
 * Like the gem panel, it waits in Start for game data to load and then rewrites every counter each
 * frame in Update. The floating labels come from two pools, one per currency, where an inactive
 * label is reused and a new one is instantiated under its parent otherwise. Taps on key, hero
 * point, battle point and gold open a localized notice popup, while a diamond tap jumps to the
 * shop's diamond tab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStatus : GameObjectSingleton<UIStatus>
{
    [SerializeField] private Transform goldIcon;
    [SerializeField] private Text diaText;
    [SerializeField] private Text keyText;
    [SerializeField] private Text battlePText;
    [SerializeField] private Text heroPText;
    [SerializeField] private Text goldText;
    [SerializeField] private Transform goldAddedParent;
    [SerializeField] private GameObject goldAddedPrefab;
    [SerializeField] private Transform diaAddedParent;
    [SerializeField] private GameObject diaAddedPrefab;


    /// <summary>
    /// Every gold gain label created so far; entries stay in the list while hidden and are picked
    /// again once inactive.
    /// </summary>
    private List<GameObject> goldAddedItems = new List<GameObject>();
    private List<GameObject> diaAddedItems = new List<GameObject>();

    /// <summary>
    /// Read-only access to the gold icon's transform for other components.
    /// </summary>
    public Transform GoldIconTransform { get => goldIcon; }

    public void ShowGoldAdded(BigNumber addValue)
    {
        FindGoldAddItemAndShowAdded(addValue);
    }

    public void ShowDiaAdded(int addValue)
    {
        FindDiaAddItemAndShowAdded(addValue);
    }

    public void OnClickKey()
    {
        var title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        var msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GUIDE_KEY);
        var okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        MessagePop.ShowPopup(title, msg, okBtn, null, null);
    }

    public void OnClickDia()
    {
        // The shop tab is opened first, through ForceOpenTab, which skips the sound, network and
        // stage checks of a normal tab tap, so the shop page is active before its diamond tab is
        // selected.
        GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
        UIShopContent.Instance.ShowDiaTab();
    }

    public void OnClickHeroP()
    {
        var title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        var msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GUIDE_HEROPOINT);
        var okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        MessagePop.ShowPopup(title, msg, okBtn, null, null);
    }

    public void OnClickBattleP()
    {
        var title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        var msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GUIDE_BATTLEPOINT);
        var okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        MessagePop.ShowPopup(title, msg, okBtn, null, null);
    }

    public void OnClickGold()
    {
        var title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
        var msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GUIDE_GOLD);
        var okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        MessagePop.ShowPopup(title, msg, okBtn, null, null);
    }

    protected IEnumerator Start()
    {
        yield return new WaitUntil(() => GameObjectSingleton<GameManager>.Instance.DataLoaded);

        UpdateData();
    }

    protected void Update()
    {
        if (GameObjectSingleton<GameManager>.Instance.DataLoaded)
        {
            UpdateData();
        }
    }

    private void UpdateData()
    {
        diaText.text = GameObjectSingleton<DataManager>.Instance.UserData.dia.ToString("n0");
        keyText.text = GameObjectSingleton<DataManager>.Instance.UserData.key.ToString("n0");
        battlePText.text = GameObjectSingleton<DataManager>.Instance.UserData.battleP.ToString("n0");
        heroPText.text = GameObjectSingleton<DataManager>.Instance.UserData.heroP.ToString("n0");
        // Gold is a BigNumber and uses its own ToString overload rather than the "n0" format of
        // the integer counters.
        goldText.text = GameObjectSingleton<DataManager>.Instance.UserData.Gold.ToString(1);
    }

    /// <summary>
    /// Reuses the first inactive label in the gold pool, or creates one when every existing label
    /// is still active, so the pool grows to the largest number of labels shown at the same time.
    /// Nothing in this class deactivates a label, so one becomes reusable only once it is set
    /// inactive.
    /// </summary>
    private void FindGoldAddItemAndShowAdded(BigNumber addValue)
    {
        GameObject target = null;
        foreach (var item in goldAddedItems)
        {
            if (!item.activeSelf)
            {
                target = item;
                break;
            }
        }

        if (target == null)
        {
            target = InstantiateGoldAdded();
            goldAddedItems.Add(target);
        }

        // The text and position are set before activation, so a reused label never shows its
        // previous value or position.
        target.GetComponent<Text>().text = addValue.ToString(1);
        target.transform.localPosition = Vector3.zero;
        target.gameObject.SetActive(true);
    }

    private void FindDiaAddItemAndShowAdded(int addValue)
    {
        GameObject target = null;
        foreach (var item in diaAddedItems)
        {
            if (!item.activeSelf)
            {
                target = item;
                break;
            }
        }

        if (target == null)
        {
            target = InstantiateDiaAdded();
            diaAddedItems.Add(target);
        }

        // Diamonds are a plain int and are formatted without group separators, unlike the "n0"
        // counters.
        target.GetComponent<Text>().text = addValue.ToString();
        target.transform.localPosition = Vector3.zero;        
        target.gameObject.SetActive(true);
    }

    private GameObject InstantiateGoldAdded()
    {
        var obj = Instantiate(goldAddedPrefab);
        // SetParent keeps the world position by default, so local position and scale are reset
        // afterwards to place the new label at the parent's origin at unit scale.
        obj.transform.SetParent(goldAddedParent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        return obj;
    }

    private GameObject InstantiateDiaAdded()
    {
        var obj = Instantiate(diaAddedPrefab);
        obj.transform.SetParent(diaAddedParent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        return obj;
    }
}
