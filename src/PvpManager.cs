/*
 * Runs a PvP battle as a ThemeManager. SetPvpData stores the match data and builds a damage record
 * for each hero on both teams. Start waits for the camera, loaded game data and that match data,
 * then starts the BGM, both spawn coroutines and a countdown. AddAccAttack adds damage to those
 * records and refreshes the battle UI. The battle ends when either side's hero list empties or the
 * countdown runs out; HandleResult then stops all coroutines, awards battle points, saves user
 * data and reports the result to the server, showing the result popup once it replies.
 */
using System.Collections;
using UnityEngine;

public class PvpManager : ThemeManager
{
    private PvpData pvpData;
    /// <summary>
    /// Next index into monsterSpawnPositions for an opponent hero; it wraps back to 0 after the
    /// last position.
    /// </summary>
    private int oppositHeroSpawnPosIndex = 0;

    public override bool IsPvp => true;

    /// <summary>
    /// One BattleInfo per hero, matched by cid; both lists are created in SetPvpData, which must
    /// run before AddAccAttack.
    /// </summary>
    System.Collections.Generic.List<BattleInfo> myTeamBattleInfos;
    System.Collections.Generic.List<BattleInfo> opponentTeamBattleInfos;

    /// <summary>
    /// Start waits until pvpData is set, so this call is what lets the battle begin. My team is
    /// every entry in HeroLiveDatas whose state is LIVE; the opponent team has one record for each
    /// entry in pvpData.oppositHeroDatas.
    /// </summary>
    public override void SetPvpData(PvpData pvpData)
    {
        this.pvpData = pvpData;

        // 내 팀 배틀 정보 초기화
        myTeamBattleInfos = new System.Collections.Generic.List<BattleInfo>();
        var heroes = GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.FindAll(
            (hero =>
                hero.state == HeroState.LIVE
            ));

        foreach (var hero in heroes)
        {
            myTeamBattleInfos.Add(
                new BattleInfo(
                    hero.metaId,
                    hero.forcedLevel));
        }

        // 상대편 팀 배틀 정보 설정
        opponentTeamBattleInfos = new System.Collections.Generic.List<BattleInfo>();
        foreach (var hero in pvpData.oppositHeroDatas)
        {
            opponentTeamBattleInfos.Add(new BattleInfo(hero.metaId, hero.forcedLevel));
        }

        GameObjectSingleton<UIMain>.Instance.InitBattleInfo(this.pvpData);
        GameObjectSingleton<UIMain>.Instance.UpdateBattleInfo(myTeamBattleInfos, opponentTeamBattleInfos);
    }

    /// <summary>
    /// Finds the first record with this cid on the chosen side. An unknown cid is ignored, but the
    /// UI is still refreshed; when two heroes share a cid, only the first record accumulates
    /// damage.
    /// </summary>
    public override void AddAccAttack(bool myTeam, int cid, BigNumber amount)
    {
        if (myTeam)
        {
            var battleInfo = myTeamBattleInfos.Find(info => info.cid == cid);
            if (battleInfo != null)
            {
                battleInfo.accAtkDamage += amount;
            }
        }
        else
        {
            var battleInfo = opponentTeamBattleInfos.Find(info => info.cid == cid);
            if (battleInfo != null)
            {
                battleInfo.accAtkDamage += amount;
            }
        }

        GameObjectSingleton<UIMain>.Instance.UpdateBattleInfo(myTeamBattleInfos, opponentTeamBattleInfos);
    }

    public override void Finish()
    {
        base.Finish();
        
    }

    /// <summary>
    /// heroes is the player's spawned list inherited from ThemeManager; removing the last one ends
    /// the match as a loss.
    /// </summary>
    public override void PostHeroDeath(Hero hero)
    {
        heroes.Remove(hero);

        if (heroes.Count <= 0)
        {
            GameObjectSingleton<GameManager>.Instance.PlayTheme();
            HandleResult(false);
            return;
        }
    }

    /// <summary>
    /// Mirrors PostHeroDeath: removing the last opponent ends the match as a win.
    /// </summary>
    public override void PostOppositHeroDeath(Hero hero)
    {
        oppositHeroes.Remove(hero);

        if (oppositHeroes.Count <= 0)
        {
            GameObjectSingleton<GameManager>.Instance.PlayTheme();
            HandleResult(true);
            return;
        }
    }

    /// <summary>
    /// StopAllCoroutines runs first, so Timer cannot reach HandleResult again and spawning stops.
    /// The uid sent is offenseUid on a win and defenceUid on a loss. Points come from config values
    /// cast to int. The win or loss counter and lastPvPMathingDay are saved locally before the
    /// network call, and the popup appears only in the server callback.
    /// </summary>
    private void HandleResult(bool win)
    {
        StopAllCoroutines();
        var opponentUid = win ? pvpData.battleInfo.offenseUid : pvpData.battleInfo.defenceUid;
        if (win)
        {
            GameObjectSingleton<DataManager>.Instance.UserData.AddBattlePoint(
                (int) GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.pvp_victory_point).value);
            GameObjectSingleton<DataManager>.Instance.UserData.acculatePvPWin++;
        }
        else
        {
            GameObjectSingleton<DataManager>.Instance.UserData.AddBattlePoint(
                (int) GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.pvp_defeat_point).value);
            GameObjectSingleton<DataManager>.Instance.UserData.acculatePvPLost++;
        }

        GameObjectSingleton<DataManager>.Instance.UserData.lastPvPMathingDay = 0;
        GameObjectSingleton<DataManager>.Instance.SaveUserData();

        LoadingPop.ShowPopup();
        GameObjectSingleton<NetworkManager>.Instance.BattleResult(pvpData.battleInfo, opponentUid,
            (battleInfo) =>
            {
                LoadingPop.HidePopup();
                GameObjectSingleton<UIMain>.Instance.CloseBattleInfo();
                GameObjectSingleton<UIMain>.Instance.Refresh();
                PvpResultPop.ShowPopup(battleInfo);
            });
    }

    /// <summary>
    /// Counts real time with unscaledDeltaTime, so time-scale changes do not slow it. The displayed
    /// seconds are truncated: with pvpData.time of 60 and 0.4 s elapsed, leftTime is 59. Running
    /// out of time counts as a loss.
    /// </summary>
    private IEnumerator Timer()
    {
        float currentTime = 0;

        float limitTime = pvpData.time;
        while (currentTime <= limitTime)
        {
            int leftTime = (int) (limitTime - currentTime);

            GameObjectSingleton<UIMain>.Instance.SetDungeonTime(leftTime);

            yield return new WaitForEndOfFrame();
            currentTime += Time.unscaledDeltaTime;
        }

        GameObjectSingleton<UIMain>.Instance.SetDungeonTime(0);
        GameObjectSingleton<GameManager>.Instance.PlayTheme();
        HandleResult(false);
    }

    /// <summary>
    /// Registers this instance as ThemeManager.Instance and does not call base.Awake.
    /// </summary>
    protected override void Awake()
    {
        ThemeManager.Instance = this;
    }

    /// <summary>
    /// Moves the camera to its minimum X first, then waits for both DataLoaded and SetPvpData, so
    /// the spawn and timer coroutines only start once pvpData is set.
    /// </summary>
    protected override IEnumerator Start()
    {
        yield return new WaitUntil(() => GameObjectSingleton<CameraController>.Instance != null);
        GameObjectSingleton<CameraController>.Instance.SetTargetPositionX(
            GameObjectSingleton<CameraController>.Instance.CameraMinPosX,
            CameraMoveSpeed.NORMAL);

        yield return new WaitUntil(() => GameObjectSingleton<GameManager>.Instance.DataLoaded && pvpData != null);

        AudioManager.PlayBGM(BGM.BGM_PVP, 0.5f);
        StartCoroutine(SpawnHeroes());
        StartCoroutine(SpawnOppsitHeroes());
        StartCoroutine(Timer());
    }

    /// <summary>
    /// Creates a fresh oppositHeroes list, then spawns one opponent for each entry, 0.5 seconds
    /// apart.
    /// </summary>
    private IEnumerator SpawnOppsitHeroes()
    {
        oppositHeroes = new System.Collections.Generic.List<Hero>();

        foreach (var liveData in pvpData.oppositHeroDatas)
        {
            SpawnOppsitHero(liveData);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Spawn positions are reused round-robin: with 3 positions and 5 opponents, the indices are 0,
    /// 1, 2, 0, 1. The index passed to Init is the one used for the position.
    /// </summary>
    private void SpawnOppsitHero(HeroLiveData liveData)
    {
        var spawnedHero = InstantiateHero(liveData.MetaData, monsterSpawnPositions[oppositHeroSpawnPosIndex].position);
        spawnedHero.Init(liveData, oppositHeroSpawnPosIndex, true);
        oppositHeroes.Add(spawnedHero);

        oppositHeroSpawnPosIndex++;
        if (oppositHeroSpawnPosIndex == monsterSpawnPositions.Length)
        {
            oppositHeroSpawnPosIndex = 0;
        }
    }
}
