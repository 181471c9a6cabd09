/*
 * Runs one stage: it spawns heroes and monster waves, finds targets for attacks, keeps the camera
 * and backgrounds following the fight, and reacts to deaths and tower destruction. Start waits for
 * the camera, the loaded data and the stage data from SetStageMetaData. It then starts the hero
 * and monster spawn coroutines, which create the heroes and monsters lists. The Find methods, the
 * death handlers and Update all read those lists. The castle and portal end the stage by calling
 * CastleDestoryed or PortalDestoryed. Finish destroys every spawned unit and the manager itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ThemeManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so it points to the most recently awoken manager.
    /// </summary>
    public static ThemeManager Instance { get; set; }

    public MapData mapData;

    [SerializeField]
    protected Camera themeCamera;
    public Camera ThemeCamera { get { return themeCamera; } }

    [SerializeField]
    protected List<SpriteRenderer> backgrounds;
    [SerializeField]
    protected Transform[] heroSpawnPositions;
    [SerializeField]
    protected Transform[] monsterSpawnPositions;
    [SerializeField]
    protected Castle castle;
    [SerializeField]
    protected Portal portal;

    protected List<Hero> heroes;
    protected List<Hero> oppositHeroes;
    protected List<Monster> monsters;
    /// <summary>
    /// These return the live lists, so callers see and can change the manager's own collections.
    /// </summary>
    public List<Monster> Monsters { get { return monsters; } }
    public List<Hero> Heros { get { return heroes; } }
    public List<Hero> OppositHeros { get { return oppositHeroes; } }
    protected int heroSpawnPosIndex;
    protected int currentStage;
    public int CurrentStage { get { return currentStage; } }
    protected StageMetaData metaData;
    public virtual bool IsPvp { get { return false; } }

    public virtual DungeonLiveData GetDungeonLiveData() {
        return null;
    }

    /// <summary>
    /// Must be called for the stage to begin: Start waits until metaData is non-null.
    /// </summary>
    public void SetStageMetaData(int stage, StageMetaData metaData) {
        currentStage = stage;
        this.metaData = metaData;
    }
    public virtual void SetPvpData(PvpData pvpData) {

    }

    public virtual void AddAccAttack(bool myTeam, int cid, BigNumber amount) {

    }

    /// <summary>
    /// Returns the monster whose x is closest to posX within the inclusive window posX ± range.
    /// Equal distances keep the one found first. The portal is returned only if no monster is in
    /// range.
    /// </summary>
    public ITargetable FindMonster(float posX, float range) {
        if (monsters != null) {
            Monster target = null;
            foreach (Monster monster in monsters) {
                float monsterPosX = monster.transform.position.x;
                if (monsterPosX <= posX + range && monsterPosX >= posX - range)
                {
                    if (target == null || Mathf.Abs(posX - monsterPosX) < Mathf.Abs(posX - target.transform.position.x)) {
                        target = monster;
                    }
                }
            }
            if (target != null) {
                return target;
            }
        }
        // Unity's bool conversion also treats a destroyed portal as absent.
        if (portal) {
            float portalPosX = portal.transform.position.x;
            if (portalPosX <= posX + range && portalPosX >= posX - range) {
                return portal;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns every monster whose position lies in the rectangle, plus the portal if it does too;
    /// the list is empty rather than null when nothing matches.
    /// </summary>
    public List<ITargetable> FindMonsterAll(Rect range) {
        List<ITargetable> targets = new List<ITargetable>();
        if (monsters != null) {
            foreach (Monster monster in monsters) {
                if (range.Contains(monster.transform.position)) {
                    targets.Add(monster);
                }
            }
        }
        if (portal && range.Contains(portal.transform.position)) {
            targets.Add(portal);
        }
        return targets;
    }

    /// <summary>
    /// Mirrors FindMonster for the player's heroes. It falls back to the castle when no hero is in
    /// the window.
    /// </summary>
    public ITargetable FindHero(float posX, float range) {
        if (heroes != null) {
            Hero target = null;
            foreach (Hero hero in heroes) {
                float heroPosX = hero.transform.position.x;
                if (heroPosX <= posX + range && heroPosX >= posX - range) {
                    if (target == null || Mathf.Abs(posX - heroPosX) < Mathf.Abs(posX - target.transform.position.x)) {
                        target = hero;
                    }
                }
            }
            if (target != null) {
                return target;
            }
        }
        if (castle != null) {
            float castlePosX = castle.transform.position.x;
            if (castlePosX <= posX + range && castlePosX >= posX - range) {
                return castle;
            }
        }
        return null;
    }

    /// <summary>
    /// Same nearest-in-window search over opposing heroes, with no tower fallback.
    /// </summary>
    public ITargetable FindOppositHero(float posX, float range) {
        if (oppositHeroes != null) {
            Hero target = null;
            foreach (Hero hero in oppositHeroes) {
                float heroPosX = hero.transform.position.x;
                if (heroPosX <= posX + range && heroPosX >= posX - range) {
                    if (target == null || Mathf.Abs(posX - heroPosX) < Mathf.Abs(posX - target.transform.position.x)) {
                        target = hero;
                    }
                }
            }
            if (target != null) {
                return target;
            }
        }
        return null;
    }

    /// <summary>
    /// Rectangle search over heroes with the castle appended, mirroring FindMonsterAll.
    /// </summary>
    public List<ITargetable> FindHeroAll(Rect range) {
        List<ITargetable> targets = new List<ITargetable>();
        if (heroes != null) {
            foreach (Hero hero in heroes) {
                if (range.Contains(hero.transform.position)) {
                    targets.Add(hero);
                }
            }
        }
        if (castle && range.Contains(castle.transform.position)) {
            targets.Add(castle);
        }
        return targets;
    }

    public List<ITargetable> FindOppositHeroAll(Rect range) {
        List<ITargetable> targets = new List<ITargetable>();
        if (oppositHeroes != null) {
            foreach (Hero hero in oppositHeroes) {
                if (range.Contains(hero.transform.position)) {
                    targets.Add(hero);
                }
            }
        }
        return targets;
    }

    /// <summary>
    /// Removes the hero from the active list at once, so it stops being a target, then respawns it
    /// after its respawn delay.
    /// </summary>
    public virtual void PostHeroDeath(Hero hero) {
        heroes.Remove(hero);
        StartCoroutine(RespawnHero(hero));
    }

    public virtual void PostOppositHeroDeath(Hero hero) {
    }

    /// <summary>
    /// Outside dungeon mode each kill pays the configured gold times the stage, e.g. a config value
    /// of 2 at stage 10 adds 20 gold.
    /// </summary>
    public virtual void PostMonsterDeath(Monster monster) {
        monsters.Remove(monster);
        if (GameManager.Instance.CurrentPlayMode != PlayMode.DUNGEON) {
            var amountMeta = MetaDataLoader.Instance.GetConfigValue(ConfigKey.monster_gold_lv1);
            float goldAmount = amountMeta.value * (currentStage);
            DataManager.Instance.UserData.AddGold(goldAmount);
        }
    }

    public virtual void Finish() {
        // Stops the spawn and respawn coroutines first, so no new units are added while the lists
        // are torn down.
        StopAllCoroutines();

        if (heroes != null) {
            foreach (Hero hero in heroes) {
                Destroy(hero.gameObject);
            }
            heroes.Clear();
        }
        if (monsters != null) {
            foreach (Monster monster in monsters) {
                Destroy(monster.gameObject);
            }
            monsters.Clear();
        }
        if (oppositHeroes != null) {
            foreach (Hero hero in oppositHeroes) {
                Destroy(hero.gameObject);
            }
            oppositHeroes.Clear();
        }
        Destroy(gameObject);
    }

    public virtual void CastleDestoryed() {
        GameManager.Instance.MoveToPrevTheme();
    }

    /// <summary>
    /// Grants the portal reward, advances the theme, then reports the stage clear to the mission
    /// manager, in that order.
    /// </summary>
    public virtual void PortalDestoryed() {
        DataManager.Instance.UserData.AddGold(DataManager.Instance.GetPortalReward());
        GameManager.Instance.MoveToNextTheme();
        GameObjectSingleton<MissionManager>.Instance.StageClear();
    }

    /// <summary>
    /// Unlike PostHeroDeath, this takes the hero away for good with no respawn.
    /// </summary>
    public void PulloutHero(Hero hero) {
        heroes.Remove(hero);
        if (hero != null && hero.gameObject != null) {
            Destroy(hero.gameObject);
        }
    }

    protected virtual void Awake() {
        Instance = this;
    }

    protected virtual IEnumerator Start() {
        // Waits until a camera controller exists, then sends the camera to its minimum x.
        yield return new WaitUntil(() => CameraController.Instance != null);
        CameraController.Instance.SetTargetPositionX(CameraController.Instance.CameraMinPosX, CameraMoveSpeed.NORMAL);
        // Holds the stage until the game data is loaded and SetStageMetaData has been called. Only
        // then can the towers read their stage health.
        yield return new WaitUntil(() => GameManager.Instance.DataLoaded == true && metaData != null);
        castle.Init(currentStage);
        portal.Init(currentStage);
        StartCoroutine(SpawnHeroes());
        StartCoroutine(SpawnMonsters());

        // Shows a chest in about half of the stages.
        if (Random.Range(0.0f, 1.0f) < 0.5f) {
            GameObjectSingleton<UIMain>.Instance.ShowChest();
        }
    }

    protected void Update() {
        if (CameraController.Instance == null) return;
        // The camera target starts at the first hero spawn point and moves to the rightmost hero.
        // With no heroes it follows the leftmost monster instead. For example, heroes at x 2 and 5
        // put the target at 5, or at the spawn point if that lies further right.
        float maxHeroPosX = heroSpawnPositions[0].position.x;
        if (heroes != null && heroes.Count > 0) {
            foreach (Hero hero in heroes) {
                maxHeroPosX = Mathf.Max(maxHeroPosX, hero.transform.position.x);
            }
        } else if (monsters != null && monsters.Count > 0) {
            maxHeroPosX = monsters[0].transform.position.x;
            foreach (Monster monster in monsters) {
                maxHeroPosX = Mathf.Min(maxHeroPosX, monster.transform.position.x);
            }
        }
        CameraController.Instance.SetTargetPositionX(maxHeroPosX, CameraMoveSpeed.NORMAL);
    }

    protected void LateUpdate() {
        if (heroes != null) {
            foreach (var bgImage in backgrounds) {
                // Parallax for the backgrounds. The sprite's half width in world units (pixel
                // width / 100 / 2) minus the camera's orthographic size gives the travel. For
                // example, 3000 px and size 5 give 15 - 5 = 10. The background then sits at the
                // camera x + 10 when NormalizedPosX is 0, and at the camera x - 10 when it is 1.
                float camSideBound = bgImage.sprite.rect.width / 100.0f / 2.0f - CameraController.Instance.CameraOrthographicSize;
                Vector2 pos = bgImage.transform.position;
                pos.x = themeCamera.transform.position.x + camSideBound - ((camSideBound * 2.0f) * CameraController.Instance.NormalizedPosX);
                bgImage.transform.position = pos;
            }
        }
    }

    protected IEnumerator SpawnHeroes() {
        // Creates the heroes list that the other methods rely on, then spawns each hero in the
        // LIVE state half a second apart.
        heroes = new List<Hero>();
        List<HeroLiveData> liveDatas = DataManager.Instance.HeroLiveDatas.FindAll((HeroLiveData hero) => { return hero.state == HeroState.LIVE; });
        foreach (var liveData in liveDatas) {
            SpawnHero(liveData);
            yield return new WaitForSeconds(0.5f);
        }
    }
    protected IEnumerator RespawnHero(Hero hero) {
        yield return new WaitForSeconds(hero.LiveData.MetaData.respawn);
        SpawnHero(hero.LiveData);
    }
    protected void SpawnHero(HeroLiveData liveData) {
        // Uses the spawn points in rotation, e.g. with 3 points the 4th spawn goes back to point
        // 0. The index persists across respawns, and the hero is told which slot it used.
        Hero hero = InstantiateHero(liveData.MetaData, heroSpawnPositions[heroSpawnPosIndex].position);
        hero.Init(liveData, heroSpawnPosIndex);
        heroes.Add(hero);
        heroSpawnPosIndex++;
        if (heroSpawnPosIndex == heroSpawnPositions.Length) {
            heroSpawnPosIndex = 0;
        }
    }
    protected Hero InstantiateHero(HeroMetaData metaData, Vector2 pos) {
        var go = Instantiate(Resources.Load<GameObject>("Prefabs/Hero/" + metaData.id));
        var hero = go.GetComponent<Hero>();
        go.transform.SetParent(this.transform);
        go.transform.localScale = Vector3.one;
        // The hero's own spawn offset is added to the spawn point.
        go.transform.position = pos + hero.GetSpawnOffset();
        return hero;
    }

    protected virtual IEnumerator SpawnMonsters() {
        List<MonsterLiveData> monsterLiveDatas = new List<MonsterLiveData>();
        // Monsters stay at level 1 up to stage 30, then gain one level per stage, e.g. stage 45
        // gives level 16.
        decimal level = currentStage > 30 ? currentStage - 29 : 1;
        // Each configured monster slot gets a fixed spawn delay and a left shift. Later slots
        // appear later, and the first slots start further back on the first wave.
        if (metaData.mid_01 > 0) {
            monsterLiveDatas.Add(CreateMonsterLiveData(metaData.mid_01, level, 0, 3));
        }
        if (metaData.mid_02 > 0) {
            monsterLiveDatas.Add(CreateMonsterLiveData(metaData.mid_02, level, 0, 3));
        }
        if (metaData.mid_03 > 0) {
            monsterLiveDatas.Add(CreateMonsterLiveData(metaData.mid_03, level, 1, 2));
        }
        if (metaData.mid_04 > 0) {
            monsterLiveDatas.Add(CreateMonsterLiveData(metaData.mid_04, level, 1, 2));
        }
        if (metaData.mid_05 > 0) {
            monsterLiveDatas.Add(CreateMonsterLiveData(metaData.mid_05, level, 1, 1));
        }
        if (metaData.mid_06 > 0) {
            monsterLiveDatas.Add(CreateMonsterLiveData(metaData.mid_06, level, 2, 1));
        }
        if (metaData.mid_07 > 0) {
            monsterLiveDatas.Add(CreateMonsterLiveData(metaData.mid_07, level, 2, 0));
        }
        if (metaData.mid_08 > 0) {
            monsterLiveDatas.Add(CreateMonsterLiveData(metaData.mid_08, level, 2, 0));
        }

        int spawnPosIndex = 0;
        monsters = new List<Monster>();
        bool isFirst = true;

        int[] bossIds = {
            31001,
            31002,
            31003,
            31004,
            31005,
            31006,
        };
        // stage boss
        if (currentStage > 0 && currentStage % 50 == 0) {
            var bossId = bossIds[(currentStage / 50 - 1) % bossIds.Length];
            var spawnPos = (Vector2)monsterSpawnPositions[spawnPosIndex].position;
            var liveData = CreateMonsterLiveData(bossId, level, 0, 0);
            StartCoroutine(SpawnMonster(spawnPos, liveData));
            spawnPosIndex++;
            if (spawnPosIndex == monsterSpawnPositions.Length) {
                spawnPosIndex = 0;
            }
        }

        int iteration = 0;
        // Stages above 50 send five waves, others one. The same live-data objects are reused for
        // every wave.
        int repeat = currentStage > 50 ? 5 : 1;
        while (iteration < repeat) {
            foreach (var liveData in monsterLiveDatas) {
                var spawnPos = (Vector2)monsterSpawnPositions[spawnPosIndex].position;
                // The left shift applies only to the first wave.
                if (isFirst) {
                    spawnPos.x -= liveData.prePosX;
                }
                StartCoroutine(SpawnMonster(spawnPos, liveData));
                // Spawns within a wave are one frame apart, and the spawn-point index keeps
                // rotating across waves.
                yield return null;
                spawnPosIndex++;
                if (spawnPosIndex == monsterSpawnPositions.Length) {
                    spawnPosIndex = 0;
                }
            }
            yield return new WaitForSeconds(GetRepeatTime());
            // After the repeat delay, the next wave waits until fewer than 30 monsters are alive.
            yield return new WaitUntil(() => monsters.Count < 30);
            isFirst = false;
            iteration++;
        }
    }

    protected IEnumerator SpawnMonster(Vector2 spawnPos, MonsterLiveData liveData) {
        // The monster is added to the list before its spawn delay, so it already counts toward the
        // 30-monster limit. It is placed and initialised only when the delay ends.
        var monster = InstantiateMonster(liveData.MetaData, spawnPos);
        monsters.Add(monster);
        yield return new WaitForSeconds(liveData.spawnTime);
        monster.transform.position = spawnPos + monster.GetSpawnOffset();
        monster.Init(liveData);
    }

    /// <summary>
    /// Same delayed placement as SpawnMonster, but for a boss.
    /// </summary>
    protected IEnumerator SpawnBoss(Vector2 spawnPos, BossLiveData liveData) {
        var boss = InstantiateBoss(liveData.MetaData, spawnPos);
        monsters.Add(boss);
        yield return new WaitForSeconds(liveData.spawnTime);
        boss.transform.position = spawnPos + boss.GetSpawnOffset();
        boss.Init(liveData);
    }

    protected Monster InstantiateMonster(MonsterMetaData metaData, Vector2 pos) {
        var go = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/" + metaData.id));
        var monster = go.GetComponent<Monster>();
        go.transform.SetParent(this.transform);
        go.transform.localScale = Vector3.one;
        // Parks the new object at (10, 10); the caller moves it to the real spawn point after the
        // spawn delay.
        go.transform.position = new Vector2(10, 10);
        return monster;
    }

    protected Boss InstantiateBoss(BossMetaData metaData, Vector2 pos) {
        var go = Instantiate(Resources.Load<GameObject>("Prefabs/Boss/" + metaData.id));
        var monster = go.GetComponent<Boss>();
        go.transform.SetParent(this.transform);
        go.transform.localScale = Vector3.one;
        go.transform.position = new Vector2(10, 10);
        return monster;
    }

    protected MonsterLiveData CreateMonsterLiveData(int id, decimal level, float spawnTime, float prePosX) {
        MonsterLiveData liveData = new MonsterLiveData(id, spawnTime, prePosX);
        // Looks up the metadata by id and scales it to the given level.
        liveData.SetMetaData(MetaDataLoader.Instance.MonsterMetaDatas.Find((MonsterMetaData m) => { return m.id == id; }), level);
        return liveData;
    }

    protected BossLiveData CreateBossLiveData(int id, decimal level, float spawnTime, float prePosX) {
        BossLiveData liveData = new BossLiveData(id, spawnTime, prePosX);
        liveData.SetMetaData(MetaDataLoader.Instance.BossMetaDatas.Find((BossMetaData m) => { return m.id == id; }), level);
        return liveData;
    }

    protected float GetRepeatTime() {
        // The wave interval shrinks by the stage's share of all stages but never drops below 10
        // seconds. For example, repeat 20 at stage 100 of 200 stages gives 20 - 0.5 = 19.5.
        return Mathf.Max(10f, metaData.repeat - (float)currentStage / MetaDataLoader.Instance.StageMetaDatas.Count);
    }

    private void ShowChest() {
        string prefabName = "Prefabs/Theme/Chest";
        // Uses the upgraded chest prefab once the chest upgrade has been purchased.
        if (DataManager.Instance.UserData.chestUpgrade.purchased == true) {
            prefabName = "Prefabs/Theme/Chest_UP";
        }
        var chest = Instantiate(Resources.Load<GameObject>(prefabName));
        chest.transform.SetParent(transform);
    }
}
