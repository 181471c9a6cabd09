/*
 * Displays one hero that was just obtained or promoted, with its UI model, star count and name,
 * and lets the player move it into battle. ShowPopup stores the hero and the popup type before
 * Init runs, because Init reads both to choose the title and sound and to spawn the hero's UI
 * prefab under heroSlot. Moving to battle counts heroes already in the LIVE state against the
 * user's heroSlotCount and refuses when the lineup is full.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroPop : UEPopup
{
    [SerializeField] Transform heroSlot;
    [SerializeField] Text titleText;
    [SerializeField] Text nameText;
    [SerializeField] UIStar heroStar;
    [SerializeField] Text btnBattleText;
    [SerializeField] Text btnRestText;

    /// <summary>
    /// Set by Show before Init; both Init and OnClickMoveToBattle read it.
    /// </summary>
    private HeroLiveData liveData;
    private HeroPopType type;

    public static HeroPop ShowPopup(HeroLiveData liveData, HeroPopType type)
    {
        var popup = GetInstantiateComponent<HeroPop>("Prefabs/UI/Pop/HeroPop");
        popup.Show(liveData, type);
        return popup;
    }

    public void Show(HeroLiveData liveData, HeroPopType type)
    {
        base.Show(DEFAULT_TWEEN_DURATION, true);
        this.liveData = liveData;
        this.type = type;
        Init();
    }
    public void Hide()
    {
        base.Hide(DEFAULT_TWEEN_DURATION, true);
    }

    public void OnClickMoveToBattle()
    {
        int maxSlotCount = GameObjectSingleton<DataManager>.Instance.UserData.heroSlotCount;
        // Example: heroSlotCount 5 with five LIVE heroes gives count 5 >= 5, so the slot-full
        // notice appears and the hero's state stays unchanged.
        int count = GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.FindAll(hero => hero.state == HeroState.LIVE).Count;
        if (count >= maxSlotCount)
        {
            //overflow
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string msg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_SLOT);
            string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, msg, btn, null, null, null);
            return;
        }

        // The state is changed on the shared live data object itself, then saved, and both hero
        // lists are refreshed so the hero moves from rest to battle.
        liveData.state = HeroState.LIVE;
        GameObjectSingleton<DataManager>.Instance.SaveHeroData();
        UIHeroContent.Instance.RefreshBattleList();
        UIHeroContent.Instance.RefreshRestList();
        Hide();
    }

    // private methods
    private void Init()
    {
        var metaData = GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(m => m.id == liveData.metaId);
        Instantiate(liveData.metaId);
        heroStar.SetStar(metaData.star);
        // Only Korean uses nameK; every other language shows nameE.
        nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? metaData.nameK : metaData.nameE;

        btnBattleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_BT_JOIN_BATTLE);
        btnRestText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_BT_REST);

        // Types other than NEW and ADVANCEMENT leave the title as it is and play no sound.
        if (type == HeroPopType.NEW)
        {
            titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_NEW);
            AudioManager.PlaySFX(SFX_UI.tws_sfx_new_hero);
        }
        else if (type == HeroPopType.ADVANCEMENT)
        {
            titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_ADT_SUCCESS);
            AudioManager.PlaySFX(SFX_UI.sfx_hero_gradeup);
        }
    }

    /// <summary>
    /// Loads the prefab named UI_ followed by the hero id from Resources, parents it to heroSlot at
    /// the local origin and scales it by 2.5. Its own Instantiate(origin) call takes a GameObject,
    /// so it resolves to Object.Instantiate and not back to this int overload.
    /// </summary>
    private void Instantiate(int hid)
    {
        var origin = Resources.Load<GameObject>("Prefabs/Hero/UI/UI_" + hid);
        var newGo = Instantiate(origin);
        newGo.transform.SetParent(heroSlot);
        newGo.transform.localPosition = Vector3.zero;
        newGo.transform.localScale = Vector3.one * 2.5f;
    }
}
