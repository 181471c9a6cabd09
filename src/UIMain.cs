/*
 * The main screen's HUD. It holds the top bar, the currency status, the battle info panel, the
 * tab contents and the theme blind, and hands each call on to the piece that does the work.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMain : GameObjectSingleton<UIMain>
{
    private const float THEME_BLIND_DURATION = 0.3f;

    [SerializeField] private UITop top;
    [SerializeField] private UIStatus status;
    [SerializeField] private UIBattleInfo battleInfo;
    [SerializeField] private UITabContents tabContents;
    [SerializeField] private CanvasGroup themeBlind;

    protected void Start()
    {
        UpdateLocalizeText();
    }

    /// <summary>
    /// Fades the blind in over the screen and returns how long that takes.
    /// </summary>
    public float ShowThemeBlind()
    {
        themeBlind.blocksRaycasts = true;
        StartCoroutine(UETool.AlphaTo(themeBlind, themeBlind.alpha, 1f, THEME_BLIND_DURATION));
        return THEME_BLIND_DURATION;
    }

    public void HideThemeBlind()
    {
        StartCoroutine(UETool.AlphaTo(themeBlind, themeBlind.alpha, 0f, THEME_BLIND_DURATION, () => themeBlind.blocksRaycasts = false));
    }

    public void SetStageInfo(int theme, int stage)
    {
        top.SetStageInfo(theme, stage);
    }

    public void SetStageInfo(string name, int difficulty)
    {
        top.SetStageInfo(name, difficulty);
    }

    public void SetPvpInfo()
    {
        top.SetPvpInfo();
    }

    public void SetDungeonTime(int leftSec)
    {
        top.SetDungeonTime(leftSec);
    }

    public void Refresh()
    {
        top.Refresh();
        top.UpdateUserData();
        tabContents.Refresh();
    }

    public void UpdateUserData()
    {
        top.UpdateUserData();
    }

    public void SetGoldAdded(BigNumber amount)
    {
        status.ShowGoldAdded(amount);
    }

    public void SetDiaAdded(int amount)
    {
        status.ShowDiaAdded(amount);
    }

    public void UpdateLocalizeText()
    {
        top.UpdateLocalizeText();
        tabContents.UpdateLocalizeText();
    }

    public void ShowChest()
    {
        top.ShowChest();
    }

    public void UpdateCPC()
    {
        top.UpdateCPC();
    }

    public void UpdateSpecialOrder()
    {
        top.UpdateSpecialOrder();
    }

    public void UpdateRankingData()
    {
        top.UpdateRankingData();
    }

    public void InitBattleInfo(PvpData pvpData)
    {
        battleInfo.InitBattleInfo(pvpData);
        battleInfo.Show();
    }

    public void UpdateBattleInfo(List<BattleInfo> myTeam, List<BattleInfo> opponentTeam)
    {
        battleInfo.UpdateBattleInfo(myTeam, opponentTeam);
    }

    public void CloseBattleInfo()
    {
        battleInfo.Hide();
    }
}
