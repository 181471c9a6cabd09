/*
 * Battle-screen panel showing both players' names and, for each team, a damage leaderboard of
 * heroes. UpdateBattleInfo sorts each team by accumulated attack damage and stamps every entry
 * with its team's top damage, so the items can draw relative gauges. It then fills the fixed slot
 * lists, clearing slots beyond the team size. The exit button acts only in PvP mode, where it asks
 * for confirmation before returning to the theme.
 */
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleInfo : MonoBehaviour
{
    [SerializeField] private Text myNameText;
    [SerializeField] private Text opponentNameText;
    [SerializeField] private Text exitBtnText;
    [SerializeField] private List<UIBattleInfoItem> myTeamInfos;
    [SerializeField] private List<UIBattleInfoItem> opponentTeamInfos;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClickExit()
    {
        AudioManager.PlaySFX(SFX_UI.button_click);

        // Outside PvP mode the button plays its click sound and does nothing else.
        if (GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.PVP)
        {
            string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_BACK_PVP);
            string yes = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
            string no = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
            MessagePop.ShowPopup(title, message, yes, () =>
            {
                // Only the yes answer leaves the battle, by playing the theme and hiding this
                // panel.
                GameObjectSingleton<GameManager>.Instance.PlayTheme();
                Hide();
            }, no);
        }
    }

    public void InitBattleInfo(PvpData pvpData)
    {
        myNameText.text = NetworkManager.User.name;
        opponentNameText.text = pvpData.battleUser.name;
    }

    public void UpdateBattleInfo(List<BattleInfo> myTeam, List<BattleInfo> opponentTeam)
    {
        UpdateMyTeamInfos(myTeam);
        UpdateOpponentTeamInfos(opponentTeam);
    }

    private void OnEnable()
    {
        exitBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_EXIT);
    }

    private void UpdateMyTeamInfos(List<BattleInfo> myTeam)
    {
        // Sorts the caller's list in place, highest accumulated damage first, so slot 0 shows the
        // top hitter.
        myTeam.Sort((d1, d2) =>
        {
            if (d2.accAtkDamage == d1.accAtkDamage)
                return 0;
            else
                return d2.accAtkDamage > d1.accAtkDamage ? 1 : -1;
        });
        // Starts at 0, so a team whose damages are all 0 keeps a top of 0 and its items draw empty
        // gauges.
        BigNumber topAtkDamage = 0;
        foreach (var info in myTeam)
        {
            if (topAtkDamage < info.accAtkDamage)
                topAtkDamage = info.accAtkDamage;
        }
        // Slots are fixed in the inspector: with 5 slots and 3 heroes, slots 3 and 4 get null and
        // hide.
        for (var i = 0; i < myTeamInfos.Count; i++)
        {
            if (i < myTeam.Count)
            {
                myTeam[i].topAtkDamage = topAtkDamage;
                myTeamInfos[i].Data = myTeam[i];
            }
            else
            {
                myTeamInfos[i].Data = null;
            }
        }
    }

    private void UpdateOpponentTeamInfos(List<BattleInfo> opponentTeam)
    {
        // Applies the same ordering and top-damage rule as the player's team to the opponent's
        // list and slots.
        opponentTeam.Sort((d1, d2) =>
        {
            if (d2.accAtkDamage == d1.accAtkDamage)
                return 0;
            else
                return d2.accAtkDamage > d1.accAtkDamage ? 1 : -1;
        });
        BigNumber topAtkDamage = 0;
        foreach (var info in opponentTeam)
        {
            if (topAtkDamage < info.accAtkDamage)
                topAtkDamage = info.accAtkDamage;
        }

        for (var i = 0; i < opponentTeamInfos.Count; i++)
        {
            if (i < opponentTeam.Count)
            {
                opponentTeam[i].topAtkDamage = topAtkDamage;
                opponentTeamInfos[i].Data = opponentTeam[i];
            }
            else
            {
                opponentTeamInfos[i].Data = null;
            }
        }
    }
}
