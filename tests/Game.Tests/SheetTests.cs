/*
 * Boots the game and checks that MetaDataLoader parsed the Rapid Sheet Data tables into typed
 * fields, looked up by id, config key and localize key. It also checks that localized text follows
 * GameManager's language setting.
 */
using Lib.RapidSheetData;
using UnityEngine;
using Xunit;

// The game's tables as MetaDataLoader reads them through the Rapid Sheet Data runtime at boot.
public class SheetTests
{
    [Fact]
    public void MetaDataLoaderReadsEveryColumnTypeFromTheSheets()
    {
        GameRun.Boot();
        MetaDataLoader loader = GameObjectSingleton<MetaDataLoader>.Instance;
        Assert.True(loader.DataLoaded);

        HeroMetaData swordsman = loader.GetHeroMetaData(10001);
        Assert.Equal("Swordsman", swordsman.nameE);
        Assert.Equal(10d, swordsman.atk);
        Assert.Equal(0.1f, swordsman.criRate);
        Assert.Equal(Attr.GREEN, swordsman.attr);
        Assert.Equal(120001, swordsman.SkillDatas[0].id);
        Assert.Equal(10L, loader.HeroCostMetaDatas.Find(c => c.id == 10001).sHep);
        Assert.Equal(1000f, loader.GetConfigValue(ConfigKey.castle_hp).value);
        Assert.Equal(5, GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Count);

        // Asking a fresh RSDAsset for an unknown sheet name gives an empty collection rather than
        // throwing.
        Assert.Empty(ScriptableObject.CreateInstance<RSDAsset>().GetSheet<ConfigData>("NoSuchSheet"));
    }

    [Fact]
    public void LocalizedTextFollowsTheLanguage()
    {
        GameRun.Boot();
        MetaDataLoader loader = GameObjectSingleton<MetaDataLoader>.Instance;
        // Only the language is switched; the same key then returns that language's text without
        // reloading the sheets.
        GameObjectSingleton<GameManager>.Instance.Language = Language.KR;
        Assert.Equal("남은 전투", loader.GetLocalizeText(Localize.BATTLE_CHALLENGE_BATTLE_COUNT));
        GameObjectSingleton<GameManager>.Instance.Language = Language.EN;
        Assert.Equal("Battles left", loader.GetLocalizeText(Localize.BATTLE_CHALLENGE_BATTLE_COUNT));
    }
}
