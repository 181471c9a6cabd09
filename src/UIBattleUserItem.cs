/*
 * Draws one opponent card in the PvP list and starts a challenge against that opponent. Setting
 * Data fills in the name, level, rank, hero icon and deck slots. OnClickChallenge checks network
 * reachability, the UTC hour and the remaining battle count, then requests a battle from the
 * server. On success it spends one battle count and passes the returned battle info to
 * StartBattle. StartBattle builds the defender's heroes and hands them to GameManager.PlayPvp.
 */
using BEANS;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleUserItem : UEListComponent
{
    [SerializeField] private Image thumbImage;
    [SerializeField] private Text levelText;
    [SerializeField] private Text nameText;
    [SerializeField] private Text rankText;
    [SerializeField] private Text btnText;
    [SerializeField] private List<UIBattleHeroSlot> deckSlots;


    private NTUser data;
    public NTUser Data
    {
        get => data;
        set => SetData(value);
    }

    /// <summary>
    /// The checks run in order. The first one that fails shows a notice and returns before any
    /// network call.
    /// </summary>
    public void OnClickChallenge()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_NETWORK_ONLY_CONTENT);
            string okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, message, okBtn);
            return;
        }
        // GameManager.Now is converted to UTC, so challenges are blocked for the whole 00:00–00:59
        // UTC hour, whatever the local time zone.
        DateTime now = GameManager.Now;
        now = now.ToUniversalTime();
        if (now.Hour == 0)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_MSG_CANNOT_PLAY);
            string okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, message, okBtn);
            return;
        }
        // Zero or negative counts both block the challenge.
        if(GameObjectSingleton<DataManager>.Instance.UserData.battleCount <= 0)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_MSG_NOT_ENOUGH_COUNT);
            string okBtn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, message, okBtn);
            return;
        }
        LoadingPop.ShowPopup();
        GameObjectSingleton<NetworkManager>.Instance.RequestBattle(data, battleInfo =>
        {
            LoadingPop.HidePopup();
            // A null result means the request failed. The loading popup is hidden and no battle
            // count is spent.
            if(battleInfo == null)
            {
                return;
            }
            // The count is decremented only after the server returns battle info, and it is saved
            // before the battle starts.
            GameObjectSingleton<DataManager>.Instance.UserData.battleCount--;
            GameObjectSingleton<DataManager>.Instance.SaveUserData();
            StartBattle(battleInfo);
        });
    }

    private void SetData(NTUser data)
    {
        // Reactivates the card before filling it, so a hidden card becomes visible once it gets
        // data.
        if(!gameObject.activeSelf) gameObject.SetActive(true);

        this.data = data;
        nameText.text = data.name;
        levelText.text = data.level.ToString();
        // A rank of int.MaxValue is shown as "-". Any other rank gets "n0" formatting inside the
        // localized template.
        rankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), data.rank == int.MaxValue ? "-" : data.rank.ToString("n0"));
        thumbImage.sprite = ImageLoader.LoadHeroIcon(this.data.hid);
        thumbImage.SetNativeSize();

        // Slots past the deck size get null, so a reused card keeps no heroes from a previous
        // opponent.
        for (int i = 0; i < deckSlots.Count; i++)
        {
            if(i < data.deck.Count)
            {
                deckSlots[i].Data = data.deck[i];
            }
            else
            {
                deckSlots[i].Data = null;
            }
        }
        // The button label is optional. The Unity object check skips it when the reference is
        // unset or destroyed.
        if(btnText)
            btnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_TAB_CHALLENGE);
    }

    private void StartBattle(NTBattleInfo battleInfo)
    {
        // The opponent is taken as the battle's defender by defenceUid, not from the card's data.
        // If no user matches, no battle starts.
        NTBattleUser user = battleInfo.users.Find(data => data.uid.Equals(battleInfo.defenceUid));
        if (user == null) return;
        PvpData pvpData = new PvpData();
        pvpData.battleInfo = battleInfo;
        pvpData.battleUser = user;
        List<HeroLiveData> heroLiveDatas = new List<HeroLiveData>();
        // Heroes get indices 0, 1, 2… in deck order.
        int index = 0;
        foreach (NTDeck deck in user.deck)
        {
            HeroLiveData hld = new HeroLiveData(index++, deck.hid);
            hld.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(meta => meta.id == hld.metaId));
            hld.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(meta => meta.id == hld.metaId));
            // After ForceUp to the deck level, each stat is overridden only when present. String
            // stats are parsed as BigNumber only when non-empty, and numeric stats are applied
            // only when above zero. Otherwise the hero keeps what ForceUp and the metadata
            // produced.
            hld.ForceUp(deck.level);
            if (!string.IsNullOrEmpty(deck.atk)) hld.SetForceAtk(new BigNumber(deck.atk));
            if (!string.IsNullOrEmpty(deck.hp)) hld.SetForceHp(new BigNumber(deck.hp));
            if (!string.IsNullOrEmpty(deck.def)) hld.SetForceDef(new BigNumber(deck.def));
            if (deck.critical > 0) hld.SetCritical(deck.critical);
            if (deck.criRate > 0) hld.SetCriRate(deck.criRate);
            if (deck.atkSpeedUp > 0) hld.SetAtkSpeedUp(deck.atkSpeedUp);
            if (deck.range > 0) hld.SetAtkRange(deck.range);
            if (deck.speedUp > 0) hld.SetMoveSpeedUp(deck.speedUp);
            heroLiveDatas.Add(hld);
        }
        pvpData.oppositHeroDatas = heroLiveDatas;
        GameObjectSingleton<GameManager>.Instance.PlayPvp(pvpData);
    }
}
