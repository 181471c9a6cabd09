/*
 * Renders one row of the resting-hero list. Assigning Data fills the icon, frame, stars and stats.
 * While data is set, Update refreshes the name, levels, stats and labels every frame, so level or
 * language changes appear without rebinding. The row's button moves its hero into battle when a
 * slot is free and then rebuilds both lists of the hero tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHeroAllItem : UEListComponent
{
    [SerializeField] private Image thumbImage;
    [SerializeField] private Image frameImage;
    [SerializeField] private Text forcedlevelText;
    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text atkText;
    [SerializeField] private Text hpText;
    [SerializeField] private Text defText;
    [SerializeField] private UIStar star;
    [SerializeField] private GameObject battleStateObj;
    [SerializeField] private GameObject moveToBattleBtn;

    [SerializeField] private Text moveToBattleText;
    [SerializeField] private Text inBattleText;

    private HeroLiveData data;
    /// <summary>
    /// Setting Data rebinds the whole row through SetData.
    /// </summary>
    public HeroLiveData Data
    {
        get { return data; }
        set { SetData(value); }
    }

    public void OnClickMoveToBattle()
    {
        int heroSlotCount = GameObjectSingleton<DataManager>.Instance.UserData.heroSlotCount;
        List<HeroLiveData> battleDatas = GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.FindAll((hero) => { return hero.state == HeroState.LIVE; });
        // Compares the number of heroes already in battle with the owned slot count. With 3 slots
        // and 3 LIVE heroes, the move is refused with a notice.
        if (battleDatas.Count >= heroSlotCount)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_SLOT);
            string okTitle = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, message, okTitle, null, null, null);
        }
        else
        {
            // Marking the hero LIVE and saving moves it. Rebuilding both lists then drops this row
            // from the rest list and adds the hero to the battle list.
            data.state = HeroState.LIVE;
            GameObjectSingleton<DataManager>.Instance.SaveHeroData();

            UIHeroContent.Instance.RefreshBattleList();
            UIHeroContent.Instance.RefreshRestList();
        }
    }

    public void OnClick()
    {
        UIHeroContent.Instance.ShowHeroDetail(Data);
    }
    
    protected void Update()
    {
        // Rows that have not been bound yet are skipped.
        if(data != null)
        {
            UpdateData();
            UpdateLevelStat();
        }
    }

    private void SetData(HeroLiveData data)
    {
        this.data = data;

        thumbImage.sprite = ImageLoader.LoadHeroIcon(this.data.metaId);
        thumbImage.SetNativeSize();
        frameImage.sprite = ImageLoader.LoadHeroFrame(this.data.MetaData.attr, this.data.MetaData.star);
        frameImage.SetNativeSize();
        star.SetStar(this.data.MetaData.star);
        // Base stats from the metadata show first; UpdateLevelStat then replaces them with the
        // computed stats.
        atkText.text = this.data.MetaData.atk.ToString();
        hpText.text = this.data.MetaData.hp.ToString();
        defText.text = this.data.MetaData.def.ToString();

        // The battle badge shows for LIVE heroes and the join button for resting ones.
        battleStateObj.SetActive(this.data.state == HeroState.LIVE);
        moveToBattleBtn.SetActive(this.data.state == HeroState.NONE);
        UpdateData();
        UpdateLevelStat();
    }

    private void UpdateData()
    {
        nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? data.MetaData.nameK : data.MetaData.nameE;
        // Forced level 0 shows nothing; any other value shows with a plus sign, e.g. +3.
        forcedlevelText.text = data.forcedLevel == 0 ? string.Empty : "+" + data.forcedLevel;
    }

    private void UpdateLevelStat()
    {
        // Level 0 shows nothing; other levels show with digit grouping, e.g. LV 1,250 under an
        // English culture.
        levelText.text = data.level == 0 ? string.Empty : ("LV " + data.level.ToString("n0"));
        forcedlevelText.text = data.forcedLevel == 0 ? string.Empty : "+" + data.forcedLevel;

        atkText.text = GameObjectSingleton<DataManager>.Instance.GetHeroAttack(data).ToString(1);
        hpText.text = GameObjectSingleton<DataManager>.Instance.GetHeroHp(data).ToString(1);
        defText.text = GameObjectSingleton<DataManager>.Instance.GetHeroDef(data).ToString(1);

        moveToBattleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_BT_JOIN_BATTLE);
        inBattleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_TAB_BATTLE);
    }
}
