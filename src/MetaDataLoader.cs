/*
 * Loads game tables from sheet assets into typed lists and exposes them along with lookups by id.
 * Start runs as a coroutine that initializes one asset per step, pulls its sheets by name, then
 * links each hero to its skill records and finally sets DataLoaded. Until then the lists of assets
 * not yet reached are null, and the lookups dereference them directly, so callers must wait for
 * DataLoaded. Lookups use List.Find, so a missing id gives the type's default value.
 */
using System.Collections;
using System.Collections.Generic;
using Lib.RapidSheetData;
using UnityEngine;

public class MetaDataLoader : GameObjectSingleton<MetaDataLoader>
{
    [SerializeField] RSDAsset skillDataAsset;
    /// <summary>
    /// Besides localization, this asset also supplies the Config, Guide and PvpReward sheets.
    /// </summary>
    [SerializeField] RSDAsset localizeAsset;
    [SerializeField] RSDAsset heroDataAsset;
    [SerializeField] RSDAsset monsterDataAsset;
    [SerializeField] RSDAsset questDataAsset;
    [SerializeField] RSDAsset stageDataAsset;
    [SerializeField] RSDAsset treasureDataAsset;
    [SerializeField] RSDAsset shopDataAsset;
    
    
    List<SkillMetaData> skillDatas;
    List<TowerSkillMetaData> towerSkillMetaDatas;
    List<LocalizeData> localizeDatas;
    List<HeroMetaData> heroMetaDatas;
    List<HeroCostMetaData> heroCostMetaDatas;
    List<MonsterMetaData> monsterMetaDatas;
    List<QuestMetaData> questMetaDatas;
    List<StageMetaData> stageMetaDatas;
    List<BossMetaData> bossMetaDatas;
    List<DungeonMetaData> dungeonMetaDatas;
    List<TreasureMetaData> treasureMetaDatas;
    List<TrainingMetaData> trainingMetaDatas;
    List<ConfigData> configDatas;
    List<BuffShopData> buffShopDatas;
    List<DiaShopData> diaShopDatas;
    List<PackageShopData> packageShopDatas;
    List<GuideData> guideDatas;
    List<DailyMissionMetaData> dailyMissionMetaDatas;
    List<PvpRewardData> pvpRewardData;

    /// <summary>
    /// Set only at the end of Start, after every sheet is loaded and hero skills are linked.
    /// </summary>
    bool dataLoaded;
    
    public bool DataLoaded => dataLoaded;
    public List<SkillMetaData> SkillDatas => skillDatas;
    public List<TowerSkillMetaData> TowerSkillMetaDatas => towerSkillMetaDatas;
    public List<LocalizeData> LocalizeDatas => localizeDatas;
    public List<HeroMetaData> HeroMetaDatas => heroMetaDatas;
    public List<HeroCostMetaData> HeroCostMetaDatas => heroCostMetaDatas;
    public List<MonsterMetaData> MonsterMetaDatas => monsterMetaDatas;
    public List<QuestMetaData> QuestMetaDatas => questMetaDatas;
    public List<StageMetaData> StageMetaDatas => stageMetaDatas;
    public List<BossMetaData> BossMetaDatas => bossMetaDatas;
    public List<DungeonMetaData> DungeonMetaDatas => dungeonMetaDatas;
    public List<TreasureMetaData> TreasureMetaDatas => treasureMetaDatas;
    public List<TrainingMetaData> TrainingMetaDatas => trainingMetaDatas;
    public List<ConfigData> ConfigDatas => configDatas;
    public List<BuffShopData> BuffShopDatas => buffShopDatas;
    public List<DiaShopData> DiaShopDatas => diaShopDatas;
    public List<PackageShopData> PackageShopDatas => packageShopDatas;
    public List<GuideData> GuideDatas => guideDatas;
    public List<DailyMissionMetaData> DailyMissionMetaDatas => dailyMissionMetaDatas;
    public List<PvpRewardData> PvpRewardDatas => pvpRewardData;
    
    public HeroMetaData GetHeroMetaData(int id)
    {
        // Linear search that returns null when no hero has this id.
        return heroMetaDatas.Find(hero => hero.id == id);
    }
    
    public QuestMetaData GetQuestMetaData(int id)
    {
        return questMetaDatas.Find(quest => quest.id == id);
    }

    public StageMetaData GetStageMetaData(int stage)
    {
        // Stage numbers are 1-based and wrap around the table, and the key searched is 0 to
        // Count-1. With 100 rows, stage 1 and stage 101 both become 0, while stage 0 gives -1,
        // because C# remainder keeps the sign.
        stage = (stage - 1) % stageMetaDatas.Count;
        return stageMetaDatas.Find(s => s.stage == stage);
    }

    public string GetLocalizeText(Localize localize)
    {
        LocalizeData data = localizeDatas.Find(l => l.id == (int) localize);
        if (data != null)
        {
            // Korean text is returned when the game language is KR and English for every other
            // language.
            return GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? data.kr : data.en;
        }

        // An unknown id gives an empty string, not null.
        return string.Empty;
    }

    public ConfigData GetConfigValue(ConfigKey key)
    {
        // Matches on the key's numeric value; a key with no row gives the default value.
        return configDatas.Find(c => c.id == (int) key);
    }

    protected IEnumerator Start()
    {
        // Localization and config are loaded first, before the first frame wait.
        localizeAsset.Init(this);
        localizeDatas = localizeAsset.GetSheet<LocalizeData>("Localize");
        configDatas = localizeAsset.GetSheet<ConfigData>("Config");
        guideDatas = localizeAsset.GetSheet<GuideData>("Guide");
        pvpRewardData = localizeAsset.GetSheet<PvpRewardData>("PvpReward");
        
        // Each WaitForEndOfFrame spreads the loading over several frames, so one asset is parsed
        // per step instead of all in one frame.
        yield return new WaitForEndOfFrame();
        skillDataAsset.Init(this);
        skillDatas = skillDataAsset.GetSheet<SkillMetaData>("Skill");
        towerSkillMetaDatas = skillDataAsset.GetSheet<TowerSkillMetaData>("TowerSkill");

        yield return new WaitForEndOfFrame();
        monsterDataAsset.Init(this);
        monsterMetaDatas = monsterDataAsset.GetSheet<MonsterMetaData>("Monster");
        bossMetaDatas = monsterDataAsset.GetSheet<BossMetaData>("Boss");

        yield return new WaitForEndOfFrame();
        questDataAsset.Init(this);
        questMetaDatas = questDataAsset.GetSheet<QuestMetaData>("Quest");
        dailyMissionMetaDatas = questDataAsset.GetSheet<DailyMissionMetaData>("DailyMission");
        
        yield return new WaitForEndOfFrame();
        heroDataAsset.Init(this);
        heroMetaDatas = heroDataAsset.GetSheet<HeroMetaData>("Hero");
        heroCostMetaDatas = heroDataAsset.GetSheet<HeroCostMetaData>("HCost");

        yield return new WaitForEndOfFrame();
        stageDataAsset.Init(this);
        stageMetaDatas = stageDataAsset.GetSheet<StageMetaData>("Stage");
        dungeonMetaDatas = stageDataAsset.GetSheet<DungeonMetaData>("Dungeon");

        yield return new WaitForEndOfFrame();
        treasureDataAsset.Init(this);
        treasureMetaDatas = treasureDataAsset.GetSheet<TreasureMetaData>("Treasure");
        trainingMetaDatas = treasureDataAsset.GetSheet<TrainingMetaData>("Training");

        yield return new WaitForEndOfFrame();
        shopDataAsset.Init(this);
        buffShopDatas = shopDataAsset.GetSheet<BuffShopData>("BuffShop");
        diaShopDatas = shopDataAsset.GetSheet<DiaShopData>("DiaShop");
        packageShopDatas = shopDataAsset.GetSheet<PackageShopData>("PackageShop");
        
        yield return new WaitForEndOfFrame();
        // Runs last because it needs both heroMetaDatas and skillDatas.
        SetHeroSkillData();
        
        // Raised after linking, so anyone who sees DataLoaded also finds each hero's skill list
        // complete.
        dataLoaded = true;
    }

    /// <summary>
    /// Builds each hero's SkillDatas from its skill columns in ascending order from 25 to 1500; a
    /// zero id leaves that slot out.
    /// </summary>
    void SetHeroSkillData()
    {
        foreach (HeroMetaData data in heroMetaDatas)
        {
            data.SkillDatas = new List<SkillMetaData>();

            if (data.skill25 != 0)
            {
                // If the id is absent from the skill sheet, Find returns null and that null is
                // still added to the list.
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill25));
            }

            if (data.skill50 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill50));
            }

            if (data.skill100 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill100));
            }
            
            if (data.skill200 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill200));
            }
            
            if (data.skill300 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill300));
            }
            
            if (data.skill500 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill500));
            }
            
            if (data.skill700 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill700));
            }
            
            if (data.skill900 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill900));
            }
            
            if (data.skill1100 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill1100));
            }
            
            if (data.skill1200 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill1200));
            }

            if (data.skill1300 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill1300));
            }

            if (data.skill1400 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill1400));
            }

            if (data.skill1500 != 0)
            {
                data.SkillDatas.Add(skillDatas.Find(skill => skill.id == data.skill1500));
            }
        }
    }
}
