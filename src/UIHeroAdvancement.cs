/*
 * Runs the hero advancement panel. ShowAdvancement loads the chosen hero, its current and
 * next-grade metadata, and the resting heroes of the same star that can serve as materials, then
 * fills the labels, icons, stars and material slots. Slots call back through RequestAddMaterial
 * and RequestRemoveMaterial, which move a hero between the candidates and materials lists so it
 * sits in only one of them. OnClickAdvancement checks the dia cost and then the material count.
 * After confirmation it spends the dia, replaces the hero and its materials with one new hero of
 * the next grade, saves, refreshes the hero tab and shows the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHeroAdvancement : MonoBehaviour
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text diffTitleText;

    [SerializeField] private Text beforeNameText;
    [SerializeField] private Text beforePowerUpText;
    [SerializeField] private Text beforeAtkTitleText;
    [SerializeField] private Text beforeAtkText;
    [SerializeField] private Text beforeHpTitleText;
    [SerializeField] private Text beforeHpText;
    [SerializeField] private Text beforeDefTitleText;
    [SerializeField] private Text beforeDefText;

    [SerializeField] private Text afterNameText;
    [SerializeField] private Text afterPowerUpText;
    [SerializeField] private Text afterAtkTitleText;
    [SerializeField] private Text afterAtkText;
    [SerializeField] private Text afterHpTitleText;
    [SerializeField] private Text afterHpText;
    [SerializeField] private Text afterDefTitleText;
    [SerializeField] private Text afterDefText;

    [SerializeField] private Text materialTitleText;
    [SerializeField] private Text materialCountText;

    [SerializeField] private Text advancementBtnText;
    [SerializeField] private Text diaPriceText;

    [SerializeField] private Text guideText;

    [SerializeField] private UIStar beforeStar;
    [SerializeField] private UIStar afterStar;
    [SerializeField] private UIStar materialStar;

    [SerializeField] private Transform beforeSlot;
    [SerializeField] private Transform afterSlot;

    // 재료 슬롯
    [SerializeField] private List<UIHeroMaterialSlot> slots = null;

    // 재료 후보
    private List<HeroLiveData> candidates = new List<HeroLiveData>();

    // 현재 등록된 재료
    private List<HeroLiveData> materials = new List<HeroLiveData>();

    /// <summary>
    /// These hold the hero being advanced and its current metadata and cost rows. InitData sets
    /// them and every later step reads them, so the panel must be opened through ShowAdvancement
    /// before any button or localization call uses them.
    /// </summary>
    private HeroLiveData beforeLiveData;
    private HeroMetaData beforeData;
    private HeroCostMetaData beforeCostData;
    /// <summary>
    /// Metadata and cost rows of the grade the hero becomes, found by the id one above beforeData's
    /// id.
    /// </summary>
    private HeroMetaData afterData;
    private HeroCostMetaData afterCostData;
    
    public void UpdateLocalizeText()
    {
        // InitTexts reads beforeData and afterData, which exist only after ShowAdvancement. An
        // inactive panel gets fresh texts from InitData on its next show anyway.
        if (gameObject.activeSelf)
        {
            InitTexts();
        }
    }

    public void ShowAdvancement(HeroLiveData data)
    {
        // Data is loaded before the panel is activated, so it never appears with labels left over
        // from a previous hero.
        InitData(data);

        gameObject.SetActive(true);
    }

    // 닫기 버튼 입력 처리
    public void OnClickClose()
    {
        gameObject.SetActive(false);
    }

    public void OnClickAdvancement()
    {
        // The cost check comes first. With too little dia the material count is not checked, and
        // the popup's yes button opens the shop on its dia tab.
        if (beforeCostData.costAdvancement > GameObjectSingleton<DataManager>.Instance.UserData.dia)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_DIA);
            string yesTitle = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
            string noTitle = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
            MessagePop.ShowPopup(title, message, yesTitle, delegate
            {
                GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
                UIShopContent.Instance.ShowDiaTab();
            }, noTitle, null);
        }
        else if (beforeCostData.heroAmount > materials.Count)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            // This notice is reached only with enough dia. It blocks the advancement while fewer
            // materials are registered than heroAmount, e.g. 1 registered when 2 are required.
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_ADT_NOT_ENOUGH_MAT);
            string okTitle = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, message, okTitle, null, null, null);
        }
        else
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_ADVANCEMENT_HEP);
            string yesTitle = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
            string noTitle = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
            // Nothing changes until the player confirms, and the dia is charged inside this
            // callback.
            MessagePop.ShowPopup(title, message, yesTitle, delegate
            {
                // Every change below runs only when the purchase succeeds. A false result leaves
                // the roster, the lists and the panel as they were.
                if (GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia(beforeCostData.costAdvancement) == true)
                {
                    AnalyticsManager.UseDia(beforeCostData.costAdvancement, AnalyticsManager.DIA_CAT_USE.ADVANCEMENT);

                    // 재료 총 전투력 지급
                    long totalForcedLevelPrice = beforeLiveData.GetTotalForceLevelPrice();
                    // The payout is the forced-level total of the hero being advanced. It is added
                    // to heroP and saved at once.
                    GameObjectSingleton<DataManager>.Instance.UserData.heroP += totalForcedLevelPrice;
                    GameObjectSingleton<DataManager>.Instance.SaveUserData();
                    
                    // 데이터에서 제거
                    GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Remove(beforeLiveData);
                    // Materials are removed by reference, alongside the advanced hero, so all of
                    // them leave the roster.
                    foreach (HeroLiveData data in materials)
                    {
                        GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Remove(data);
                    }

                    // 새로운 영웅 추가
                    HeroLiveData liveData = new HeroLiveData(GameObjectSingleton<DataManager>.Instance.UserData.lastHeroId++, afterData.id).SetState(HeroState.NONE);
                    // The new hero took the current lastHeroId and the counter moved on: with 57
                    // stored, the hero gets id 57 and 58 remains. Its metadata and cost rows are
                    // found by its meta id, which is afterData.id, and it starts in the resting
                    // state.
                    liveData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find((data) => { return data.id == liveData.metaId; }));
                    liveData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find((data) => { return data.id == liveData.metaId; }));
                    GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Add(liveData);

                    GameObjectSingleton<DataManager>.Instance.SaveHeroData();
                    // This second user save persists the advanced lastHeroId, which changed after
                    // the first save.
                    GameObjectSingleton<DataManager>.Instance.SaveUserData();
                    
                    // 영웅 UI 업데이트
                    UIHeroContent.Instance.HideDetail();
                    UIHeroContent.Instance.RefreshBattleList();
                    UIHeroContent.Instance.RefreshRestList();
                    // The advanced hero may have been in battle, so the scene hero whose LiveData
                    // is the old live data is pulled out.
                    ThemeManager.Instance.PulloutHero(ThemeManager.Instance.Heros.Find((h) => { return h.LiveData == beforeLiveData; }));

                    gameObject.SetActive(false);

                    // 일단 강화되면 클라이언트 저장하면서 네트워크에 Update 다시 요청한다. (DB or BI 최신화 요청)
                    GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, (bool updated) => { });
                    // 결과 보여주기
                    HeroPop
                        .ShowPopup(liveData, HeroPopType.ADVANCEMENT)
                        .SetOnCompleteHide(() =>
                        {
                            // The cloud save runs only after the result popup is hidden.
                            GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(false, (bool success) => { });
                        });
                }
            }, noTitle, null);
        }
    }

    /// <summary>
    /// Opens the picker on the current candidates. A non-null pick moves from candidates to
    /// materials and appears in the given slot; a null result changes nothing.
    /// </summary>
    public void RequestAddMaterial(UIHeroMaterialSlot slot)
    {
        AdvancementHeroSelectPop.ShowPopup(candidates, delegate (HeroLiveData selected)
        {
            if (selected != null)
            {
                materials.Add(selected);
                candidates.Remove(selected);
                slot.SetMaterial(selected);
                UpdataMaterialCount();
            }
        });
    }

    public void RequestRemoveMaterial(UIHeroMaterialSlot slot)
    {
        // Reverses the add: the slot's hero goes back into the candidates so the picker can offer
        // it again, then the slot is emptied.
        materials.Remove(slot.Material);
        candidates.Add(slot.Material);
        slot.SetMaterial(null);
        UpdataMaterialCount();
    }

    /// <summary>
    /// Registers a material without touching any slot, so only the counter shows the change.
    /// </summary>
    public void AddMaterial(HeroLiveData liveData)
    {
        materials.Add(liveData);
        candidates.Remove(liveData);

        UpdataMaterialCount();
    }

    /// <summary>
    /// Both lists are reset on every opening, so materials picked for a previous hero never carry
    /// over.
    /// </summary>
    private void InitData(HeroLiveData data)
    {
        beforeLiveData = data;
        beforeData = data.MetaData;
        beforeCostData = data.CostMetaData;

        candidates.Clear();
        materials.Clear();

        // The next grade is the metadata whose id is one higher, e.g. id 1203 advances to 1204.
        // Cost data is matched on the same id.
        afterData = GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find((HeroMetaData m) => { return m.id == beforeData.id + 1; });
        afterCostData = GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find((HeroCostMetaData m) => { return m.id == beforeData.id + 1; });

        // Texts are built only after beforeData and afterData are set, since InitTexts reads both.
        InitTexts();

        foreach (HeroLiveData d in GameObjectSingleton<DataManager>.Instance.HeroLiveDatas)
        {
            // A candidate shares the hero's star, is resting (state NONE) and is not the hero
            // itself. Heroes in battle therefore never appear as materials.
            if (d.MetaData.star == beforeData.star
                && d.state == HeroState.NONE
                && d != beforeLiveData)
            {
                candidates.Add(d);
            }
        }

        while (beforeSlot.childCount > 0)
        {
            // DestroyImmediate removes the child at once, so childCount drops and the loop ends. A
            // deferred destroy would leave the count unchanged and the loop would never finish.
            DestroyImmediate(beforeSlot.GetChild(0).gameObject);
        }
        Instantiate(beforeSlot, beforeData.id);

        while (afterSlot.childCount > 0)
        {
            DestroyImmediate(afterSlot.GetChild(0).gameObject);
        }
        Instantiate(afterSlot, afterData.id);

        beforeStar.SetStar(beforeData.star);
        materialStar.SetStar(beforeData.star);
        afterStar.SetStar(afterData.star);

        for (int i = 0; i < slots.Count; ++i)
        {
            slots[i].Init(this);
            // Slots from index heroAmount onward are closed. For example, with 4 slots and
            // heroAmount 2, slots 2 and 3 close.
            if (i >= beforeCostData.heroAmount)
            {
                slots[i].SetClosed();
            }
        }
    }

    /// <summary>
    /// This two-argument overload is separate from Unity's Instantiate, which it calls. It loads
    /// the prefab named UI_ plus the hero id from Resources, parents it under the slot at its
    /// origin and scales it by 1.5.
    /// </summary>
    private void Instantiate(Transform slot, int hid)
    {
        GameObject icon = Instantiate(Resources.Load<GameObject>("Prefabs/Hero/UI/UI_" + hid));
        icon.transform.SetParent(slot);
        icon.transform.localPosition = Vector3.zero;
        icon.transform.localScale = Vector3.one * 1.5f;
    }

    private void InitTexts()
    {
        titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_ADT_TITLE);
        diffTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_ADT_STAT_CHANGE);

        // The Korean name is used when the game language is KR and the English name for any other
        // language.
        beforeNameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? beforeData.nameK : beforeData.nameE;
        beforePowerUpText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_ADT_MAX_POWER) + " +" + beforeCostData.maxLevel;
        beforeAtkTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.STAT_ATTACK) + " : ";
        beforeHpTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.STAT_HP) + " : ";
        beforeDefTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.STAT_DEF) + " : ";
        beforeAtkText.text = beforeData.atk.ToString();
        beforeHpText.text = beforeData.hp.ToString();
        beforeDefText.text = beforeData.def.ToString();

        afterNameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? afterData.nameK : afterData.nameE;
        afterPowerUpText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_ADT_MAX_POWER) + " +" + afterCostData.maxLevel;
        afterAtkTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.STAT_ATTACK) + " : ";
        afterHpTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.STAT_HP) + " : ";
        afterDefTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.STAT_DEF) + " : ";
        afterAtkText.text = afterData.atk.ToString();
        afterHpText.text = afterData.hp.ToString();
        afterDefText.text = afterData.def.ToString();

        materialTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_ADT_CONDITION);

        advancementBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_ADVANCEMENT);
        // The price is formatted with digit grouping, e.g. 12000 shows as 12,000 under an English
        // culture.
        diaPriceText.text = beforeCostData.costAdvancement.ToString("n0");

        guideText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.HERO_ADT_GUIDE1);

        UpdataMaterialCount();
    }

    private void UpdataMaterialCount()
    {
        // Shows registered against required materials, e.g. 1/3.
        materialCountText.text = materials.Count + "/" + beforeCostData.heroAmount;
    }
}
