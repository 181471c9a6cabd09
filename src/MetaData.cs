/*
 * Holds the saved player profile and the small records around it, along with settings, map and PvP
 * data. UserData keeps currencies, counters and offer state as plain fields. Its Init methods
 * create any missing sub-records, and they must run before members such as ChestUpgraded or
 * GetGemAmount read them. Gold is stored twice: goldStr is the saved text form, and a cached
 * BigNumber is built from it on first use. Every gold change therefore goes through Gold or
 * AddGold, which keep both forms in step. AddGold, AddDia and AddKey also notify the main UI or
 * the mission manager.
 */
using Lib.RapidSheetData;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Lib.RapidSheetData.Runtime;

[System.Serializable]
public class DailyMissionList
{
    public List<DailyMissionLiveData> liveDatas;
    public bool allClearRewarded;
    public long todayCount;
}

// pvp 연출용 데이터를 PvpController 가 보관하기 위함
[System.Serializable]
public class PvpData
{
    public NTBattleInfo battleInfo;
    public NTBattleUser battleUser;
    public List<HeroLiveData> oppositHeroDatas;
    public float time = 180f;

}

[RSDObject]
public class PvpRewardData : GameMetaData
{
    /// <summary>
    /// Each row pairs a start to end range with the rewardDia and rewardBp amounts given for it.
    /// </summary>
    public int start { get; set; }
    public int end { get; set; }
    public int rewardDia { get; set; }
    public int rewardBp { get; set; }
}

[System.Serializable]
public class MapData
{
    public int mapSizeX = 13;
    public int mapBottomLine = -4;
}


public class SettingData
{
    public Language language;
    public bool soundOnOff = true;
    public bool sfxOnOff = true;
    public bool keepScreenOn = true;
    public bool useNotificaiton = true;
    public bool showGuideDungeonEnter = true;
}

[System.Serializable]
public class TimeReward
{
    public float currentTime;
    public float rewardTime;
    public int currentLv;

    public TimeReward()
    {

    }

    /// <summary>
    /// lv is one-based: level 1 reads TIME_SEC[0], so lv must be from 1 to the table length or the
    /// index is out of range; the timer always starts at zero.
    /// </summary>
    public TimeReward(int lv)
    {
        this.currentLv = lv;
        this.currentTime = 0;
        this.rewardTime = TimeRewardValue.TIME_SEC[lv - 1];
    }
}

[System.Serializable]
public class GemInfo
{
    public Gem gem;
    public int amount;

    public GemInfo()
    {

    }

    public GemInfo(Gem gem, int amount)
    {
        this.gem = gem;
        this.amount = amount;
    }
}

[System.Serializable]
public class BadgeInfo
{
    public Badge badge;
    public int amount;

    public BadgeInfo()
    {

    }

    public BadgeInfo(Badge badge, int amount)
    {
        this.badge = badge;
        this.amount = amount;
    }
}

[System.Serializable]
public class SpecialOrder
{
    public string productId;
    public long endTime;
    public bool purchased;
    public int dia;
    public int hero;
}

[System.Serializable]
public class ChestUpgrade
{
    public string productId;
    public bool purchased;
    public int dia;
}

[System.Serializable]
// 성장 패키지 상품
public class GrowthPackage
{
    public string productId;
    public bool purchased;
    public List<GrowthReward> rewards;
}

[System.Serializable]
// 성장 패키지에서 단계별로 받는 리워드 설정값
public class GrowthReward
{
    public RewardType type;
    public int stage;
    public int itemId;
    public int amount;
    /// <summary>
    /// Both constructors leave rewarded false, so every stage starts unclaimed.
    /// </summary>
    public bool rewarded;

    public GrowthReward()
    {

    }

    public GrowthReward(int stage, RewardType type, int itemId, int amount)
    {
        this.stage = stage;
        this.type = type;
        this.itemId = itemId;
        this.amount = amount;
    }
}

[System.Serializable]
public class UserData
{
    public string uid;
    public string sid;
    public string userName;

    public int level = 1;   // 라인수

    public int dia;
    public int key;
    public long heroP;  //현재 보유중인 해금 포인트
    public string goldStr;
    public int battleP;
    public List<GemInfo> gemList = new List<GemInfo>();

    public int hid = 10001;    //유저의 대표 히어로 아이디
    public int fid = 1;	// 튜토리얼 진행 단계?
    public int lastHeroId;

    public int heroSlotCount;  //현재 보유한 슬롯용 영웅 갯수
    public int missionResetCount;   //오늘 진행한 일일 미션 리셋 횟수
    public bool showQuestTap;   //퀘스트기능 나도 모르게 노출의 최초 1회 경험하기를 위하여
    public bool showNewPackage;

    public int maxStage;    //최대 스테이지
    public long acculatePvPWin; //누적 pvp 승수
    public long acculatePvPLost; //누적 pvp 패배
    public int rebirthCount;    //누적 리버스 횟수
    public long acculateStage;  //누적 클리어 스테이지
    public long questOpenCount; //퀘스트를 열어본 횟수

    public int loginDay;    //누적 로그인 횟수
    public long lastLoginDay;   // 마지막 로그인 일자
    public long lastPlayTime;   // 마지막 플레이(로그인) 시간
    public long lastSavedTime;  // 마지막 이탈 시간
    public long createdTime; //최초 생성일
    public long lastPvPMathingDay;    //마지막 pvp 매칭 날짜
    public long lastBattleCountDay;   //마지막 배틀카운터 갱신일
    public int stage = 1;   //현재 진행중인 스테이지 (리버스 할떄마다 -1 되는 값) : 회차를 기록
    public int battleCount = 5;

    public bool askRewview = true;
    public bool showIntro = true;

    public int maxPvPRanking = int.MaxValue;
    public int maxStageRanking = int.MaxValue;

    public List<int> cpcClickList = new List<int>();

    // new attribute ///////////
    public long chestOpen; // 상자 오픈 횟수
    public long interAd; // 전면 광고 시청수
    public long rewardAd; // 리워드 시청 수
    public int accChestDia; //금일 획득한 상자 다이아
    public int accChestKey; //금일 획득한 상자 키
    public SpecialOrder speicalOrder1;
    public ChestUpgrade chestUpgrade;
    public GrowthPackage growthPackage01;
    public GrowthPackage growthPackage02;
    public TimeReward timeReward;

    // metho //////////////////
    public bool ChestUpgraded { get { return chestUpgrade.purchased; } }

    public void InitSpecialOrder()
    {
        // Builds the offer only when none exists or its productId is blank, so a loaded offer
        // keeps its purchased flag and endTime.
        if (speicalOrder1 == null || string.IsNullOrEmpty(speicalOrder1.productId))
        {
            speicalOrder1 = new SpecialOrder();
            speicalOrder1.productId = Products.speical_package_01;
            speicalOrder1.dia = 1000;
            speicalOrder1.hero = 12231;
        }
    }

    public void InitChestUpgrade()
    {
        // A loaded record keeps productId and purchased, but dia is set to 5000 in both branches,
        // so an older saved dia is replaced.
        if (chestUpgrade == null || string.IsNullOrEmpty(chestUpgrade.productId))
        {
            chestUpgrade = new ChestUpgrade();
            chestUpgrade.productId = Products.chest_package_01;
            chestUpgrade.dia = 5000;
        }
        else
        {
            chestUpgrade.dia = 5000;
        }
    }

    public void InitGem()
    {
        // Fills only a null or empty list; a list that already has any entries is left unchanged,
        // even if some gems are absent from it.
        if (gemList == null || gemList.Count == 0)
        {
            if (gemList == null)
                gemList = new List<GemInfo>();
            gemList.Add(new GemInfo(Gem.Emerald, 0));
            gemList.Add(new GemInfo(Gem.Aquamarine, 0));
            gemList.Add(new GemInfo(Gem.Amethyst, 0));
            gemList.Add(new GemInfo(Gem.Topaz, 0));
            gemList.Add(new GemInfo(Gem.Ruby, 0));
        }
    }

    public void InitBadge()
    {
        // Same rule as InitGem: the twelve zero-count entries are added only when the list is null
        // or empty.
        if (badgeList == null || badgeList.Count == 0)
        {
            if (badgeList == null)
                badgeList = new List<BadgeInfo>();
            badgeList.Add(new BadgeInfo(Badge.RED_1, 0));
            badgeList.Add(new BadgeInfo(Badge.RED_2, 0));
            badgeList.Add(new BadgeInfo(Badge.RED_3, 0));
            badgeList.Add(new BadgeInfo(Badge.BLUE_1, 0));
            badgeList.Add(new BadgeInfo(Badge.BLUE_2, 0));
            badgeList.Add(new BadgeInfo(Badge.BLUE_3, 0));
            badgeList.Add(new BadgeInfo(Badge.GREEN_1, 0));
            badgeList.Add(new BadgeInfo(Badge.GREEN_2, 0));
            badgeList.Add(new BadgeInfo(Badge.GREEN_3, 0));
            badgeList.Add(new BadgeInfo(Badge.LOYAL_1, 0));
            badgeList.Add(new BadgeInfo(Badge.LOYAL_2, 0));
            badgeList.Add(new BadgeInfo(Badge.LOYAL_3, 0));
        }
    }

    /// <summary>
    /// As a field initializer, this is an empty list before any method runs, wherever it is
    /// declared in the class.
    /// </summary>
    public List<BadgeInfo> badgeList = new List<BadgeInfo>();

    public void InitGrowthPackage()
    {
        // A fresh package gets five stage rewards in ascending stage order.
        if(growthPackage01 == null || string.IsNullOrEmpty(growthPackage01.productId))
        {
            growthPackage01 = new GrowthPackage();
            growthPackage01.productId = Products.growth_package_01;
            growthPackage01.rewards = new List<GrowthReward>();
            growthPackage01.rewards.Add(new GrowthReward(10, RewardType.DIA, 60012, 2000));
            growthPackage01.rewards.Add(new GrowthReward(25, RewardType.KEY, 60014, 100));
            growthPackage01.rewards.Add(new GrowthReward(50, RewardType.DIA, 60012, 4000));
            growthPackage01.rewards.Add(new GrowthReward(75, RewardType.KEY, 60014, 300));
            growthPackage01.rewards.Add(new GrowthReward(100, RewardType.HERO, 10431, 1));
        }
        else
        {
            // For a loaded package only the amounts at indices 0 and 2 are reset, which assumes
            // the saved rewards keep the same order and number at least three; stage, type and
            // rewarded flags are kept.
            growthPackage01.rewards[0].amount = 2000;
            growthPackage01.rewards[2].amount = 4000;
        }

        if (growthPackage02 == null || string.IsNullOrEmpty(growthPackage02.productId))
        {
            growthPackage02 = new GrowthPackage();
            growthPackage02.productId = Products.growth_package_02;
            growthPackage02.rewards = new List<GrowthReward>();
            growthPackage02.rewards.Add(new GrowthReward(0, RewardType.HERO, 12131, 1));
            growthPackage02.rewards.Add(new GrowthReward(100, RewardType.KEY, 60014, 250));
            growthPackage02.rewards.Add(new GrowthReward(200, RewardType.DIA, 60012, 8000));
            growthPackage02.rewards.Add(new GrowthReward(500, RewardType.KEY, 60014, 500));
            growthPackage02.rewards.Add(new GrowthReward(1000, RewardType.DIA, 60012, 16000));
        }
        else
        {
            // Same for the second package at indices 2 and 4, so its saved list needs at least
            // five entries.
            growthPackage02.rewards[2].amount = 8000;
            growthPackage02.rewards[4].amount = 16000;
        }
    }

    

    public void InitTimeReward()
    {
        // Always replaces the current record, dropping any progress back to level 1 with
        // currentTime 0.
        timeReward = new TimeReward(1);
    }

    // numver data
    private BigNumber gold = new BigNumber(0);
    public BigNumber Gold
    {
        get
        {
            // The cache starts at zero, so the first read parses goldStr; a balance that really is
            // zero is parsed again on every read, giving the same value.
            if (gold == 0)
            {
                gold = new BigNumber(goldStr);
            }
            return gold;
        }
        set
        {
            // Updates the cache and goldStr together so the saved text matches the value.
            gold = value;
            goldStr = value.ToStringForSave();
        }
    }

    // public methods 

    public double PastDaySinceJoin()
    {
        // createdTime is treated as a tick count and the difference is turned into days, e.g.
        // 864,000,000,000 ticks gives 1.0; the result is fractional, not rounded.
        return System.TimeSpan.FromTicks(GameManager.Now.Ticks - createdTime).TotalDays;
    }
    public int GetGemAmount(Gem gem)
    {
        // Find returns null when the gem has no entry, so InitGem must have filled the list first.
        return gemList.Find(g => g.gem == gem).amount;
    }


    public void AddGold(BigNumber amount)
    {
        // Same lazy load as the Gold getter, so the addition starts from the saved value rather
        // than from zero.
        if (gold == 0)
        {
            gold = new BigNumber(goldStr);
        }

        gold += amount;
        goldStr = gold.ToStringForSave();

        // The UI is told only when it exists, so gold can change before the main screen is loaded.
        if (UIMain.Instance != null)
        {
            UIMain.Instance.SetGoldAdded(amount);
        }
    }

    public void AddKey(int amount)
    {
        this.key += amount;
        // Mission progress is reported for gains only; UseKey changes the count alone.
        MissionManager.Instance.OptainKey(amount);
    }

    public void UseKey(int amount)
    {
        this.key -= amount;
    }

    public void AddDia(int amount)
    {
        this.dia += amount;

        if (UIMain.Instance != null)
        {
            UIMain.Instance.SetDiaAdded(amount);
        }
    }

    public void AddHeroPoint(long amount)
    {
        this.heroP += amount;
    }

    public void AddBattlePoint(int amount)
    {
        this.battleP += amount;
    }

    public void UpdateLastLoginDay(long lastLoginDay)
    {
        // 최초 로그인 자정을 넘어서는 경우 최초 로그인 자정시부터 카운트
        if (this.lastLoginDay < lastLoginDay)
        {
            // Moves only forward: with a stored day of 5, passing 6 stores 6 and clears the daily
            // chest totals, while passing 5 or less changes nothing.
            this.lastLoginDay = lastLoginDay;
            // 금일 획득한 키/다이아 초기화
            this.accChestDia = 0;
            this.accChestKey = 0;
        }
    }
}
