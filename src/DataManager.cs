/*
 * Central game-state store: it loads each saved category from PlayerPrefs as JSON, attaches
 * metadata from MetaDataLoader, and holds the live lists that the rest of the game reads and
 * changes. From the treasure and hero-skill lists it folds per-color stat multipliers and quest
 * and hero discount factors into fields, and the getters combine those with each entity's own
 * numbers to give final stats, prices and rewards. Load order matters: user data comes before
 * heroes, training before tower skills, and the multiplier pass runs only after treasures and
 * heroes are loaded. Save methods write one category each, and cloud save and restore move a
 * subset of the lists as one JSON blob.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Scene singleton that owns every persisted live list; other code reaches it through the singleton
/// instance and must not read the lists before LoadDataAll has filled them.
/// </summary>
public class DataManager : GameObjectSingleton<DataManager>
{
	/// <summary>
	/// Inspector switch: when true, LoadDataAll wipes every PlayerPrefs key before loading, so the
	/// session starts from first-run defaults.
	/// </summary>
	[SerializeField]
	private bool resetData = false;

	#region public get properties
	/// <summary>
	/// Set to true by Login once login is resolved, either right away in the editor or later from
	/// the social login callback; it stays false while the name popup is pending.
	/// </summary>
	private bool dataLoaded = false;
	public bool DataLoaded { get => dataLoaded; set => dataLoaded = value; }

	private UserData userData;
	public UserData UserData { get => userData; }

	private SettingData settingData;
	public SettingData SettingData { get => settingData; }

	private SpeedBuffData speedBuffData;
	public SpeedBuffData SpeedBuffData { get => speedBuffData; }

	/// <summary>
	/// Each list is replaced wholesale by its loader or by SetCloudData, so code that caches a list
	/// reference can end up holding a stale list.
	/// </summary>
	private List<HeroLiveData> heroLiveDatas;
	private List<QuestLiveData> questLiveDatas;
	private List<DungeonLiveData> dungeonLiveDatas;
	private List<TreasureLiveData> treasureLiveDatas;
	private List<TrainingLiveData> trainingLiveDatas;
	private List<TowerSkillLiveData> towerSkillLiveDatas;
	private ShopHeroList shopHeroList;
	private DailyMissionList dailyMissionList;

	public List<QuestLiveData> QuestLiveDatas { get => questLiveDatas; }
	public List<HeroLiveData> HeroLiveDatas { get => heroLiveDatas; }
	public List<DungeonLiveData> DungeonLiveDatas { get => dungeonLiveDatas; }
	public List<TreasureLiveData> TreasureLiveDatas { get => treasureLiveDatas; }
	public List<TrainingLiveData> TrainingLiveDatas { get => trainingLiveDatas; }
	public List<TowerSkillLiveData> TowerSkillLiveDatas { get => towerSkillLiveDatas; }
	public ShopHeroList ShopHeroList { get => shopHeroList; }
	public DailyMissionList DailyMissionList { get => dailyMissionList; }

	public bool IsOnCrossPromotion { get; set; } = false;
	public bool IsShopEvent { get; set; } = false;

	public bool IsPvPOpen { get; set; } = false;

	/// <summary>
	/// Per-color multipliers that UpdateHeroStatUp rebuilds from 1 plus the treasure and skill
	/// bonuses aimed at ALL or at that color; the stat getters multiply base stats by them.
	/// </summary>
	private float heroGreenAtkUp;
	public float HeroGreenAtkUp { get => heroGreenAtkUp; }

	private float heroRedAtkUp;
	public float HeroRedAtkUp { get => heroRedAtkUp; }

	private float heroBlueAtkUp;
	public float HeroBlueAtkUp { get => heroBlueAtkUp; }

	private float heroGoldAtkUp;
	public float HeroGoldAtkUp { get => heroGoldAtkUp; }

	/// <summary>
	/// Critical bonuses are additive and start at 0, unlike the multiplier fields around them,
	/// because GetHeroCriticalBase adds them to the hero's base critical.
	/// </summary>
	private float heroGreenCriUp;
	public float HeroGreenCriUp { get => heroGreenCriUp; }

	private float heroRedCriUp;
	public float HeroRedCriUp { get => heroRedCriUp; }

	private float heroBlueCriUp;
	public float HeroBlueCriUp { get => heroBlueCriUp; }

	private float heroGoldCriUp;
	public float HeroGoldCriUp { get => heroGoldCriUp; }

	private float heroGreenHpUp;
	public float HeroGreenHpUp { get => heroGreenHpUp; }

	private float heroRedHpUp;
	public float HeroRedHpUp { get => heroRedHpUp; }

	private float heroBlueHpUp;
	public float HeroBlueHpUp { get => heroBlueHpUp; }

	private float heroGoldHpUp;
	public float HeroGoldHpUp { get => heroGoldHpUp; }

	private float heroGreenDefUp;
	public float HeroGreenDefUp { get => heroGreenDefUp; }

	private float heroRedDefUp;
	public float HeroRedDefUp { get => heroRedDefUp; }

	private float heroBlueDefUp;
	public float HeroBlueDefUp { get => heroBlueDefUp; }

	private float heroGoldDefUp;
	public float HeroGoldDefUp { get => heroGoldDefUp; }

	private float heroGreenCriRateUp;
	public float HeroGreenCriRateUp { get => heroGreenCriRateUp; }

	private float heroRedCriRateUp;
	public float HeroRedCriRateUp { get => heroRedCriRateUp; }

	private float heroBlueCriRateUp;
	public float HeroBlueCriRateUp { get => heroBlueCriRateUp; }

	private float heroGoldCriRateUp;
	public float HeroGoldCriRateUp { get => heroGoldCriRateUp; }

	private float heroGreenMoveSUP;
	public float HeroGreenMoveSUP { get => heroGreenMoveSUP; }

	private float heroRedMoveSUP;
	public float HeroRedMoveSUP { get => heroRedMoveSUP; }

	private float heroBlueMoveSUP;
	public float HeroBlueMoveSUP { get => heroBlueMoveSUP; }

	private float heroGoldMoveSUP;
	public float HeroGoldMoveSUP { get => heroGoldMoveSUP; }

	private float heroGreenAtkSpeedUp;
	public float HeroGreenAtkSpeedUp { get => heroGreenAtkSpeedUp; }

	private float heroRedAtkSpeedUp;
	public float HeroRedAtkSpeedUp { get => heroRedAtkSpeedUp; }

	private float heroBlueAtkSpeedUp;
	public float HeroBlueAtkSpeedUp { get => heroBlueAtkSpeedUp; }

	private float heroGoldAtkSpeedUp;
	public float HeroGoldAtkSpeedUp { get => heroGoldAtkSpeedUp; }

	private float heroGreenAtkRange;
	public float HeroGreenAtkRange { get => heroGreenAtkRange; }

	private float heroRedAtkRange;
	public float HeroRedAtkRange { get => heroRedAtkRange; }

	private float heroBlueAtkRange;
	public float HeroBlueAtkRange { get => heroBlueAtkRange; }

	private float heroGoldAtkRange;
	public float HeroGoldAtkRange { get => heroGoldAtkRange; }

	/// <summary>
	/// Discount factors start at 1 and drop by each treasure's matching value; a factor of 0.8
	/// means 80% of the base time or price.
	/// </summary>
	private float questTimeD;
	public float QuestTimeD { get => questTimeD; }

	private float questRewardUp;
	public float QuestRewardUp { get => questRewardUp; }

	private float questPriceD;
	public float QuestPriceD { get => questPriceD; }

	private float heroPriceD;
	public float HeroPriceD { get => heroPriceD; }

	private float heroRecruitD;
	public float HeroRecruitD { get => heroRecruitD; }
	#endregion

	#region Common Methods
	/// <summary>
	/// Quest cycle length in seconds: metadata duration times the treasure time factor, never below
	/// 1. Example: duration 10 with questTimeD 0.7 gives 7, and a factor at or below 0.1 gives the
	/// 1-second floor.
	/// </summary>
	public float GetQuestDuration(QuestLiveData liveData)
	{
		float duration = liveData.MetaData.duration;
		return Mathf.Max(1f, duration * questTimeD);
	}

	/// <summary>
	/// Base reward times the skill-built questRewardUp, doubled while the gold buff runs. Example:
	/// reward 100 with questRewardUp 1.5 gives 150, or 300 during the buff.
	/// </summary>
	public BigNumber GetQuestReward(QuestLiveData liveData)
	{
		if (GameObjectSingleton<GameManager>.Instance.IsGoldBuffTime)
		{
			return (liveData.Reward * (decimal)(questRewardUp * 2f));
		}
		else
		{
			return (liveData.Reward * (decimal)questRewardUp);
		}
	}

	/// <summary>
	/// Returns the live data's increment straight through, with no skill or buff multiplier.
	/// </summary>
	public BigNumber GetQuestIncReward(QuestLiveData liveData)
	{
		return liveData.IncReward;
	}

	/// <summary>
	/// Current price times the quest discount factor; any result of zero or below comes back as 1,
	/// so a purchase never costs nothing.
	/// </summary>
	public BigNumber GetQuestPrice(QuestLiveData liveData)
	{
		BigNumber price = liveData.CurrentPrice;
		price *= (decimal)questPriceD;
		if (price > 0)
		{
			return price;
		}
		return 1;
	}

	/// <summary>
	/// Idle income: the sum of reward over duration across owned quests. Example: quests paying 100
	/// every 4 s and 60 every 2 s give 25 + 30 = 55 per second.
	/// </summary>
	public BigNumber GetQuestRewardPerSec()
	{
		BigNumber sum = 0;
		foreach (QuestLiveData questLiveData in questLiveDatas)
		{
			// Quests at level 0 are not owned yet and add nothing.
			if (questLiveData.level <= 0)
			{
				continue;
			}
			sum += (GetQuestReward(questLiveData) / GetQuestDuration(questLiveData));
		}
		return sum;
	}

	/// <summary>
	/// Chest payout is one minute of quest income times a factor. Example: 10 per second gives 600,
	/// and with the chest upgrade (base 3) plus treasures adding 0.5 the factor is 3.5, giving
	/// 2100.
	/// </summary>
	public BigNumber GetChestReward()
	{
		bool chestUpgradePurchased = GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.purchased;
		BigNumber result = GetQuestRewardPerSec() * 60;
		// The purchased chest upgrade triples the starting factor; treasure bonuses are then added
		// on top, not multiplied.
		float value = chestUpgradePurchased ? 3 : 1;
		foreach (TreasureLiveData treasureLiveData in treasureLiveDatas)
		{
			value += treasureLiveData.ChestReward;
		}
		return result * (decimal)value;
	}

	/// <summary>
	/// Portal payout is five seconds of quest income times 1 plus the CurValue of training entry
	/// 100011 plus every treasure's PortalReward. Example: 20 per second, training 0.2 and
	/// treasures 0.3 give 100 × 1.5 = 150.
	/// </summary>
	public BigNumber GetPortalReward()
	{
		BigNumber result = GetQuestRewardPerSec() * 5;
		float value = 1;
		// If training entry 100011 is missing, its bonus is skipped and the factor stays at the
		// treasure sum plus 1.
		var portalReward = GameObjectSingleton<DataManager>.Instance.trainingLiveDatas.Find((t) => t.metaId == 100011);
		if (portalReward != null) value += portalReward.CurValue;
		foreach (TreasureLiveData treasureLiveData in treasureLiveDatas)
		{
			value += treasureLiveData.PortalReward;
		}
		return result * (decimal)value;
	}

	/// <summary>
	/// Total cost to reach nextLevel, as computed by the live data, times the quest discount, with
	/// a floor of 1.
	/// </summary>
	public BigNumber GetQuestNextPrice(QuestLiveData liveData, int nextLevel)
	{
		BigNumber price = liveData.GetNextLevelTotalPrice(nextLevel);
		price *= (decimal)questPriceD;
		if (price > 0)
		{
			return price;
		}
		return 1;
	}

	/// <summary>
	/// Same as the quest version but uses the hero discount factor; nextLevel defaults to 0 and is
	/// passed through to the live data unchanged.
	/// </summary>
	public BigNumber GetHeroNextPrice(HeroLiveData liveData, int nextLevel = 0)
	{
		BigNumber price = liveData.GetNextLevelTotalPrice(nextLevel);
		price *= (decimal)heroPriceD;
		if (price > 0)
		{
			return price;
		}
		return 1;
	}

	/// <summary>
	/// Force-upgrade cost is a long and takes no treasure discount; only the floor of 1 applies.
	/// </summary>
	public long GetHeroNextForcePrice(HeroLiveData liveData, int nextLevel = 0)
	{
		var price = liveData.GetNextForceLevelTotalPrice(nextLevel);
		if (price <= 0)
			return 1;

		return price;
	}

	/// <summary>
	/// Current force price with the same floor of 1 and no discount.
	/// </summary>
	public long GetHeroForcePrice(HeroLiveData liveData)
	{
		var price = liveData.CurrentForcePrice;
		if (price <= 0)
			return 1;

		return price;
	}

	/// <summary>
	/// Current hero level-up price times heroPriceD, floored at 1.
	/// </summary>
	public BigNumber GetHeroPrice(HeroLiveData liveData)
	{
		BigNumber price = liveData.CurrentPrice;
		price *= (decimal)heroPriceD;
		if (price > 0)
		{
			return price;
		}
		return 1;
	}

	/// <summary>
	/// Final attack: dungeon and PvP use the force attack path, and every other mode uses level
	/// attack scaled by the color multiplier plus the hero's own SELF-target skills.
	/// </summary>
	public BigNumber GetHeroAttack(HeroLiveData liveData)
	{
		BigNumber attack = new BigNumber();
		// Both checks read GameManager's current mode on each call, so the result changes as soon
		// as the mode switches.
		if (GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.DUNGEON
			||
			GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.PVP)
		{
			attack = GetHeroForceAttack(liveData);
			return attack;
		}

		// The SELF bonuses are added to the color multiplier, not multiplied with it. Example: Atk
		// 100, heroGreenAtkUp 1.2 and an active doubled SELF skill with atk 0.15 give 100 × (1.2 +
		// 0.3) = 150.
		attack = liveData.Atk;
		float skillUp = 0f;
		// SELF skills are left out of the shared color fields by UpdateHeroStatUp, so they are
		// applied here per hero; isDouble counts a skill twice.
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.atk * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		// Only one of the four color checks can match; a hero with any other attr keeps its
		// unscaled attack.
		if (liveData.MetaData.attr == Attr.GREEN)
		{
			attack *= (decimal)heroGreenAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			attack *= (decimal)heroRedAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			attack *= (decimal)heroBlueAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			attack *= (decimal)heroGoldAtkUp + (decimal)skillUp;
		}

		// Zero or negative results come back as 1, so damage and ratio math downstream never sees
		// a non-positive attack.
		if (attack > 0)
		{
			return attack;
		}
		return 1;
	}

	/// <summary>
	/// Same formula as GetHeroAttack but always starts from LevelAtk, whatever the play mode, so
	/// displays can show the level-based value even inside a dungeon.
	/// </summary>
	public BigNumber GetHeroLevelAttack(HeroLiveData liveData)
	{
		BigNumber attack = liveData.LevelAtk;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.atk * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			attack *= (decimal)heroGreenAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			attack *= (decimal)heroRedAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			attack *= (decimal)heroBlueAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			attack *= (decimal)heroGoldAtkUp + (decimal)skillUp;
		}

		if (attack > 0)
		{
			return attack;
		}
		return 1;
	}

	/// <summary>
	/// Same formula starting from ForceAtk; GetHeroAttack delegates here in dungeon and PvP modes.
	/// </summary>
	public BigNumber GetHeroForceAttack(HeroLiveData liveData)
	{
		BigNumber attack = liveData.ForceAtk;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.atk * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			attack *= (decimal)heroGreenAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			attack *= (decimal)heroRedAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			attack *= (decimal)heroBlueAtkUp + (decimal)skillUp;
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			attack *= (decimal)heroGoldAtkUp + (decimal)skillUp;
		}

		if (attack > 0)
		{
			return attack;
		}
		return 1;
	}

	/// <summary>
	/// Critical multiplier, built additively: base Critical plus the color's critical bonus plus
	/// SELF skill critical. Example: base 1.5, color bonus 0.2 and SELF 0.1 give 1.8.
	/// </summary>
	public float GetHeroCriticalBase(HeroLiveData liveData)
	{
		float critical = liveData.Critical;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.critical * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		// Unlike attack, nothing is multiplied here, and no floor is applied to the result.
		if (liveData.MetaData.attr == Attr.GREEN)
		{
			critical += heroGreenCriUp + skillUp;
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			critical += heroRedCriUp + skillUp;
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			critical += heroBlueCriUp + skillUp;
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			critical += heroGoldCriUp + skillUp;
		}

		return critical;
	}

	/// <summary>
	/// Critical damage is attack times the critical multiplier. Example: attack 150 with multiplier
	/// 1.8 gives 270; a non-positive product comes back as 1.
	/// </summary>
	public BigNumber GetHeroCritical(HeroLiveData liveData)
	{
		BigNumber critical = GetHeroAttack(liveData) * (decimal)GetHeroCriticalBase(liveData);
		if (critical > 0)
		{
			return critical;
		}
		return 1;
	}

	/// <summary>
	/// Level-based critical damage that pairs with GetHeroLevelAttack and ignores the play mode.
	/// </summary>
	public BigNumber GetHeroLevelCritical(HeroLiveData liveData)
	{
		BigNumber critical = GetHeroLevelAttack(liveData) * (decimal)GetHeroCriticalBase(liveData);
		if (critical > 0)
		{
			return critical;
		}
		return 1;
	}


	/// <summary>
	/// Force-based critical damage that pairs with GetHeroForceAttack.
	/// </summary>
	public BigNumber GetHeroForceCritical(HeroLiveData liveData)
	{
		BigNumber critical = GetHeroForceAttack(liveData) * (decimal)GetHeroCriticalBase(liveData);
		if (critical > 0)
		{
			return critical;
		}
		return 1;
	}

	/// <summary>
	/// Final HP: ForceHp in dungeon and PvP, Hp elsewhere, then times (color HP multiplier plus
	/// SELF skill HP), floored at 1.
	/// </summary>
	public BigNumber GetHeroHp(HeroLiveData liveData)
	{
		BigNumber hp = new BigNumber();
		// Unlike attack, the mode only picks the base value; the skill and color scaling below
		// runs in every mode.
		if ((GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.DUNGEON
			||
			GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.PVP))
		{
			hp = (liveData.ForceHp);
		}
		else
		{
			hp = (liveData.Hp);
		}

		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.hp * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		// The float sum is cast to decimal once before the multiply. Example: Hp 1000 with 1.1 +
		// 0.2 gives 1300.
		if (liveData.MetaData.attr == Attr.GREEN)
		{
			hp *= (decimal)(heroGreenHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			hp *= (decimal)(heroRedHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			hp *= (decimal)(heroBlueHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			hp *= (decimal)(heroGoldHpUp + skillUp);
		}

		if (hp > 0)
		{
			return hp;
		}
		return 1;
	}

	/// <summary>
	/// Level-based HP with the same scaling, starting from LevelHp whatever the mode.
	/// </summary>
	public BigNumber GetHeroLevelHp(HeroLiveData liveData)
	{
		BigNumber hp = liveData.LevelHp;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.hp * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			hp *= (decimal)(heroGreenHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			hp *= (decimal)(heroRedHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			hp *= (decimal)(heroBlueHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			hp *= (decimal)(heroGoldHpUp + skillUp);
		}

		if (hp > 0)
		{
			return hp;
		}
		return 1;
	}

	/// <summary>
	/// Force-based HP with the same scaling, starting from ForceHp.
	/// </summary>
	public BigNumber GetHeroForceHp(HeroLiveData liveData)
	{
		BigNumber hp = liveData.ForceHp;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.hp * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			hp *= (decimal)(heroGreenHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			hp *= (decimal)(heroRedHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			hp *= (decimal)(heroBlueHpUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			hp *= (decimal)(heroGoldHpUp + skillUp);
		}

		if (hp > 0)
		{
			return hp;
		}
		return 1;
	}

	/// <summary>
	/// Final defense: ForceDef in dungeon and PvP, Def elsewhere, times (color defense multiplier
	/// plus SELF skill def), floored at 1.
	/// </summary>
	public BigNumber GetHeroDef(HeroLiveData liveData)
	{
		BigNumber def = new BigNumber();
		if ((GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.DUNGEON
			||
			GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.PVP))
		{
			def = (liveData.ForceDef);
		}
		else
		{
			def = (liveData.Def);
		}

		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.def * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			def *= (decimal)(heroGreenDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			def *= (decimal)(heroRedDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			def *= (decimal)(heroBlueDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			def *= (decimal)(heroGoldDefUp + skillUp);
		}

		if (def > 0)
		{
			return def;
		}
		return 1;
	}

	/// <summary>
	/// Level-based defense, always from LevelDef.
	/// </summary>
	public BigNumber GetHeroLevelDef(HeroLiveData liveData)
	{
		BigNumber def = liveData.LevelDef;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.def * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			def *= (decimal)(heroGreenDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			def *= (decimal)(heroRedDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			def *= (decimal)(heroBlueDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			def *= (decimal)(heroGoldDefUp + skillUp);
		}

		if (def > 0)
		{
			return def;
		}
		return 1;
	}

	/// <summary>
	/// Force-based defense, always from ForceDef.
	/// </summary>
	public BigNumber GetHeroForceDef(HeroLiveData liveData)
	{
		BigNumber def = liveData.ForceDef;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.def * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			def *= (decimal)(heroGreenDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			def *= (decimal)(heroRedDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			def *= (decimal)(heroBlueDefUp + skillUp);
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			def *= (decimal)(heroGoldDefUp + skillUp);
		}

		if (def > 0)
		{
			return def;
		}
		return 1;
	}

	/// <summary>
	/// Critical chance: base CriRate times (color rate multiplier plus SELF skill criRate), clamped
	/// to 0 or above; no upper bound is applied here.
	/// </summary>
	public float GetHeroCriticalRate(HeroLiveData liveData)
	{
		float rate = liveData.CriRate;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.criRate * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		// Multiplicative, unlike GetHeroCriticalBase. Example: CriRate 0.2 with 1.0 + 0.25 gives
		// 0.25.
		if (liveData.MetaData.attr == Attr.GREEN)
		{
			rate *= heroGreenCriRateUp + skillUp;
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			rate *= heroRedCriRateUp + skillUp;
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			rate *= heroBlueCriRateUp + skillUp;
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			rate *= heroGoldCriRateUp + skillUp;
		}

		return Mathf.Max(0f, rate);
	}

	/// <summary>
	/// Returns a bare multiplier, with no base speed: the color movement multiplier plus SELF skill
	/// moveSpeedI. The caller applies it to the actual speed.
	/// </summary>
	public float GetHeroMoveSpeedUp(HeroLiveData liveData)
	{
		float skillUp = 0;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.moveSpeedI * (skillLiveData.isDouble ? 2f : 1f);
			}
		}
		if (liveData.MetaData.attr == Attr.GREEN)
		{
			return heroGreenMoveSUP + skillUp; //이속 배수, 10%일 경우 1.1 곱해야함
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			return heroRedMoveSUP + skillUp;
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			return heroBlueMoveSUP + skillUp;
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			return heroGoldMoveSUP + skillUp;
		}

		// Heroes whose attr is none of the four colors get a neutral 1, and their SELF skills are
		// ignored.
		return 1;
	}

	/// <summary>
	/// Attack-speed multiplier built like the movement one; neutral 1 for an unknown attr.
	/// </summary>
	public float GetHeroAttackSpeedUp(HeroLiveData liveData)
	{
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.attackSpeedI * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			return heroGreenAtkSpeedUp + skillUp; //공속 배수, 10%일 경우 1.1 곱해야함
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			return heroRedAtkSpeedUp + skillUp;
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			return heroBlueAtkSpeedUp + skillUp;
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			return heroGoldAtkSpeedUp + skillUp;
		}

		return 1;
	}

	/// <summary>
	/// Range: metadata range times (color range multiplier plus SELF attackRange). Example: range 5
	/// with 1.0 + 0.2 gives 6.
	/// </summary>
	public float GetHeroAttackRange(HeroLiveData liveData)
	{
		float range = liveData.MetaData.range;
		float skillUp = 0f;
		foreach (SkillLiveData skillLiveData in liveData.SkillLiveDatas)
		{
			if (skillLiveData.isActive && skillLiveData.MetaData.target == EffectTarget.SELF)
			{
				skillUp += skillLiveData.MetaData.attackRange * (skillLiveData.isDouble ? 2f : 1f);
			}
		}

		if (liveData.MetaData.attr == Attr.GREEN)
		{
			range *= heroGreenAtkRange + skillUp;
		}

		if (liveData.MetaData.attr == Attr.RED)
		{
			range *= heroRedAtkRange + skillUp;
		}

		if (liveData.MetaData.attr == Attr.BLUE)
		{
			range *= heroBlueAtkRange + skillUp;
		}

		if (liveData.MetaData.attr == Attr.GOLD)
		{
			range *= heroGoldAtkRange + skillUp;
		}

		// A floor of 0.1 keeps the range positive even if skills drive the multiplier to zero or
		// below.
		return Mathf.Max(0.1f, range);
	}

	/// <summary>
	/// Damage is the attack value as is; critical and defense are applied elsewhere.
	/// </summary>
	public BigNumber GetHeroDamage(HeroLiveData liveData)
	{
		return GetHeroAttack(liveData);
	}

	/// <summary>
	/// Recruit cost in hero points, reduced by the sum of every treasure's HeroRecruitD and kept at
	/// least 1% of cost. Example: cost 200 with treasures totalling 0.25 gives 150.
	/// </summary>
	public int GetHeroCostHeroPoint(HeroMetaData metaData)
	{
		float reduceRate = 1.0f;
		foreach (TreasureLiveData treasureLiveData in treasureLiveDatas)
		{
			reduceRate -= treasureLiveData.HeroRecruitD;
		}
		// The int cast truncates, so fractional costs round down; cost 50 with the 0.01 floor
		// gives 0.5, which becomes 0.
		return (int)(metaData.costHeroPoint * Mathf.Max(0.01f, reduceRate));
	}

	/// <summary>
	/// Same treasure-based reduction, applied to the diamond cost.
	/// </summary>
	public int GetHeroCostDia(HeroMetaData metaData)
	{
		float reduceRate = 1.0f;
		foreach (TreasureLiveData treasureLiveData in treasureLiveDatas)
		{
			reduceRate -= treasureLiveData.HeroRecruitD;
		}
		return (int)(metaData.costDia * Mathf.Max(0.01f, reduceRate));
	}

	/// <summary>
	/// Monster stat getters pass the live values through unchanged; only defense gets a floor.
	/// </summary>
	public BigNumber GetMonsterDamage(MonsterLiveData liveData)
	{
		return liveData.Atk;
	}

	public BigNumber GetMonsterCritical(MonsterLiveData liveData)
	{
		return liveData.Critical;
	}

	public BigNumber GetMonsterCriticalRate(MonsterLiveData liveData)
	{
		return liveData.CriRate;
	}

	public BigNumber GetBossCriticalRate(BossLiveData liveData)
	{
		return liveData.CriRate;
	}

	/// <summary>
	/// Monster defense floored at 1, like every hero defense getter.
	/// </summary>
	public BigNumber GetMonsterDef(MonsterLiveData liveData)
	{
		BigNumber monsterDef = liveData.Def;
		if (monsterDef > 0)
		{
			return monsterDef;
		}
		return 1;
	}

	/// <summary>
	/// Boss defense gets the same floor of 1.
	/// </summary>
	public BigNumber GetBossDef(BossLiveData liveData)
	{
		BigNumber monsterDef = liveData.Def;
		if (monsterDef > 0)
		{
			return monsterDef;
		}
		return 1;
	}

	/// <summary>
	/// Castle HP: the castle_hp config value times 1 plus the CurValue of training entry 100001.
	/// Example: 1000 with 0.3 gives 1300.
	/// </summary>
	public BigNumber GetCastleHp(int stage)
	{
		return GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.castle_hp).value * (1f + GameObjectSingleton<DataManager>.Instance.trainingLiveDatas.Find((t) => t.metaId == 100001).CurValue);
	}

	/// <summary>
	/// Enemy portal HP grows linearly with stage. Example: config 500 at stage 12 gives 6000.
	/// </summary>
	public BigNumber GetPortalHp(int stage)
	{
		return GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.enemy_castle_hp).value * stage;
	}
	#endregion

	#region Loader Methods
	/// <summary>
	/// Startup entry point: it fills every category in dependency order, builds the stat
	/// multipliers, then restores an active speed buff.
	/// </summary>
	public void LoadDataAll()
	{
		// The wipe must come before any load, or the loaders would read the old keys.
		if (resetData)
		{
			ClearAllData();
		}

		// Speed buff loads before user data because LoadUserData ends in Login, which can save
		// user data in the editor.
		LoadSettingData();
		LoadSpeedBuffData();
		// User data must precede heroes: LoadHeroData takes new hero ids from userData.lastHeroId.
		LoadUserData();
		LoadHeroData();
		LoadQuestData();
		LoadDungeonData();
		LoadTreasureData();
		// Training must load before tower skills, because SetTowerSkillMetaData reads training
		// CurValues to shorten cooldowns.
		LoadTrainingData();
		LoadTowerSkillData();
		LoadShopHeroList();
		// Daily missions come last among the loaders; they read rebirthCount and may reset user
		// time rewards, so userData must already exist.
		LoadDailyMissionList();

		// Runs only after treasures and heroes are both loaded, since it folds both lists into the
		// multiplier fields.
		UpdateHeroStatUp();

		// The buff speed is applied only while its finishTime, in total seconds, is still ahead of
		// now; an expired buff leaves timeScale unchanged.
		if (speedBuffData != null)
		{
			// 시간 버프가 유효한 경우 게임 스피드 올리기
			if (speedBuffData.finishTime > CommonUtils.NowTotalSeconds)
			{
				Time.timeScale = speedBuffData.speed;
			}
		}
	}

	/// <summary>
	/// Deducts diamonds only when the balance covers the price. Example: 50 dia at price 30 leaves
	/// 20 and returns true; at price 60 nothing changes and it returns false. The change is not
	/// saved here.
	/// </summary>
	public bool PurchaseUsingDia(int price)
	{
		if (userData.dia >= price)
		{
			userData.dia -= price;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Deletes every PlayerPrefs key, not just the ones this class writes.
	/// </summary>
	public void ClearAllData()
	{
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// Stamps save and play times in ticks, sets createdTime once, assigns a uid on first save,
	/// persists, then refreshes the main UI when it exists.
	/// </summary>
	public void SaveUserData()
	{
		userData.lastSavedTime = GameManager.Now.Ticks;
		userData.lastPlayTime = GameManager.Now.Ticks;
		// createdTime stays 0 only when no value was ever set; SaveDataToCloud later measures play
		// time from it.
		if (userData.createdTime == 0)
		{
			userData.createdTime = GameManager.Now.Ticks;
		}
		// A uid is generated only once; after that it is kept across saves.
		if (string.IsNullOrEmpty(GameObjectSingleton<DataManager>.Instance.UserData.uid))
		{
			char[] c = new char[5];
			// Random.Range with int arguments excludes the maximum, so 'Z' + 1 lets 'Z' be picked.
			c[0] = (char)UnityEngine.Random.Range((int)'A', (int)'Z' + 1);
			c[1] = (char)UnityEngine.Random.Range((int)'A', (int)'Z' + 1);
			c[2] = (char)UnityEngine.Random.Range((int)'A', (int)'Z' + 1);
			c[3] = (char)UnityEngine.Random.Range((int)'A', (int)'Z' + 1);
			c[4] = (char)UnityEngine.Random.Range((int)'A', (int)'Z' + 1);
			// The uid is five capital letters, a five-digit number from 10000 to 99999, then the
			// current UTC ticks, for example a form like "KQPZA" + "48213" + ticks.
			GameObjectSingleton<DataManager>.Instance.UserData.uid = new string(c) + UnityEngine.Random.Range(10000, 100000) + DateTime.UtcNow.Ticks;;
		}

		SaveData(userData);
		// The UI refresh is skipped when no UIMain instance exists, so this can run during startup
		// before the UI is up.
		if (GameObjectSingleton<UIMain>.Instance != null)
		{
			GameObjectSingleton<UIMain>.Instance.UpdateUserData();
		}
	}

	/// <summary>
	/// Multipliers are rebuilt first so that skill changes made before the save take effect in
	/// stats right away.
	/// </summary>
	public void SaveHeroData()
	{
		UpdateHeroStatUp();
		SaveListData(heroLiveDatas.ToArray());
	}

	public void SaveQuestData()
	{
		SaveListData(questLiveDatas.ToArray());
	}

	public void SaveDungeonData()
	{
		SaveListData(dungeonLiveDatas.ToArray());
	}

	/// <summary>
	/// Treasure changes also feed the multipliers and discounts, so they are rebuilt before saving.
	/// </summary>
	public void SaveTreasureData()
	{
		UpdateHeroStatUp();
		SaveListData(treasureLiveDatas.ToArray());
	}

	public void SaveSettingData()
	{
		SaveData(settingData);
	}

	public void SaveTrainingData()
	{
		SaveListData(trainingLiveDatas.ToArray());
	}

	public void SaveTowerSkillData()
	{
		SaveListData(towerSkillLiveDatas.ToArray());
	}

	public void SaveBuffData()
	{
		SaveData(speedBuffData);
	}

	public void SaveShopHeroData()
	{
		SaveData(shopHeroList);
	}

	/// <summary>
	/// Writes every category; each call flushes PlayerPrefs on its own, and heroes and treasures
	/// each rebuild the multipliers.
	/// </summary>
	public void SaveAll()
	{
		SaveUserData();
		SaveHeroData();
		SaveQuestData();
		SaveDungeonData();
		SaveTreasureData();
		SaveTrainingData();
		SaveSettingData();
		SaveTowerSkillData();
		SaveBuffData();
		SaveShopHeroData();
		SaveDailyMissionList();
	}

	/// <summary>
	/// Cloud snapshot of user, hero, quest, dungeon, training and treasure data; settings, speed
	/// buff, tower skills, shop and daily missions are not in it. The lists are the same instances
	/// this manager holds, not copies.
	/// </summary>
	public CloudData GetCloudData()
	{
		return new CloudData
		{
			userData = userData,
			heroLiveDatas = heroLiveDatas,
			questLiveDatas = questLiveDatas,
			dungeonLiveDatas = dungeonLiveDatas,
			trainingLiveDatas = trainingLiveDatas,
			treasureLiveDatas = treasureLiveDatas,
		};
	}

	/// <summary>
	/// Restores a cloud snapshot: it swaps in the lists, re-attaches metadata, re-saves, and
	/// rebuilds multipliers through SaveHeroData.
	/// </summary>
	public void SetCloudData(CloudData cData)
	{
		userData = cData.userData;
		heroLiveDatas = cData.heroLiveDatas;
		questLiveDatas = cData.questLiveDatas;
		dungeonLiveDatas = cData.dungeonLiveDatas;
		trainingLiveDatas = cData.trainingLiveDatas;
		treasureLiveDatas = cData.treasureLiveDatas;

		// Deserialized heroes carry only metaId, so metadata and cost metadata are looked up again
		// before any stat getter can run.
		foreach (var heroLiveData in heroLiveDatas)
		{
			heroLiveData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(data => data.id == heroLiveData.metaId));
			heroLiveData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(data => data.id == heroLiveData.metaId));
		}

		// Each Set*MetaData adds entries missing from the snapshot and saves its own list, so
		// quest, dungeon, training and treasure are written here.
		SetQuestMetaData();
		SetDungeonMetaData();
		SetTrainingMetaData();
		SetTreasureMetaData();

		// User and hero data are saved last; SaveHeroData also rebuilds the multipliers from the
		// restored treasures and skills.
		SaveUserData();
		SaveHeroData();
	}

	/// <summary>
	/// Prestige reset: gold goes back to the default, stage falls to a training-scaled fraction,
	/// and hero and quest levels reset; a quick-start speed buff may follow.
	/// </summary>
	public void Rebirth()
	{
		userData.Gold = new BigNumber((decimal)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.default_gold).value);

		// The new stage is the old stage times the CurValue of training entry 100009, truncated,
		// and at least 1. Example: stage 200 with 0.1 gives 20; with 0 it gives 1.
		var bonusStage = (int)(userData.stage * GameObjectSingleton<DataManager>.Instance.trainingLiveDatas.Find((t) => t.metaId == 100009).CurValue);
		userData.stage = Mathf.Max(1, bonusStage);

		SaveUserData();

		// Heroes and quests are reset and saved in turn; treasures, training and dungeons are left
		// untouched.
		foreach (HeroLiveData heroLiveData in heroLiveDatas)
		{
			heroLiveData.ResetLevel();
		}
		SaveHeroData();

		foreach (QuestLiveData questLiveData in questLiveDatas)
		{
			questLiveData.ResetLevel();
		}
		SaveQuestData();

		// The CurValue of training entry 100010 is taken as whole minutes; if positive, the buff
		// is set with 3 as its first argument and the minutes times 60 as seconds. Example: 5
		// gives 300.
		var quickStartMinutes = (int)GameObjectSingleton<DataManager>.Instance.trainingLiveDatas.Find((t) => t.metaId == 100010).CurValue; ;
		if (quickStartMinutes > 0)
		{
			GameObjectSingleton<DataManager>.Instance.SpeedBuffData.SetBuff(3, (quickStartMinutes * 60));
		}
	}
	#endregion

	#region SpecialMethods
	/// <summary>
	/// Replaces the shop with five freshly rolled heroes and sets expiry to now plus
	/// recruit_cool_time seconds, stored in ticks; then saves.
	/// </summary>
	public void ReFreshShopHeroList()
	{
		shopHeroList = new ShopHeroList();
		shopHeroList.shopHeroes = new List<ShopHero>(RandomPickShopHero());
		shopHeroList.endTime = GameManager.Now.AddSeconds(GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.recruit_cool_time).value).Ticks;
		SaveShopHeroData();
	}

	/// <summary>
	/// Loads today's missions, or rolls new ones when none are saved or the saved day count is
	/// behind CommonUtils.TodayCount.
	/// </summary>
	public void LoadDailyMissionList()
	{
		dailyMissionList = LoadData<DailyMissionList>();

		// The comparison is strictly less-than, so a saved count equal to today keeps the existing
		// missions.
		if (dailyMissionList == null || dailyMissionList.todayCount < CommonUtils.TodayCount)
		{
			dailyMissionList = new DailyMissionList();
			dailyMissionList.liveDatas = RandomPickDailyMission();
			dailyMissionList.todayCount = CommonUtils.TodayCount;

			SaveDailyMissionList();

			// A new day also resets time rewards and the manual reset counter, then persists user
			// data.
			userData.InitTimeReward();
			userData.missionResetCount = 0;
			SaveUserData();
		}
		else
		{
			// Saved missions carry only metaId, so metadata is re-attached on every load.
			foreach (var liveData in dailyMissionList.liveDatas)
			{
				liveData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(data => data.id == liveData.metaId));
			}
		}
	}

	/// <summary>
	/// Manual reroll: same new list as a day change, but it raises missionResetCount and does not
	/// reset time rewards.
	/// </summary>
	public void ResetDailyMissionList()
	{
		dailyMissionList = new DailyMissionList();
		dailyMissionList.liveDatas = RandomPickDailyMission();
		dailyMissionList.todayCount = CommonUtils.TodayCount;

		SaveDailyMissionList();
		userData.missionResetCount++;
		SaveUserData();
	}

	public void SaveDailyMissionList()
	{
		SaveData(dailyMissionList);
	}

	/// <summary>
	/// Uploads the cloud snapshot through the social service; onComplete gets false when offline,
	/// in the editor, or when the player declines, and the service's success flag otherwise.
	/// </summary>
	public void SaveDataToCloud(bool skipAsk = false, UnityEngine.Events.UnityAction<bool> onComplete = null)
	{
		// The offline check runs before any popup, so the player is never asked when the save
		// could not go through.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (onComplete != null) 
				onComplete.Invoke(false);
			return;
		}

		string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
		string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_ASK_SAVE);
		string yesTxt = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
		string noTxt = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);

		// The upload itself is wrapped in a delegate so that it can run at once with skipAsk or
		// later from the popup's confirm button.
		ImageMessagePop.DelOnClickButton save = () =>
		{
			// In the editor nothing is uploaded; the callback just reports false.
			if (Application.isEditor)
			{
				if (onComplete != null) 
					onComplete(false);
			}
			else
			{
				CloudData cData = GameObjectSingleton<DataManager>.Instance.GetCloudData();
				// Played time is now minus createdTime in ticks. For example, a createdTime one
				// day back gives a TimeSpan of one day.
				TimeSpan gameTime = TimeSpan.FromTicks(GameManager.Now.Ticks - cData.userData.createdTime);
				// The snapshot is serialized to JSON and then to UTF-8 bytes, the form SaveGame
				// takes.
				string json = JsonHelper.ToJson<CloudData>(cData);
				byte[] data = Encoding.UTF8.GetBytes(json);

				LoadingPop.ShowPopup();
				GameObjectSingleton<GameSocialManager>.Instance.SaveGame(data, gameTime, (success) =>
				{
					LoadingPop.HidePopup();
					if (onComplete != null) onComplete(success);
				});
			}
		};
		// With skipAsk the save runs without a popup; otherwise it runs only after the player
		// confirms.
		if (skipAsk) save();
		else MessagePop.ShowPopup(title, content, yesTxt, save, noTxt, () => { if (onComplete != null) onComplete(false); });
	}

	#endregion

	#region Private Methods
	/// <summary>
	/// Rebuilds every shared multiplier and discount from scratch, so calling it twice gives the
	/// same result; it needs treasureLiveDatas and heroLiveDatas to be non-null.
	/// </summary>
	private void UpdateHeroStatUp()
	{
		// Multipliers reset to 1 and critical bonuses to 0, so the loops below only add and
		// subtract deltas on top of neutral values.
		heroGreenAtkUp = 1f;
		heroRedAtkUp = 1f;
		heroBlueAtkUp = 1f;
		heroGoldAtkUp = 1f;
		heroGreenCriUp = 0f;
		heroRedCriUp = 0f;
		heroBlueCriUp = 0f;
		heroGoldCriUp = 0f;
		heroGreenHpUp = 1f;
		heroRedHpUp = 1f;
		heroBlueHpUp = 1f;
		heroGoldHpUp = 1f;
		heroGreenDefUp = 1f;
		heroRedDefUp = 1f;
		heroBlueDefUp = 1f;
		heroGoldDefUp = 1f;
		heroGreenCriRateUp = 1f;
		heroRedCriRateUp = 1f;
		heroBlueCriRateUp = 1f;
		heroGoldCriRateUp = 1f;
		heroGreenMoveSUP = 1f;
		heroRedMoveSUP = 1f;
		heroBlueMoveSUP = 1f;
		heroGoldMoveSUP = 1f;
		heroGreenAtkSpeedUp = 1f;
		heroRedAtkSpeedUp = 1f;
		heroBlueAtkSpeedUp = 1f;
		heroGoldAtkSpeedUp = 1f;
		heroGreenAtkRange = 1f;
		heroRedAtkRange = 1f;
		heroBlueAtkRange = 1f;
		heroGoldAtkRange = 1f;
		questTimeD = 1f;
		questRewardUp = 1f;
		questPriceD = 1f;
		heroPriceD = 1f;
		heroRecruitD = 1f;

		// Treasures lower the four discount factors and add atk, def and attack speed to the
		// colors they target; they give no HP, crit, range or movement bonus here.
		foreach (TreasureLiveData treasureLiveData in treasureLiveDatas)
		{
			questTimeD -= treasureLiveData.QuestTimeD;
			questPriceD -= treasureLiveData.QuestUpD;
			heroPriceD -= treasureLiveData.HeroUpD;
			heroRecruitD -= treasureLiveData.HeroRecruitD;

			// An ALL target passes every one of the four color checks, so one treasure can feed
			// all colors.
			if (treasureLiveData.MetaData.target == EffectTarget.ALL || treasureLiveData.MetaData.target == EffectTarget.GREEN)
			{
				heroGreenAtkUp += treasureLiveData.Atk;
				heroGreenDefUp += treasureLiveData.Def;
				heroGreenAtkSpeedUp += treasureLiveData.AttackSpeedI;
			}

			if (treasureLiveData.MetaData.target == EffectTarget.ALL || treasureLiveData.MetaData.target == EffectTarget.RED)
			{
				heroRedAtkUp += treasureLiveData.Atk;
				heroRedDefUp += treasureLiveData.Def;
				heroRedAtkSpeedUp += treasureLiveData.AttackSpeedI;
			}

			if (treasureLiveData.MetaData.target == EffectTarget.ALL || treasureLiveData.MetaData.target == EffectTarget.BLUE)
			{
				heroBlueAtkUp += treasureLiveData.Atk;
				heroBlueDefUp += treasureLiveData.Def;
				heroBlueAtkSpeedUp += treasureLiveData.AttackSpeedI;
			}

			if (treasureLiveData.MetaData.target == EffectTarget.ALL || treasureLiveData.MetaData.target == EffectTarget.GOLD)
			{
				heroGoldAtkUp += treasureLiveData.Atk;
				heroGoldDefUp += treasureLiveData.Def;
				heroGoldAtkSpeedUp += treasureLiveData.AttackSpeedI;
			}
		}

		// Every active skill of every owned hero is counted, whatever the hero's own color.
		// Example: two active ALL skills with atk 0.1, one doubled, raise heroGreenAtkUp from 1 to
		// 1.3.
		foreach (HeroLiveData heroLiveData in heroLiveDatas)
		{
			foreach (SkillLiveData skillLiveData in heroLiveData.SkillLiveDatas)
			{
				// QUEST
				if (skillLiveData.isActive)
				{
					// Quest gold counts for any active skill whatever its target, including SELF
					// skills, which the color blocks below skip.
					questRewardUp += (skillLiveData.MetaData.questGold * (skillLiveData.isDouble ? 2f : 1f));
				}

				// GREEN
				if (skillLiveData.isActive && (skillLiveData.MetaData.target == EffectTarget.ALL || skillLiveData.MetaData.target == EffectTarget.GREEN))
				{
					heroGreenAtkUp += (skillLiveData.MetaData.atk * (skillLiveData.isDouble ? 2f : 1f));
					heroGreenCriUp += (skillLiveData.MetaData.critical * (skillLiveData.isDouble ? 2f : 1f));
					heroGreenHpUp += (skillLiveData.MetaData.hp * (skillLiveData.isDouble ? 2f : 1f));
					heroGreenDefUp += (skillLiveData.MetaData.def * (skillLiveData.isDouble ? 2f : 1f));
					heroGreenCriRateUp += (skillLiveData.MetaData.criRate * (skillLiveData.isDouble ? 2f : 1f));
					heroGreenMoveSUP += (skillLiveData.MetaData.moveSpeedI * (skillLiveData.isDouble ? 2f : 1f));
					heroGreenAtkSpeedUp += (skillLiveData.MetaData.attackSpeedI * (skillLiveData.isDouble ? 2f : 1f));
					heroGreenAtkRange += (skillLiveData.MetaData.attackRange * (skillLiveData.isDouble ? 2f : 1f));
				}
				// RED
				if (skillLiveData.isActive && (skillLiveData.MetaData.target == EffectTarget.ALL || skillLiveData.MetaData.target == EffectTarget.RED))
				{
					heroRedAtkUp += (skillLiveData.MetaData.atk * (skillLiveData.isDouble ? 2f : 1f));
					heroRedCriUp += (skillLiveData.MetaData.critical * (skillLiveData.isDouble ? 2f : 1f));
					heroRedHpUp += (skillLiveData.MetaData.hp * (skillLiveData.isDouble ? 2f : 1f));
					heroRedDefUp += (skillLiveData.MetaData.def * (skillLiveData.isDouble ? 2f : 1f));
					heroRedCriRateUp += (skillLiveData.MetaData.criRate * (skillLiveData.isDouble ? 2f : 1f));
					heroRedMoveSUP += (skillLiveData.MetaData.moveSpeedI * (skillLiveData.isDouble ? 2f : 1f));
					heroRedAtkSpeedUp += (skillLiveData.MetaData.attackSpeedI * (skillLiveData.isDouble ? 2f : 1f));
					heroRedAtkRange += (skillLiveData.MetaData.attackRange * (skillLiveData.isDouble ? 2f : 1f));
				}
				// BLUE
				if (skillLiveData.isActive && (skillLiveData.MetaData.target == EffectTarget.ALL || skillLiveData.MetaData.target == EffectTarget.BLUE))
				{
					heroBlueAtkUp += (skillLiveData.MetaData.atk * (skillLiveData.isDouble ? 2f : 1f));
					heroBlueCriUp += (skillLiveData.MetaData.critical * (skillLiveData.isDouble ? 2f : 1f));
					heroBlueHpUp += (skillLiveData.MetaData.hp * (skillLiveData.isDouble ? 2f : 1f));
					heroBlueDefUp += (skillLiveData.MetaData.def * (skillLiveData.isDouble ? 2f : 1f));
					heroBlueCriRateUp += (skillLiveData.MetaData.criRate * (skillLiveData.isDouble ? 2f : 1f));
					heroBlueMoveSUP += (skillLiveData.MetaData.moveSpeedI * (skillLiveData.isDouble ? 2f : 1f));
					heroBlueAtkSpeedUp += (skillLiveData.MetaData.attackSpeedI * (skillLiveData.isDouble ? 2f : 1f));
					heroBlueAtkRange += (skillLiveData.MetaData.attackRange * (skillLiveData.isDouble ? 2f : 1f));
				}
				// GOLD
				if (skillLiveData.isActive && (skillLiveData.MetaData.target == EffectTarget.ALL || skillLiveData.MetaData.target == EffectTarget.GOLD))
				{
					heroGoldAtkUp += (skillLiveData.MetaData.atk * (skillLiveData.isDouble ? 2f : 1f));
					heroGoldCriUp += (skillLiveData.MetaData.critical * (skillLiveData.isDouble ? 2f : 1f));
					heroGoldHpUp += (skillLiveData.MetaData.hp * (skillLiveData.isDouble ? 2f : 1f));
					heroGoldDefUp += (skillLiveData.MetaData.def * (skillLiveData.isDouble ? 2f : 1f));
					heroGoldCriRateUp += (skillLiveData.MetaData.criRate * (skillLiveData.isDouble ? 2f : 1f));
					heroGoldMoveSUP += (skillLiveData.MetaData.moveSpeedI * (skillLiveData.isDouble ? 2f : 1f));
					heroGoldAtkSpeedUp += (skillLiveData.MetaData.attackSpeedI * (skillLiveData.isDouble ? 2f : 1f));
					heroGoldAtkRange += (skillLiveData.MetaData.attackRange * (skillLiveData.isDouble ? 2f : 1f));
				}
			}
		}
	}

	/// <summary>
	/// Reads a single object stored under the type's full name; a missing or empty key returns
	/// default(T), which is null for class types, and the loaders treat that as a first run.
	/// </summary>
	private T LoadData<T>()
	{
		// The key is typeof(T).ToString(), so renaming a type or moving it to another namespace
		// orphans its saved data.
		string json = PlayerPrefs.GetString(typeof(T).ToString(), string.Empty);
		if (string.IsNullOrEmpty(json))
		{
			return default(T);
		}

		return JsonHelper.FromJson<T>(json);
	}

	/// <summary>
	/// Writes the object as JSON under the same type-name key that LoadData reads.
	/// </summary>
	private void SaveData<T>(T data)
	{
		string json = JsonHelper.ToJson<T>(data);
		PlayerPrefs.SetString(typeof(T).ToString(), json);
		// PlayerPrefs.Save flushes to disk on every call instead of waiting for application quit.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// List variant keyed by the element type's name; null means nothing was saved, which differs
	/// from an empty array.
	/// </summary>
	private T[] LoadListData<T>()
	{
		string json = PlayerPrefs.GetString(typeof(T).ToString(), string.Empty);
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}

		return JsonHelper.ListFromJson<T>(json);
	}

	/// <summary>
	/// Stores the array under the element type's key, so each element type can have only one saved
	/// list.
	/// </summary>
	private void SaveListData<T>(T[] list)
	{
		string json = JsonHelper.ListToJson<T>(list);
		PlayerPrefs.SetString(typeof(T).ToString(), json);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// First run creates settings with Korean when the system language is Korean and English for
	/// any other language, then saves them right away.
	/// </summary>
	private void LoadSettingData()
	{
		settingData = LoadData<SettingData>();
		if (settingData == null)
		{
			settingData = new SettingData();
			settingData.language = Application.systemLanguage == SystemLanguage.Korean ? Language.KR : Language.EN;
			SaveData(SettingData);
		}
	}

	/// <summary>
	/// Loads or creates the player record, then runs every Init step and starts login.
	/// </summary>
	private void LoadUserData()
	{
		userData = LoadData<UserData>();
		if (userData == null)
		{
			// First-run defaults: config gold, 10 keys, 5 hero slots, the config battle max count,
			// and today's day count.
			userData = new UserData();
			userData.Gold = new BigNumber((decimal)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.default_gold).value);
			userData.heroP = 0;
			userData.dia = 0;
			userData.key = 10;
			userData.heroSlotCount = 5;
			userData.createdTime = GameManager.Now.Ticks;
			userData.battleCount = (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.battle_max_count).value;
			userData.lastBattleCountDay = CommonUtils.TodayCount;
			userData.InitTimeReward();
		}
		// The Init calls run on every load, not only on first run, so fields added after a save
		// was created are filled in for older saves.
		userData.InitGem();
		userData.InitBadge();
		userData.InitSpecialOrder();
		userData.InitChestUpgrade();
		userData.InitGrowthPackage();
		// Login can finish through a callback, so DataLoaded may become true after LoadDataAll
		// returns.
		Login();
	}

	/// <summary>
	/// Loads or creates the speed buff and always writes it back, so its key exists after the first
	/// launch.
	/// </summary>
	private void LoadSpeedBuffData()
	{
		speedBuffData = LoadData<SpeedBuffData>();
		if (speedBuffData == null)
		{
			speedBuffData = new SpeedBuffData();
		}
		SaveData<SpeedBuffData>(speedBuffData);
	}

	/// <summary>
	/// Loads heroes or grants the starter roster, then attaches metadata by metaId.
	/// </summary>
	private void LoadHeroData()
	{
		HeroLiveData[] liveData = LoadListData<HeroLiveData>();
		if (liveData == null)
		{
			heroLiveDatas = new List<HeroLiveData>();
			// Each starter takes the next id from lastHeroId with post-increment. Example:
			// lastHeroId 0 gives ids 0 to 4 and leaves it at 5.
			heroLiveDatas.Add(new HeroLiveData(userData.lastHeroId++, 10001).SetState(HeroState.LIVE));
			heroLiveDatas.Add(new HeroLiveData(userData.lastHeroId++, 10121).SetState(HeroState.LIVE));
			heroLiveDatas.Add(new HeroLiveData(userData.lastHeroId++, 10211).SetState(HeroState.LIVE));
			heroLiveDatas.Add(new HeroLiveData(userData.lastHeroId++, 10321).SetState(HeroState.LIVE));
			heroLiveDatas.Add(new HeroLiveData(userData.lastHeroId++, 10411).SetState(HeroState.LIVE));

			// User data is saved alongside because lastHeroId changed; without it a restart would
			// reuse the same ids.
			SaveListData<HeroLiveData>(heroLiveDatas.ToArray());
			SaveData<UserData>(userData);
		}
		else
		{
			heroLiveDatas = new List<HeroLiveData>(liveData);
		}

		// Metadata is re-attached on every load, because it is looked up from MetaDataLoader by
		// metaId.
		foreach (var heroLiveData in heroLiveDatas)
		{
			heroLiveData.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(data => data.id == heroLiveData.metaId));
			heroLiveData.SetCostMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroCostMetaDatas.Find(data => data.id == heroLiveData.metaId));
		}
	}

	/// <summary>
	/// Loads saved quests or starts with an empty list; SetQuestMetaData then fills in one entry
	/// per quest in the metadata.
	/// </summary>
	private void LoadQuestData()
	{
		QuestLiveData[] liveData = LoadListData<QuestLiveData>();
		if (liveData == null)
		{
			questLiveDatas = new List<QuestLiveData>();
		}
		else
		{
			questLiveDatas = new List<QuestLiveData>(liveData);
		}

		SetQuestMetaData();
	}

	/// <summary>
	/// Matches quests to metadata by id, appends new entries for metadata not yet saved, guarantees
	/// that quest 80001 is owned, then saves.
	/// </summary>
	private void SetQuestMetaData()
	{
		foreach (var metaData in GameObjectSingleton<MetaDataLoader>.Instance.QuestMetaDatas)
		{
			// Matching is by id here but by metaId for training and tower skills, so the two kinds
			// of live data key differently.
			var liveData = questLiveDatas.Find(data => data.id == metaData.id);
			if (liveData == null)
			{
				liveData = new QuestLiveData();
				questLiveDatas.Add(liveData);
			}
			liveData.SetMetaData(metaData);
		}

		// This Find reads MetaData, so it works only after the loop above has set metadata on
		// every entry.
		QuestLiveData liveData2 = questLiveDatas.Find(q => q.MetaData.id == 80001);

		if (liveData2.level == 0)
			liveData2.LevelUp();

		// The list is saved even when nothing changed, so appended entries and the level-up
		// persist.
		SaveListData(questLiveDatas.ToArray());
	}

	/// <summary>
	/// Loads saved dungeons or an empty list; SetDungeonMetaData fills in entries and lock states.
	/// </summary>
	private void LoadDungeonData()
	{
		DungeonLiveData[] liveData = LoadListData<DungeonLiveData>();
		if (liveData == null)
		{
			dungeonLiveDatas = new List<DungeonLiveData>();
		}
		else
		{
			dungeonLiveDatas = new List<DungeonLiveData>(liveData);
		}

		SetDungeonMetaData();
	}

	/// <summary>
	/// Adds dungeons that are missing from the metadata, then recomputes lock flags from clear
	/// progress, and saves.
	/// </summary>
	private void SetDungeonMetaData()
	{
		foreach (var metaData in GameObjectSingleton<MetaDataLoader>.Instance.DungeonMetaDatas)
		{
			var liveData = dungeonLiveDatas.Find(data => data.id == metaData.id);
			if (liveData == null)
			{
				liveData = new DungeonLiveData();
				dungeonLiveDatas.Add(liveData);
			}
			liveData.SetMetaData(metaData);
		}

		// Any dungeon above difficulty 1 is locked until the dungeon with id one lower is cleared.
		// Example: id 5 unlocks once id 4 has clear set; difficulty 1 keeps its stored flag.
		foreach (var liveData in dungeonLiveDatas)
		{
			if (liveData.MetaData.difficulty > 1)
			{
				var prevDungeon = dungeonLiveDatas.Find(live => live.id == liveData.id - 1);
				if (prevDungeon != null)
				{
					liveData.locked = !prevDungeon.clear;
				}
			}
		}

		// Saved after the lock pass so the recomputed flags persist.
		SaveListData<DungeonLiveData>(dungeonLiveDatas.ToArray());
	}

	/// <summary>
	/// Loads saved treasures or an empty list, then syncs them with the treasure metadata.
	/// </summary>
	private void LoadTreasureData()
	{
		TreasureLiveData[] liveData = LoadListData<TreasureLiveData>();
		if (liveData == null)
		{
			treasureLiveDatas = new List<TreasureLiveData>();
		}
		else
		{
			treasureLiveDatas = new List<TreasureLiveData>(liveData);
		}

		SetTreasureMetaData();
	}

	/// <summary>
	/// Adds a live entry for each treasure metadata entry not yet saved, sets metadata on all of
	/// them, and saves the list.
	/// </summary>
	private void SetTreasureMetaData()
	{
		foreach (var metaData in GameObjectSingleton<MetaDataLoader>.Instance.TreasureMetaDatas)
		{
			var liveData = treasureLiveDatas.Find(data => data.id == metaData.id);
			if (liveData == null)
			{
				liveData = new TreasureLiveData();
				treasureLiveDatas.Add(liveData);
			}
			liveData.SetMetaData(metaData);
		}

		SaveListData<TreasureLiveData>(treasureLiveDatas.ToArray());
	}

	/// <summary>
	/// Loads saved training or an empty list; SetTowerSkillMetaData and several getters look
	/// entries up in it by metaId.
	/// </summary>
	private void LoadTrainingData()
	{
		TrainingLiveData[] liveData = LoadListData<TrainingLiveData>();
		if (liveData == null)
		{
			trainingLiveDatas = new List<TrainingLiveData>();
		}
		else
		{
			trainingLiveDatas = new List<TrainingLiveData>(liveData);
		}

		SetTrainingMetaData();
	}

	/// <summary>
	/// Syncs training entries with metadata by metaId and saves them.
	/// </summary>
	private void SetTrainingMetaData()
	{
		foreach (var metaData in GameObjectSingleton<MetaDataLoader>.Instance.TrainingMetaDatas)
		{
			// Matched on metaId, the same key that Rebirth, GetPortalReward and GetCastleHp use
			// for their lookups.
			var liveData = trainingLiveDatas.Find(data => data.metaId == metaData.id);
			if (liveData == null)
			{
				liveData = new TrainingLiveData();
				trainingLiveDatas.Add(liveData);
			}
			liveData.SetMetaData(metaData);
		}

		SaveListData<TrainingLiveData>(trainingLiveDatas.ToArray());
	}

	/// <summary>
	/// Loads saved tower skills or an empty list; runs after training so cooldowns can be scaled.
	/// </summary>
	private void LoadTowerSkillData()
	{
		TowerSkillLiveData[] liveData = LoadListData<TowerSkillLiveData>();
		if (liveData == null)
		{
			towerSkillLiveDatas = new List<TowerSkillLiveData>();
		}
		else
		{
			towerSkillLiveDatas = new List<TowerSkillLiveData>(liveData);
		}

		SetTowerSkillMetaData();
	}

	/// <summary>
	/// Syncs tower skills by metaId, sets cooldowns reduced by the matching training values, then
	/// saves.
	/// </summary>
	private void SetTowerSkillMetaData()
	{
		foreach (var metaData in GameObjectSingleton<MetaDataLoader>.Instance.TowerSkillMetaDatas)
		{
			var liveData = towerSkillLiveDatas.Find(data => data.metaId == metaData.id);
			if (liveData == null)
			{
				liveData = new TowerSkillLiveData();
				towerSkillLiveDatas.Add(liveData);
			}
			liveData.SetMetaData(metaData);
			// The metadata id is cast straight to the TowerSkill enum, so only ids equal to those
			// enum values get a reduction; others keep whatever cooldown SetMetaData gave them.
			switch ((TowerSkill)metaData.id)
			{
				case TowerSkill.RAIN_OF_FIRE:
					// Cooldown is scaled by 1 minus the training CurValue. Example: 30 s with 0.2
					// gives 24 s.
					liveData.SetCoolTime(liveData.MetaData.cooltime * (1 - GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find((t) => t.metaId == 100004).CurValue));
					break;
				case TowerSkill.SHIELD:
					liveData.SetCoolTime(liveData.MetaData.cooltime * (1 - GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find((t) => t.metaId == 100006).CurValue));
					break;
				case TowerSkill.STUN:
					liveData.SetCoolTime(liveData.MetaData.cooltime * (1 - GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find((t) => t.metaId == 100008).CurValue));
					break;
				default:
					break;
			}
		}

		SaveListData<TowerSkillLiveData>(towerSkillLiveDatas.ToArray());
	}

	/// <summary>
	/// Keeps the saved shop until endTime passes; a missing or expired shop is rolled again.
	/// </summary>
	private void LoadShopHeroList()
	{
		shopHeroList = LoadData<ShopHeroList>();

		// endTime and GameManager.Now.Ticks are both in ticks, so they compare directly.
		if (shopHeroList == null || shopHeroList.endTime < GameManager.Now.Ticks)
		{
			ReFreshShopHeroList();
		}
		else
		{
			// Saved shop heroes carry only metaId, so hero metadata is looked up again.
			foreach (var shopHero in ShopHeroList.shopHeroes)
			{
				shopHero.SetMetaData(GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(meta => meta.id == shopHero.metaId));
			}
		}
	}

	/// <summary>
	/// Builds weighted pools from shown heroes and picks five entries with replacement, so
	/// duplicates can appear.
	/// </summary>
	private List<ShopHero> RandomPickShopHero()
	{
		var shopPool = new List<ShopHero>();
		var diaPool = new List<ShopHero>();
		foreach (var meta in GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas)
		{
			// Heroes with show 0 never enter either pool.
			if (meta.show == 0) continue;

			// Weight is set by copy count: 30 copies for grade 1, 10 for grade 2, 2 for grade 3 (1
			// for gold). Only pro 1 heroes are pooled.
			if (meta.grade == 1 && meta.pro == 1) // UR
			{
				for (int i = 0; i < 30; i++)
					shopPool.Add(GetShopHero(meta));
			}
			else if (meta.grade == 2 && meta.pro == 1) // SSR
			{
				for (int i = 0; i < 10; i++)
					shopPool.Add(GetShopHero(meta));
			}
			else if (meta.grade == 3 && meta.pro == 1) // SR
			{
				// Grade-3 heroes also go into the diamond pool, where every entry is forced to
				// cost diamonds.
				if (meta.attr == Attr.GOLD)
				{
					for (int i = 0; i < 1; i++)
					{
						shopPool.Add(GetShopHero(meta));
						diaPool.Add(GetShopHero(meta, true));
					}
				}
				else
				{
					for (int i = 0; i < 2; i++)
					{
						shopPool.Add(GetShopHero(meta));
						diaPool.Add(GetShopHero(meta, true));
					}
				}
			}
		}

		// Range(0, 100) yields 0 to 99, so "> 50" is true for 49 of the 100 values.
		bool pickDiaPool = UnityEngine.Random.Range(0, 100) > 50;
		var totalList = new List<ShopHero>();
		// The first four slots always come from the main pool; only the fifth may come from the
		// diamond pool.
		totalList.Add(shopPool[UnityEngine.Random.Range(0, shopPool.Count)]);
		totalList.Add(shopPool[UnityEngine.Random.Range(0, shopPool.Count)]);
		totalList.Add(shopPool[UnityEngine.Random.Range(0, shopPool.Count)]);
		totalList.Add(shopPool[UnityEngine.Random.Range(0, shopPool.Count)]);
		if (pickDiaPool) totalList.Add(diaPool[UnityEngine.Random.Range(0, diaPool.Count)]);
		else totalList.Add(shopPool[UnityEngine.Random.Range(0, shopPool.Count)]);

		return totalList;
	}

	/// <summary>
	/// Decides whether a shop hero costs diamonds: always when forced or when its hero-point cost
	/// is 0, otherwise by a roll by grade.
	/// </summary>
	private ShopHero GetShopHero(HeroMetaData metadata, bool forceBuyDia = false)
	{
		var hero = new ShopHero();
		hero.SetMetaData(metadata);
		if (forceBuyDia)
		{
			hero.buyDia = true;
		}
		else
		{
			if (metadata.costHeroPoint == 0)
			{
				hero.buyDia = true;
			}
			else
			{
				hero.buyDia = false;
				// The odds come from Range(0, 100): grade 1 is 9/100, grade 2 is 49/100, grade 3
				// is 69/100; any other grade stays on hero points.
				if (metadata.grade == 1)
					hero.buyDia = UnityEngine.Random.Range(0, 100) > 90;
				if (metadata.grade == 2)
					hero.buyDia = UnityEngine.Random.Range(0, 100) > 50;
				if (metadata.grade == 3)
					hero.buyDia = UnityEngine.Random.Range(0, 100) > 30;
			}
		}
		return hero;
	}

	/// <summary>
	/// Rolls three missions, one for each level 1 to 3; one ran value decides which slot, if any,
	/// gets a fixed mission.
	/// </summary>
	private List<DailyMissionLiveData> RandomPickDailyMission()
	{
		var list = new List<DailyMissionLiveData>();
		// Below three rebirths only difficulty-1 missions are pooled; from three on, any
		// difficulty of 1 or more qualifies.
		if (GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount < 3)
		{
			// ran is 0 to 5, so each fixed mission (170019, 170020, 170021) has a 1-in-6 chance,
			// at most one of them appears, and for ran 3 to 5 all three slots are random.
			int ran = UnityEngine.Random.Range(0, 6);
			if (ran == 0)
			{
				list.Add(new DailyMissionLiveData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(data => data.id == 170019)));
			}
			else
			{
				var missionList = GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.FindAll(data => data.level == 1 && data.difficulty == 1);
				list.Add(new DailyMissionLiveData(missionList[UnityEngine.Random.Range(0, missionList.Count)]));
			}

			if (ran == 1)
			{
				list.Add(new DailyMissionLiveData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(data => data.id == 170020)));
			}
			else
			{
				var missionList = GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.FindAll(data => data.level == 2 && data.difficulty == 1);
				list.Add(new DailyMissionLiveData(missionList[UnityEngine.Random.Range(0, missionList.Count)]));
			}

			if (ran == 2)
			{
				list.Add(new DailyMissionLiveData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(data => data.id == 170021)));
			}
			else
			{
				var missionList = GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.FindAll(data => data.level == 3 && data.difficulty == 1);
				list.Add(new DailyMissionLiveData(missionList[UnityEngine.Random.Range(0, missionList.Count)]));
			}
		}
		else
		{
			// Same slot layout as the branch above, with the wider difficulty filter.
			int ran = UnityEngine.Random.Range(0, 6);
			if (ran == 0)
			{
				list.Add(new DailyMissionLiveData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(data => data.id == 170019)));
			}
			else
			{
				var missionList = GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.FindAll(data => data.level == 1 && data.difficulty >= 1);
				list.Add(new DailyMissionLiveData(missionList[UnityEngine.Random.Range(0, missionList.Count)]));
			}

			if (ran == 1)
			{
				list.Add(new DailyMissionLiveData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(data => data.id == 170020)));
			}
			else
			{
				var missionList = GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.FindAll(data => data.level == 2 && data.difficulty >= 1);
				list.Add(new DailyMissionLiveData(missionList[UnityEngine.Random.Range(0, missionList.Count)]));
			}

			if (ran == 2)
			{
				list.Add(new DailyMissionLiveData(GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.Find(data => data.id == 170021)));
			}
			else
			{
				var missionList = GameObjectSingleton<MetaDataLoader>.Instance.DailyMissionMetaDatas.FindAll(data => data.level == 3 && data.difficulty >= 1);
				list.Add(new DailyMissionLiveData(missionList[UnityEngine.Random.Range(0, missionList.Count)]));
			}
		}
		return list;
	}

	/// <summary>
	/// Resolves login and sets dataLoaded: at once in the editor, otherwise after the social login
	/// callback.
	/// </summary>
	private void Login()
	{
		// The editor skips social login, saving once only to create a uid if there is none.
		if (Application.isEditor)
		{
			if (string.IsNullOrEmpty(userData.uid))
				SaveUserData();
			dataLoaded = true;
			return;
		}
		// A loading popup covers the wait and the callback hides it; the login funnel event is
		// sent before the request.
		LoadingPop.ShowPopup();
		GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.login_google);
		GameObjectSingleton<GameSocialManager>.Instance.LoginToSocial(success =>
		{
			LoadingPop.HidePopup();

			// A failed social login still finishes loading for a player who already has a uid.
			if (success) {
				dataLoaded = true;
				return;
			}
			else {
				// A player with no uid gets the name popup, and dataLoaded stays false here.
				if (string.IsNullOrEmpty(GameObjectSingleton<DataManager>.Instance.userData.uid)) {
					NameInputPop.ShowPopup();
				}
				else {
					dataLoaded = true;
				}
			}
		});
	}
	#endregion
}
