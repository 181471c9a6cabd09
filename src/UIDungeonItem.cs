/*
 * Draws one dungeon row and starts that dungeon. Setting Data draws the fixed parts: difficulty
 * stars, reward icons and the reward count range. It then calls UpdateLiveData. Update calls
 * UpdateLiveData every frame while data is set, so the name language, the key check and the
 * locked, start and playing states track the current game state. OnClickPlay spends the key cost
 * and starts the dungeon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDungeonItem : UEListComponent
{
    [SerializeField] private Image thumbImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Text rewardText;
    [SerializeField] private Text rewardCountText;
    [SerializeField] private Image reward1;
    [SerializeField] private Image reward2;
    [SerializeField] private Image reward3;
    [SerializeField] private Image reward4;
    [SerializeField] private Image reward5;
    [SerializeField] private Image startBtnDisabled;
    [SerializeField] private UEButton startBtn;
    [SerializeField] private Text priceText;
    [SerializeField] private UIStar star;

    [SerializeField] private GameObject startBtnObj;
    [SerializeField] private GameObject playingObj;
    [SerializeField] private GameObject lockedObj;

    private DungeonLiveData data;
    public DungeonLiveData Data
    {
        get => data;
        set => UpdateData(value);
    }

    public void OnClickPlay()
    {
        // With 5 keys and a cost of 3, the play goes ahead and leaves 2 keys. The data is saved
        // before PlayDungeon runs. With too few keys, only the disabled sound plays.
        if(GameObjectSingleton<DataManager>.Instance.UserData.key >= data.MetaData.key)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.UseKey(data.MetaData.key);
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            AudioManager.PlaySFX(SFX_UI.button_click);
            GameObjectSingleton<GameManager>.Instance.PlayDungeon(data);
        }
        else
        {
            AudioManager.PlaySFX(SFX_UI.button_disabled);
        }
    }

    /// <summary>
    /// Runs every frame. Nothing happens until Data has been set once.
    /// </summary>
    protected void Update()
    {
        if(data != null)
        {
            UpdateLiveData();
        }
    }

    private void UpdateData(DungeonLiveData data)
    {
        this.data = data;
        star.SetStar(this.data.MetaData.difficulty);
        // A reward slot is visible only when its id is above zero. Sprites are still assigned to
        // all five slots below.
        reward1.gameObject.SetActive(this.data.MetaData.reward1 > 0);
        reward2.gameObject.SetActive(this.data.MetaData.reward2 > 0);
        reward3.gameObject.SetActive(this.data.MetaData.reward3 > 0);
        reward4.gameObject.SetActive(this.data.MetaData.reward4 > 0);
        reward5.gameObject.SetActive(this.data.MetaData.reward5 > 0);
        // On tab 3 the reward ids are read as Badge values and the icons are resized to their
        // native size. Other tabs read them as Gem values and keep the slot size.
        if (this.data.MetaData.tab == 3)
        {
            reward1.sprite = ImageLoader.LoadBadgeIcon((Badge)this.data.MetaData.reward1, true);
            reward1.SetNativeSize();
            reward2.sprite = ImageLoader.LoadBadgeIcon((Badge)this.data.MetaData.reward2, true);
            reward2.SetNativeSize();
            reward3.sprite = ImageLoader.LoadBadgeIcon((Badge)this.data.MetaData.reward3, true);
            reward3.SetNativeSize();
            reward4.sprite = ImageLoader.LoadBadgeIcon((Badge)this.data.MetaData.reward4, true);
            reward4.SetNativeSize();
            reward5.sprite = ImageLoader.LoadBadgeIcon((Badge)this.data.MetaData.reward5, true);
            reward5.SetNativeSize();
        }
        else
        {
            reward1.sprite = ImageLoader.LoadGemIcon((Gem)this.data.MetaData.reward1, false);
            reward2.sprite = ImageLoader.LoadGemIcon((Gem)this.data.MetaData.reward2, false);
            reward3.sprite = ImageLoader.LoadGemIcon((Gem)this.data.MetaData.reward3, false);
            reward4.sprite = ImageLoader.LoadGemIcon((Gem)this.data.MetaData.reward4, false);
            reward5.sprite = ImageLoader.LoadGemIcon((Gem)this.data.MetaData.reward5, false);
        }
        priceText.text = this.data.MetaData.key.ToString();

        // For example, rewardMin 2 and rewardMax 5 give " x2~5".
        rewardCountText.text = $" x{this.data.MetaData.rewardMin}~{this.data.MetaData.rewardMax}";

        UpdateLiveData();
    }

    private void UpdateLiveData()
    {
        rewardText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.DUNGEON_MSE_REWARD);
        // Language.KR uses nameK. Every other language falls back to nameE.
        nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? data.MetaData.nameK : data.MetaData.nameE;
        priceText.text = data.MetaData.key.ToString();
        // The disabled overlay uses the same key comparison as OnClickPlay, so it shows exactly
        // when a click would be refused.
        startBtnDisabled.enabled = GameObjectSingleton<DataManager>.Instance.UserData.key < data.MetaData.key;
        // A locked dungeon shows only the lock. When unlocked, THEME mode shows the start button
        // and DUNGEON mode shows the playing marker. Any other mode shows neither.
        if (data.locked)
        {
            lockedObj.SetActive(true);
            startBtnObj.SetActive(false);
            playingObj.SetActive(false);
        }
        else
        {
            lockedObj.SetActive(false);
            startBtnObj.SetActive(GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.THEME);
            playingObj.SetActive(GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.DUNGEON);
        }
        
    }
}
