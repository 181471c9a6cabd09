/*
 * Collects the game-wide enumerations and one string constant that other scripts switch on, store
 * and compare. Enums without explicit numbers take their values from member position, so inserting
 * or reordering members changes any value already saved or compared numerically. Enums with
 * explicit numbers keep fixed ids regardless of order, and several ranges line up with each other,
 * such as EffectTarget and Attr, or Badge and Gem in the 60000s.
 */
using UnityEngine;


//-------------- Camera -----------------
public enum CameraMoveSpeed
{
    FAST,
    NORMAL,
    SLOW,
}

/// <summary>
/// Values are positional, and BGM_Boss_03, BGM_Intro and BGM_PVP come after ambient_battle, so
/// tracks of one kind are not contiguous in numeric order.
/// </summary>
public enum BGM
{
    BGM_Theme_01,
    BGM_Theme_02,
    BGM_Theme_03,
    BGM_Theme_04,
    BGM_Boss_01,
    BGM_Boss_02,
    BGM_Splash,
    ambient_battle,
    BGM_Boss_03,
    BGM_Intro,
    BGM_PVP,
}


//CharacterState
public enum CharacterState
{
    MOVE,
    ATTACK,
    DIE,
    STUN,
    WAIT,
    HEAL
}

//Funnel
public enum Funnel
{
    /// <summary>
    /// Steps are positional and follow progression rather than name: rebirth sits between stage31
    /// and stage40, rebirth2 between stage100 and stage110, and stage numbers skip after stage31.
    /// </summary>
    app_launch,
    login_google,
    login_server,
    scenario_start,
    scenario_end,
    stage1,
    stage2,
    stage3,
    stage4,
    stage5,
    stage6,
    stage7,
    stage8,
    stage9,
    stage10,
    stage11,
    stage12,
    stage13,
    stage14,
    stage15,
    stage16,
    stage17,
    stage18,
    stage19,
    stage20,
    stage21,
    stage22,
    stage23,
    stage24,
    stage25,
    stage26,
    stage27,
    stage28,
    stage29,
    stage30,
    stage31,
    rebirth,
    stage40,
    stage50,
    stage60,
    stage70,
    stage80,
    stage90,
    stage100,
    rebirth2,
    stage110,
    stage120,
    stage130,
    stage140,
    stage150,
    stage160,
    stage170,
    stage180,
    stage190,
    stage200,
    stage220,
    stage240,
    stage250,
    stage300,
    stage350,
    stage400,
    stage450,
    stage500,
    stage600,
}




public enum HeroState
{
    /// <summary>
    /// NONE is first, so default(HeroState) is NONE.
    /// </summary>
    NONE,   
    LIVE,           
    TRAINING,     
}

public enum HeroPopType
{
    NEW,        
    ADVANCEMENT,           
}

//CPC 타입
public enum CPCType
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no member.
    /// </summary>
    WONDERSTONE = 1,
}

//재화
public enum Currency
{
    /// <summary>
    /// AD is 0 and therefore the default Currency.
    /// </summary>
    AD,        // 광고
    DIA,       // 다이아
    MONEY,     // 일반 재화
}

//영웅 효과 적용 대상
public enum EffectTarget
{
    /// <summary>
    /// ETC, SELF and ALL take 0 to 2, while the colour members reuse Attr's numbers so a cast maps
    /// GREEN to GREEN; ENEMY shares 150005 with Attr.DARK.
    /// </summary>
    ETC,
    SELF,
    ALL,
    GREEN = 150001,
    RED = 150002,
    BLUE = 150003,
    GOLD = 150004,
    ENEMY = 150005,
}

//속성
public enum Attr
{
	/// <summary>
	/// NONE is 150000 rather than 0, so default(Attr) is not NONE.
	/// </summary>
	NONE = 150000,
	GREEN = 150001,
	RED = 150002,
	BLUE = 150003,
	GOLD = 150004,
	DARK = 150005,
}

//config 값
public enum ConfigKey
{
    /// <summary>
    /// Keys are numbered explicitly from 1 to 29, so reordering members keeps each key's value.
    /// </summary>
    add_hero_slot = 1,
    castle_hp = 2,
    enemy_castle_hp = 3,
    monster_gold_lv1 = 4,
    recruit_cool_time = 5,
    recruit_price = 6,
    rebirth_key = 7,
    rebirth_hep = 8,
    rebirth_level = 9,
    offline_quest_rate = 10,
    offline_battle_rate = 11,
    surprise_chest_jewel = 12,
    hero_slot_max = 13,
    daily_login_reward = 14,
    daily_mission_all_clear = 15,
    daily_mission_reset = 16,
    first_rebirth_reward = 17,
    default_gold = 18,
    cpc_reward = 19,
    battle_open_stage = 20,
    battle_max_count = 21,
    attribution_attack=22,
    attribution_counter_attack=23,
    pvp_victory_point = 24,
    pvp_defeat_point = 25,
    chest_dia_rate = 26,
    chest_dia_cap = 27,
    chest_key_rate = 28,
    chest_key_cap = 29,
}

public enum DiaShopType
{
    /// <summary>
    /// Each _E member is its base pack's number plus 10, e.g. DIA_500 is 2002 and DIA_500_E is
    /// 2012.
    /// </summary>
    DIA_100 = 2001, // 다이아 개당 10개
    DIA_500 = 2002, // 다이아 개당 10개
    DIA_1000 = 2003, // 다이아 개당 10개
    DIA_3000 = 2004, // 다이아 개당 12개
    DIA_5000 = 2005, // 다이아 개당 13개
    DIA_13000 = 2006, // 다이아 개당 16개
    DIA_100_E = 2011, // 다이아 개당 10개
    DIA_500_E = 2012, // 다이아 개당 10개
    DIA_1000_E = 2013, // 다이아 개당 10개
    DIA_3000_E = 2014, // 다이아 개당 12개
    DIA_5000_E = 2015, // 다이아 개당 13개
    DIA_13000_E = 2016, // 다이아 개당 16개
}

//버프샵
public enum BuffShopType
{
    SPEED_2X = 1001,
    SPEED_3X = 1002,
    GET_GOLD_AD = 1003,
    GET_GOLD_DIA = 1004
}

//데일리 미션
public enum DailyMissionType
{
    HERO_LV_UP,        //영웅 레벨 업
    HERO_FORCE_UP,     //영웅 강화
    DUNGEON_1_CLEAR,    //양파 숲 클리어
    DUNGEON_2_CLEAR, //복숭아 숲 클리어
    DUNGEON_3_CLEAR,  // 사과 숲 클리어
    TREASURE_UP,         // 보물 강화
    OPTAIN_KEY,        // 열쇠 획득
    SHOW_AD,           // 광고 보기 
    QUEST_OPEN,        // 퀘스트 오픈
    QUEST_UP,          // 퀘스트 업데이트
    STAGE_CLEAR,       //  스테이지 클리어
    USE_TOWER_SKILL,    // 타워 스킬 사용
    REBIRTH,            // 환생하기
    CHEST,              // 보물상자
    SPEED_UP,           // 배속 사용하기
    NEW_HERO,
}

//시계
public enum Badge
{
	/// <summary>
	/// Each colour gets three consecutive numbers, e.g. BLUE_1 to BLUE_3 are 60104 to 60106.
	/// </summary>
	RED_1 = 60101,
	RED_2 = 60102,
	RED_3 = 60103,
	BLUE_1 = 60104,
	BLUE_2 = 60105,
	BLUE_3 = 60106,
	GREEN_1 = 60107,
	GREEN_2 = 60108,
	GREEN_3 = 60109,
	LOYAL_1 = 60110,
	LOYAL_2 = 60111,
	LOYAL_3 = 60112,
}

//보석
public enum Gem
{
    Emerald = 60001,    //[옥]
    Aquamarine = 60002, //[아쿠아]
    Amethyst = 60003,   //[자수정]
    Topaz=60004,       //[토파즈]
    Ruby=60005,        //[루비]
}


public enum ImageMessagePopType
{
    DIA_S,
    DIA_M,
    DIA_L,
    GOLD_M,
    GOLD_L,
    GOLD,
    SILVER,
}

//언어
public enum Language
{
    /// <summary>
    /// KR is 0 and therefore the default Language.
    /// </summary>
    KR = 0,     //한글
    EN = 1,     //영어
}

public static class GPGSIds
{
    public const string leaderboard = "YOUR_LEADERBOARD_ID";
}
