/*
 * Runs one dungeon level for the theme scene from the DungeonLiveData passed to SetDungeonData.
 * Start waits for the camera, game data and that live data, then launches three coroutines: hero
 * spawning, monster spawning chosen by the level's tab, and a countdown timer. A level ends
 * through castle destruction, the timer running out, all heroes dying on tab 2, the portal
 * falling, or the monster dying on tab 3. Every ending goes through HandleResult, which stops all
 * coroutines, grants gem rewards, saves and shows the result popup. A clear also marks the level
 * and unlocks the next index in the same tab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonManager : ThemeManager
{
    private DungeonLiveData liveData;

    private int spawnPosIndex;

    #region Override Method
    public void SetDungeonData(DungeonLiveData liveData)
    {
        // Start's second WaitUntil holds until this has been set, so nothing spawns before it is
        // called.
        this.liveData = liveData;
    }

    public override DungeonLiveData GetDungeonLiveData()
    {
        return liveData;
    }

    public override void Finish()
    {
        base.Finish();
    }

    public override void CastleDestoryed()
    {
        // A loss always switches back to the theme and turns auto play off before results are
        // handled.
        GameObjectSingleton<GameManager>.Instance.PlayTheme();
        GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
        HandleResult(false);
    }

    public override void PortalDestoryed()
    {
        // Marks this level cleared and unlocks the next index of the same tab before saving, so
        // progress is stored even if the result popup is dismissed early.
        liveData.clear = true;
        var next = GetNextLevelData();
        if (next != null)
        {
            next.locked = false;
        }
        GameObjectSingleton<DataManager>.Instance.SaveDungeonData();

        // Auto play continues only when it is already on and the user's key is not below this
        // level's key. Otherwise the theme plays and auto play is switched off.
        if (!GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay ||
            GameObjectSingleton<DataManager>.Instance.UserData.key < liveData.MetaData.key)
        {
            GameObjectSingleton<GameManager>.Instance.PlayTheme();
            GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
        }
        HandleResult(true);
    }

    public override void PostHeroDeath(Hero hero)
    {
        // On tab 2 the base hero death handling is skipped, and the level is lost once the last
        // hero is removed from the list.
        if (liveData.MetaData.tab == 2)
        {
            heroes.Remove(hero);
            if (heroes.Count <= 0)
            {
                GameObjectSingleton<GameManager>.Instance.PlayTheme();
                GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
                HandleResult(false);
            }
        }
        else
        {
            base.PostHeroDeath(hero);
        }
    }

    public override void PostMonsterDeath(Monster monster)
    {
        // On tab 3 any monster death counts as a clear. That tab spawns only the single boss, so
        // this follows the same clear path as PortalDestoryed.
        if (liveData.MetaData.tab == 3)
        {
            liveData.clear = true;
            var next = GetNextLevelData();
            if (next != null)
            {
                next.locked = false;
            }
            GameObjectSingleton<DataManager>.Instance.SaveDungeonData();

            if (!GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay ||
                GameObjectSingleton<DataManager>.Instance.UserData.key < liveData.MetaData.key)
            {
                GameObjectSingleton<GameManager>.Instance.PlayTheme();
                GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
            }
            HandleResult(true);
        }
        else
        {
            base.PostMonsterDeath(monster);
        }
    }

    protected override void Awake()
    {
        // Only registers this instance as the active ThemeManager. The base Awake is not called.
        ThemeManager.Instance = this;
    }

    protected override IEnumerator Start()
    {
        yield return new WaitUntil(() => GameObjectSingleton<CameraController>.Instance != null);
        // Moves the camera to its minimum X before the level data is ready.
        GameObjectSingleton<CameraController>.Instance.SetTargetPositionX(GameObjectSingleton<CameraController>.Instance.CameraMinPosX,
            CameraMoveSpeed.NORMAL);
        
        // Both conditions are needed, because liveData is read immediately below.
        yield return new WaitUntil(() => GameObjectSingleton<GameManager>.Instance.DataLoaded && liveData != null);

        if (liveData.MetaData.tab == 1)
        {
            AudioManager.PlayBGM(BGM.BGM_Boss_01, 0.5f);
        }

        if (liveData.MetaData.tab == 2)
        {
            AudioManager.PlayBGM(BGM.BGM_Boss_02, 0.5f);
        }

        if (liveData.MetaData.tab == 3)
        {
            AudioManager.PlayBGM(BGM.BGM_Boss_03, 0.5f);
        }
        if (castle != null)
        {
            // The castle is initialised with 0, while the portal takes the level difficulty.
            castle.Init(0);
        }

        if (portal != null)
        {
            portal.Init(liveData.MetaData.difficulty);
        }

        // These run in parallel. HandleResult's StopAllCoroutines halts whichever are still
        // running when the level ends.
        StartCoroutine(SpawnHeroes());
        StartCoroutine(SpawnMonsters());
        StartCoroutine(Timer());
    }
    #endregion

    #region Coroutine Method
    protected override IEnumerator SpawnMonsters()
    {
        // Only one branch matches a given tab. Any other tab spawns no monsters.
        if (liveData.MetaData.tab == 1)
        {
            yield return StartCoroutine(SpawnWaveMonsters());
        }

        if (liveData.MetaData.tab == 2)
        {
            yield return StartCoroutine(SpawnSuddenDeathMonsters());
        }

        if(liveData.MetaData.tab == 3)
        {
            yield return StartCoroutine(SpawnBoss());
        }
    }

    protected IEnumerator SpawnWaveMonsters()
    {
        int currentDifficulty = liveData.MetaData.difficulty;
        int[] monsterIds = new int[] { 30061, 30071, 30081, 30101, 30111 };
        List<MonsterLiveData> monsterLiveData = new List<MonsterLiveData>();  // 소환한 몬스터 보관
        int monsterCount = liveData.MetaData.spawnCount; // 소환할 몬스터 수
        int monsterLevel = liveData.MetaData.spawnLv;// 몬스터 최종 레벨

        Debug.Log("Monster Count " + monsterCount);
        Debug.Log("Monster Level " + monsterLevel);

        /// 우선 몬스터의 데이터부터 준비
        for (int i = 0; i < monsterCount; i++)
        {
            // The base ID index is random below min(5, difficulty), and a random offset is added
            // whose range grows with difficulty. The offset is 0–1 up to difficulty 2, 0–2 for
            // 3–4, and 1–2 above 4. For example, at difficulty 3 the index is 0–2 and the offset
            // is 0–2.
            int monsterId = monsterIds[Random.Range(0, Mathf.Min(monsterIds.Length, currentDifficulty))] +
                (currentDifficulty > 2 ? (currentDifficulty > 4 ? Random.Range(1, 3) : Random.Range(0, 3)) : Random.Range(0, 2));

            // The first five monsters get no delay and prePosX 7, 6, 5, 4, 3. From the sixth on,
            // the delay rises by 0.5 each (i=5 gives 0.5, i=6 gives 1.0) and prePosX is 0.
            float spawnDelay = i < 5 ? 0 : (i - 4) / 2f;
            float prePosX = i < 5 ? 7 - i : 0;

            monsterLiveData.Add(CreateMonsterLiveData(monsterId, monsterLevel, spawnDelay, prePosX));
        }

        /// 데이터를 반영해서 몬스테 가져오기
        int spawnPosIndex = 0;
        monsters = new List<Monster>();

        foreach (MonsterLiveData spawnData in monsterLiveData)
        {
            // Spawn points are used in turn, wrapping back to the first after the last.
            Vector2 spawnPosition = monsterSpawnPositions[spawnPosIndex].position;
            
            StartCoroutine(SpawnMonster(spawnPosition, spawnData));
            // Waits one frame between starting each spawn coroutine.
            yield return null;

            if (++spawnPosIndex == monsterSpawnPositions.Length) spawnPosIndex = 0;
        }
    }

    protected IEnumerator SpawnSuddenDeathMonsters()
    {
        int currentDifficulty = liveData.MetaData.difficulty;
        int[] monsterIds = new int[] { 31001, 31002, 31003, 31004, 31005, 31006, 31007, 31008 };
        List<MonsterLiveData> monsterLiveData = new List<MonsterLiveData>();  // 소환한 몬스터 보관

        int monsterCount = liveData.MetaData.spawnCount; // 소환할 몬스터 수
        int monsterLevel = liveData.MetaData.spawnLv;// 몬스터 최종 레벨


        Debug.Log("Monster Count " + monsterCount);
        Debug.Log("Monster Level " + monsterLevel);
        for (int i = 0; i < monsterCount; i++)
        {
            // The index is random below difficulty + 3 and capped at the last array entry. For
            // example, difficulty 2 gives indices 0–4, and difficulty 5 or more can reach the cap.
            int monsterId = monsterIds[Mathf.Min(Random.Range(0, currentDifficulty + 3), monsterIds.Length - 1)];

            // Each monster's delay equals its order, and only the first three get prePosX 3, 2, 1.
            float spawnDelay = i;
            float prePosX = i < 3 ? 3 - i : 0;

            monsterLiveData.Add(CreateMonsterLiveData(monsterId, monsterLevel, spawnDelay, prePosX));
        }

        /// 데이터를 반영해서 몬스테 가져오기
        int spawnPosIndex = 0;
        monsters = new List<Monster>();

        foreach (MonsterLiveData spawnData in monsterLiveData)
        {
            Vector2 spawnPosition = monsterSpawnPositions[spawnPosIndex].position;
            StartCoroutine(SpawnMonster(spawnPosition, spawnData));
            yield return null;

            if (++spawnPosIndex == monsterSpawnPositions.Length) spawnPosIndex = 0;
        }
    }

    protected IEnumerator SpawnBoss()
    {
        // 단번에 몬스터 생성
        int monsterId = liveData.MetaData.spawnId;
        int monsterLevel = liveData.MetaData.spawnLv;// 몬스터 최종 레벨

        // The boss is created with zero delay and zero prePosX at the first spawn point.
        BossLiveData spawnData = CreateBossLiveData(monsterId, monsterLevel, 0, 0);
        Vector2 spawnPosition = monsterSpawnPositions[0].position;
        monsters = new List<Monster>();
        StartCoroutine(SpawnBoss(spawnPosition, spawnData));
        yield break;
    }

    private void HandleResult(bool clear)
    {
        // Also stops Timer and the spawn coroutines, so the countdown cannot trigger a second
        // result after a clear.
        StopAllCoroutines();

        List<DungeonReward> rewards = new List<DungeonReward>();
        // Each of the five reward IDs above 0 adds one reward. With integer Random.Range the upper
        // bound is exclusive, so a loss gives 1 up to rewardMin − 1 while a clear gives rewardMin
        // to rewardMax inclusive. For example, rewardMin 3 and rewardMax 5 yield 1–2 on a loss and
        // 3–5 on a clear.
        if (!clear)
        {
            if (liveData.MetaData.reward1 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward1, Random.Range(1, liveData.MetaData.rewardMin)));
            }

            if (liveData.MetaData.reward2 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward2, Random.Range(1, liveData.MetaData.rewardMin)));
            }

            if (liveData.MetaData.reward3 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward3, Random.Range(1, liveData.MetaData.rewardMin)));
            }

            if (liveData.MetaData.reward4 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward4, Random.Range(1, liveData.MetaData.rewardMin)));
            }

            if (liveData.MetaData.reward5 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward5, Random.Range(1, liveData.MetaData.rewardMin)));
            }
        }
        else
        {
            if (liveData.MetaData.reward1 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward1, 
                    Random.Range(liveData.MetaData.rewardMin, liveData.MetaData.rewardMax + 1)));
            }

            if (liveData.MetaData.reward2 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward2, 
                    Random.Range(liveData.MetaData.rewardMin, liveData.MetaData.rewardMax + 1)));
            }

            if (liveData.MetaData.reward3 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward3, 
                    Random.Range(liveData.MetaData.rewardMin, liveData.MetaData.rewardMax + 1)));
            }

            if (liveData.MetaData.reward4 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward4, 
                    Random.Range(liveData.MetaData.rewardMin, liveData.MetaData.rewardMax + 1)));
            }

            if (liveData.MetaData.reward5 > 0)
            {
                rewards.Add(new DungeonReward(liveData.MetaData.reward5, 
                    Random.Range(liveData.MetaData.rewardMin, liveData.MetaData.rewardMax + 1)));
            }
        }

        foreach (var reward in rewards)
        {
            // Adds each amount to the gem entry whose gem enum value equals the reward's item ID.
            GameObjectSingleton<DataManager>.Instance.UserData.gemList.Find(g => (int)g.gem == reward.itemId).amount += reward.amount;
        }

        GameObjectSingleton<DataManager>.Instance.SaveUserData();

        AnalyticsManager.DungeonPlay(liveData.MetaData.tab, liveData.MetaData.difficulty, clear);

        DungeonResultPop.ShowPopup(clear, rewards);

        if (clear)
        {
            // Mission progress is reported only on a clear, keyed by tab 1–3.
            switch (liveData.MetaData.tab)
            {
                case 1:
                    GameObjectSingleton<MissionManager>.Instance.Dungeon1Clear();
                    break;
                case 2:
                    GameObjectSingleton<MissionManager>.Instance.Dungeon2Clear();
                    break;
                case 3:
                    GameObjectSingleton<MissionManager>.Instance.Dungeon3Clear();
                    break;
            }
        }
    }

    private IEnumerator Timer()
    {
        // Elapsed time uses unscaled delta, so game time scaling does not change the countdown.
        for (float currentTime = 0.0f, limitTime = liveData.MetaData.time;
            currentTime <= limitTime;
            currentTime += Time.unscaledDeltaTime)
        {
            // Remaining time is truncated to whole seconds. For example, limit 60 with 0.4 elapsed
            // shows 59.
            int timeToSecond = (int)(limitTime - currentTime);
            GameObjectSingleton<UIMain>.Instance.SetDungeonTime(timeToSecond);
            yield return new WaitForEndOfFrame();
        }

        // Reaching the limit is handled as a loss.
        GameObjectSingleton<UIMain>.Instance.SetDungeonTime(0);
        GameObjectSingleton<GameManager>.Instance.PlayTheme();
        GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
        HandleResult(false);
    }
    #endregion

    private DungeonLiveData GetNextLevelData()
    {
        // Returns null when no level with the next index exists in this tab, which the callers
        // check before unlocking.
        return GameObjectSingleton<DataManager>.Instance.DungeonLiveDatas.Find(live=>
        live.MetaData.tab == liveData.MetaData.tab && live.MetaData.index == liveData.MetaData.index + 1);
    }
}
