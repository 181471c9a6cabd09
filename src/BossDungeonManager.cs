/*
 * Runs one boss dungeon session. Awake registers it as the active ThemeManager. Start waits for
 * the camera, loaded game data and a DungeonLiveData from SetDungeonData, then starts hero
 * spawning, a wave of random monsters and a countdown. The session ends through castle destroyed,
 * portal destroyed or the timer running out. Each path calls HandleResult, which stops the
 * coroutines, rolls gem rewards, saves user data, logs the run and shows the result popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossDungeonManager : ThemeManager
{
    private DungeonLiveData liveData;
    int spawnPosIndex;

    public void SetDungeonData(DungeonLiveData liveData) {
        this.liveData = liveData;
    }
    
    public override DungeonLiveData GetDungeonLiveData()
    {
        return liveData;
    }
    
    public override void Finish() {
        base.Finish();
    }
    
    /// <summary>
    /// Loss path: returns to the main theme and turns off dungeon auto play before paying out the
    /// reduced failure reward.
    /// </summary>
    public override void CastleDestoryed() {
        GameObjectSingleton<GameManager>.Instance.PlayTheme();
        GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
        HandleResult(false);
    }

    /// <summary>
    /// Win path: the clear flag and the unlock of the dungeon with the next id are saved before
    /// rewards are paid out. Nothing is unlocked when no dungeon has that id.
    /// </summary>
    public override void PortalDestoryed() {
        liveData.clear = true;
        DungeonLiveData next = GameObjectSingleton<DataManager>.Instance.DungeonLiveDatas.Find((DungeonLiveData live) => {
            return live.id == liveData.id + 1;
        });
        if(next != null) {
            next.locked = false;
        }
        GameObjectSingleton<DataManager>.Instance.SaveDungeonData();
        
        // Returns to the theme unless auto play is on and the player holds at least this dungeon's
        // key cost; in that case the scene is left as it is.
        if(!GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay || GameObjectSingleton<DataManager>.Instance.UserData.key < liveData.MetaData.key) {
            GameObjectSingleton<GameManager>.Instance.PlayTheme();
        }
        
        HandleResult(true);
    }

    public override void PostHeroDeath(Hero hero) {
        base.PostHeroDeath(hero);
    }

    /// <summary>
    /// Sets the shared instance without calling the base Awake.
    /// </summary>
    protected override void Awake() {
        ThemeManager.Instance = this;
    }

    protected override IEnumerator Start() {
        yield return new WaitUntil(() => GameObjectSingleton<CameraController>.Instance != null);
        GameObjectSingleton<CameraController>.Instance.SetTargetPositionX(GameObjectSingleton<CameraController>.Instance.CameraMinPosX, CameraMoveSpeed.NORMAL);

        // Waits until SetDungeonData has supplied liveData, so spawning and the timer never start
        // without it.
        yield return new WaitUntil(() => GameObjectSingleton<GameManager>.Instance.DataLoaded && liveData != null);
        
        AudioManager.PlayBGM(BGM.BGM_Boss_03);
        
        castle.Init(0);
        portal.Init(0);

        StartCoroutine(SpawnHeroes());
        StartCoroutine(SpawnMonsters());

        StartCoroutine(Timer());
    }

    protected override IEnumerator SpawnMonsters() {
        yield return StartCoroutine(SpawnWaveMonsters());
    }

    protected IEnumerator SpawnWaveMonsters() {
        // difficulty bounds which of the five base ids can be picked, so it is expected to be
        // between 1 and 5.
        int difficulty = liveData.MetaData.difficulty;
        
        int[] monsterId = new int[]
        {
            30061,
            30071,
            30081,
            30101,
            30111
        };

        List<MonsterLiveData> monsterLiveDatas = new List<MonsterLiveData>();
        
        int spawnCount = liveData.MetaData.spawnCount;
        int spawnLevel = liveData.MetaData.spawnLv;
    
        Debug.Log("Monster Count " + spawnCount);
        Debug.Log("Monster Level " + spawnLevel);
        
        for(int i = 0; i < spawnCount; i++) {
            // Example: difficulty 3 picks one of the first three ids and adds 0 to 2, so 30081 can
            // become 30083. At difficulty 2 or less, only 0 or 1 is added.
            int id = monsterId[Random.Range(0, difficulty)] + (difficulty > 2 ? Random.Range(0, 3) : Random.Range(0, 2));
            // The first five monsters appear at once with prePosX 7 down to 3. Later ones are
            // staggered half a second apart: i = 5 gives 0.5 and i = 6 gives 1.0.
            float spawnDelay = i < 5 ? 0 : (i - 4) / 2f;
            float prePosX = i < 5 ? (7 - i) : 0;
            monsterLiveDatas.Add(CreateMonsterLiveData(id, spawnLevel, spawnDelay, prePosX));
        }

        // This local hides the field of the same name. Spawn positions are used in turn, wrapping
        // back to 0 after the last one.
        int spawnPosIndex = 0;
        monsters = new List<Monster>();
        
        foreach(MonsterLiveData monsterLiveData in monsterLiveDatas) {
            Vector2 spawnPosition = monsterSpawnPositions[spawnPosIndex].position;
            StartCoroutine(SpawnMonster(spawnPosition, monsterLiveData));
            
            // One frame passes between each spawn start.
            yield return null;
            
            if(++spawnPosIndex == monsterSpawnPositions.Length) {
                spawnPosIndex = 0;
            }
        }
    }

    private void HandleResult(bool clear)
    {
        // Stops the timer and spawning coroutines started on this component before the payout.
        StopAllCoroutines();

        // The +1 makes rewardMax inclusive for the integer overload of Random.Range.
        int rewardCount = Random.Range(liveData.MetaData.rewardMin, liveData.MetaData.rewardMax + 1);

        if(!clear) {
            // Failure keeps a tenth of the roll, truncated, but at least one: 25 becomes 2, and 7
            // becomes 1.
            rewardCount = (int)Mathf.Max(1, rewardCount / 10f);
        }

        // Only reward slots with an id above zero take part, and each has an equal chance per
        // draw.
        List<int> availableRewards = new List<int>();
        if(liveData.MetaData.reward1 > 0) availableRewards.Add(liveData.MetaData.reward1);
        if(liveData.MetaData.reward2 > 0) availableRewards.Add(liveData.MetaData.reward2);
        if(liveData.MetaData.reward3 > 0) availableRewards.Add(liveData.MetaData.reward3);
        if(liveData.MetaData.reward4 > 0) availableRewards.Add(liveData.MetaData.reward4);
        if(liveData.MetaData.reward5 > 0) availableRewards.Add(liveData.MetaData.reward5);
        
        List<DungeonReward> resultRewards = new List<DungeonReward>();
        // Repeated draws of the same id add to one entry, so resultRewards holds each id once with
        // its count.
        for(int i = 0; i < rewardCount; i++) {
            int rewardId = availableRewards[Random.Range(0, availableRewards.Count)];
            DungeonReward dungeonReward = resultRewards.Find((DungeonReward r) => r.itemId == rewardId);
            if(dungeonReward != null) {
                dungeonReward.amount += 1;
            } else {
                resultRewards.Add(new DungeonReward(rewardId, 1));
            }
        }
        
        foreach(DungeonReward reward in resultRewards) {
            // Each reward id is matched to a gem entry by the gem enum's integer value, so reward
            // ids must equal those values.
            GameObjectSingleton<DataManager>.Instance.UserData.gemList.Find((g) => (int)g.gem == reward.itemId).amount += reward.amount;
        }
        
        GameObjectSingleton<DataManager>.Instance.SaveUserData();
        AnalyticsManager.DungeonPlay(liveData.MetaData.tab, liveData.MetaData.difficulty, clear);
        
        DungeonResultPop.ShowPopup(clear, resultRewards);
        
        // Clear missions exist for tabs 1 to 3; any other tab records no mission progress.
        if(clear) {
            switch(liveData.MetaData.tab) {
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

    private IEnumerator Timer() {
        float limitTime = liveData.MetaData.time;
        float currentTime = 0;

        // Shows the remaining whole seconds, truncated, so 12.7 seconds left displays as 12.
        // Running past the limit counts as a failure and is handled like a destroyed castle.
        while (currentTime <= limitTime) {
            int time = (int)(limitTime - currentTime);
            GameObjectSingleton<UIMain>.Instance.SetDungeonTime(time);
            // Uses unscaled time, so a speed buff that raises Time.timeScale does not shorten the
            // countdown.
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        GameObjectSingleton<UIMain>.Instance.SetDungeonTime(0);
        GameObjectSingleton<GameManager>.Instance.PlayTheme();
        GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
        HandleResult(false);
    }
}
