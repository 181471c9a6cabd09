/*
 * Shows a dungeon run's result: the clear or defeat animation and content, a row of reward icons
 * built from DungeonReward entries, and localized labels. When the run was cleared and auto play
 * is on, a three-second countdown spends a key and starts the same dungeon again. Tapping the
 * button stops the countdown, turns auto play off and returns to the theme. ShowPopup closes any
 * open popups first.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// One reward row: itemId is cast to Gem to load its icon, and amount is shown as a count.
/// </summary>
public class DungeonReward
{
    public int itemId;
    public int amount;

    public DungeonReward() { }

    public DungeonReward(int itemId, int amount)
    {
        this.itemId = itemId;
        this.amount = amount;
    }
}
public class DungeonResultPop : UEPopup
{
    [SerializeField] private SkeletonGraphic clearSpine;
    [SerializeField] private SkeletonGraphic defeatSpine;
    [SerializeField] private STweenAlpha clearContent;
    [SerializeField] private STweenAlpha defeatContent;
    [SerializeField] private Transform clearRewardTransform;
    [SerializeField] private Transform defeatRewardTransform;
    [SerializeField] private Text clearRewardText;
    [SerializeField] private Text rewardText;
    [SerializeField] private Text buttonText;
    [SerializeField] private Text AutoText;

    [SerializeField] private GameObject rewardPrefab;
    [SerializeField] private GameObject clearFx;

    private bool clear;
    private List<DungeonReward> rewards;


    public static void ShowPopup(bool clear, List<DungeonReward> rewards)
    {
        // Any popups already open are closed so the result popup is shown alone.
        if (HasPopup)
        {
            HideAll();
        }
        DungeonResultPop popup = GetInstantiateComponent<DungeonResultPop>("Prefabs/UI/Pop/DungeonResultPop");
        popup.Show(clear, rewards);
    }

    public void Show(bool clear, List<DungeonReward> rewards)
    {
        base.Show(DEFAULT_TWEEN_DURATION, true);
        this.clear = clear;
        this.rewards = rewards;
        Init();
        if (this.clear)
        {
            clearFx.SetActive(true);
        }
        AudioManager.PlaySFX(clear ? SFX_UI.sfx_popup_dungeon_success : SFX_UI.sfx_popup_dungeon_fail);

        // The countdown runs only on a clear with auto play on; otherwise the countdown label is
        // emptied.
        if (clear && GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay)
        {           
            StartCoroutine(AutoCountDown());
        }
        else
        {
            AutoText.text = string.Empty;
        }
        
    }

    public void Hide()
    {
        base.Hide(DEFAULT_TWEEN_DURATION, true);
    }

    public void OnClickExit()
    {
        // The countdown is stopped first so it cannot start another run after the player exits.
        StopAllCoroutines();

        AudioManager.PlaySFX(SFX_UI.button_click);

        if (GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay)
        {
            GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
            GameObjectSingleton<GameManager>.Instance.PlayTheme();
        }

        Hide();
    }

    private void Init()
    {
        clearSpine.enabled = clear;
        defeatSpine.enabled = !clear;
        if (clear)
        {
            clearContent.Begin(0f, 1f, SimpleTweenerEx.EasingType.LinearEasing);
            foreach (var r in rewards)
            {
                Instantiate(r, clearRewardTransform);
            }
            
        }
        else
        {
            defeatContent.Begin(0f, 1f, SimpleTweenerEx.EasingType.LinearEasing);
            foreach (var r in rewards)
            {
                Instantiate(r, defeatRewardTransform);
            }
        }

        clearRewardText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_DUNGEON_CLEAR_REWARD);
        rewardText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.DUNGEON_MSE_REWARD);

        // During auto play the button reads Exit, since tapping it ends the auto loop; otherwise
        // it reads OK.
        if (clear && GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay)
        {
            buttonText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_EXIT);
        }
        else
        {
            buttonText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
        }
    }

    /// <summary>
    /// This overload takes a DungeonReward; the inner call passes a GameObject, so it resolves to
    /// Unity's Object.Instantiate. localScale is reset to one because SetParent keeps world scale
    /// by default, which can shrink or stretch the row.
    /// </summary>
    private GameObject Instantiate(DungeonReward reward, Transform parent)
    {
        GameObject instance = Instantiate(rewardPrefab);
        instance.transform.SetParent(parent);
        instance.transform.localScale = Vector3.one;

        Image image = instance.GetComponentInChildren<Image>();
        image.sprite = ImageLoader.LoadGemIcon((Gem)reward.itemId, false);

        Text text = instance.GetComponentInChildren<Text>();
        text.text = "X" + reward.amount.ToString("n0");

        instance.SetActive(true);
        return instance;
    }

    /// <summary>
    /// WaitForSecondsRealtime makes the three one-second steps ignore Time.timeScale. The label
    /// shows 3, 2, 1 and is then emptied.
    /// </summary>
    IEnumerator AutoCountDown()
    {
        AutoText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_DUNGEON_AUTO_COUNTDOWN), 3);
        yield return new WaitForSecondsRealtime(1f);
        AutoText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_DUNGEON_AUTO_COUNTDOWN), 2);
        yield return new WaitForSecondsRealtime(1f);
        AutoText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_DUNGEON_AUTO_COUNTDOWN), 1);
        yield return new WaitForSecondsRealtime(1f);
        AutoText.text = string.Empty;

        // Auto play is checked again because it may have been switched off during the three
        // seconds.
        if (GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay)
        {
            // The dungeon's key cost is taken and saved before the next run is started and this
            // popup is hidden.
            GameObjectSingleton<DataManager>.Instance.UserData.UseKey(ThemeManager.Instance.GetDungeonLiveData().MetaData.key);
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            GameObjectSingleton<GameManager>.Instance.PlayDungeon(ThemeManager.Instance.GetDungeonLiveData());
            Hide();
        }
    }

}
