/*
 * Tracks a treasure's level and turns its sheet row into the current effect values and gem costs
 * for that level. SetMetaData must run before LevelUp, and both recompute through UpdateStat. Only
 * effects and costs whose row value is positive are ever written, so the rest keep their default
 * of zero.
 */
using System;
using Lib.RapidSheetData;
using UnityEngine;

[RSDObject]
public class TreasureMetaData : GameMetaData {
	public string nameK { get; set; }
	public string nameE { get; set; }
	public string infoK{ get; set; }
	public string infoE { get; set; }
	public int grade { get; set; }
	public int priceJewel { get; set; }
	public EffectTarget target { get; set; }
	public float atk { get; set; }
	public float def { get; set; }
	public float attackSpeedI { get; set; }
	public float chestReward { get; set; }
	public float portalReward { get; set; }
	public float heroRecruitD { get; set; }
	public float heroUpD { get; set; }
	public float offlineReward { get; set; }
	public float rebirthKey { get; set; }
	public float rebirthPoint { get; set; }
	public float questTimeD { get; set; }
	public float questUpD { get; set; }
	public int costEmerald { get; set; }
	public int costAquamarine { get; set; }
	public int costAmethyst { get; set; }
	public int costTopaz { get; set; }
	public int costRuby { get; set; }
	public float incValue { get; set; }
	public float upgradeRate { set; get; }
	public int maxLevel {set; get; }
}

[Serializable]
public class TreasureLiveData {
	public int      id;
	public int      level;

	/// <summary>
	/// Until SetMetaData runs this is null, and UpdateStat would fail on it.
	/// </summary>
	private TreasureMetaData metaData;

	/// <summary>
	/// Effect values for the current level. Each stays 0 when the row's matching value is not
	/// positive.
	/// </summary>
	private float atk;
	private float def;
	private float attackSpeedI;
	private float chestReward;
	private float portalReward;
	private float heroRecruitD;
	private float heroUpD;
	private float offlineReward;
	private float rebirthKey;
	private float rebirthPoint;
	private float questTimeD;
	private float questUpD;
	/// <summary>
	/// Gem costs for the current level, truncated to int after scaling.
	/// </summary>
	private int costEmerald;
	private int costAquamarine;
	private int costAmethyst;
	private int costTopaz;
	private int costRuby;

	public TreasureLiveData() { }

	public float    Atk          => atk;
	public float    Def          => def;
	public float    AttackSpeedI => attackSpeedI;
	public float    ChestReward  => chestReward;
	public float    PortalReward => portalReward;
	public float    HeroRecruitD => heroRecruitD;
	public float    HeroUpD      => heroUpD;
	public float    OfflineReward => offlineReward;
	public float    RebirthKey => rebirthKey;
	public float    RebirthPoint => rebirthPoint;
	public float    QuestTimeD   => questTimeD;
	public float    QuestUpD     => questUpD;
	public int      CostEmerald => costEmerald;
	public int      CostAquamarine => costAquamarine;
	public int      CostAmethyst => costAmethyst;
	public int      CostTopaz => costTopaz;
	public int      CostRuby => costRuby;
	public TreasureMetaData MetaData => metaData;

	public void SetMetaData(TreasureMetaData metaData) {
		this.metaData = metaData;
		id            = this.metaData.id;

		UpdateStat();
	}

	/// <summary>
	/// Adds one level and recomputes every effect and cost from the row.
	/// </summary>
	public void LevelUp() {
		level++;
		UpdateStat();
	}

	/// <summary>
	/// Every effect uses the row's single incValue as its step per level.
	/// </summary>
	private void UpdateStat() {
		// Level 0 gives 0. Otherwise the effect is base + (level − 1) × incValue, so atk 10 with
		// incValue 2 at level 4 gives 16.
		if (metaData.atk > 0f)
			atk = level == 0 ? 0f : metaData.atk + (level - 1) * metaData.incValue;

		if (metaData.def > 0f)
			def = level == 0 ? 0f : metaData.def + (level - 1) * metaData.incValue;

		if (metaData.attackSpeedI > 0f)
			attackSpeedI = level == 0 ? 0f : metaData.attackSpeedI + (level - 1) * metaData.incValue;

		if (metaData.chestReward > 0f)
			chestReward = level == 0 ? 0f : metaData.chestReward + (level - 1) * metaData.incValue;

		if (metaData.portalReward > 0f)
			portalReward = level == 0 ? 0f : metaData.portalReward + (level - 1) * metaData.incValue;

		if (metaData.heroRecruitD > 0f)
			heroRecruitD = level == 0 ? 0f : metaData.heroRecruitD + (level - 1) * metaData.incValue;

		if (metaData.heroUpD > 0f)
			heroUpD = level == 0 ? 0f : metaData.heroUpD + (level - 1) * metaData.incValue;

		if (metaData.offlineReward > 0f)
			offlineReward = level == 0 ? 0f : metaData.offlineReward + (level - 1) * metaData.incValue;

		if (metaData.rebirthKey > 0f)
			rebirthKey = level == 0 ? 0f : metaData.rebirthKey + (level - 1) * metaData.incValue;

		if (metaData.rebirthPoint > 0f)
			rebirthPoint = level == 0 ? 0f : metaData.rebirthPoint + (level - 1) * metaData.incValue;

		if(metaData.questTimeD > 0f)
			questTimeD = level == 0 ? 0f : metaData.questTimeD + (level - 1) * metaData.incValue;
		
		if (metaData.questUpD > 0f)
			questUpD = level == 0 ? 0f : metaData.questUpD + (level - 1) * metaData.incValue;

		// Cost is base × level × upgradeRate truncated to int, so level 0 costs 0. costEmerald 3
		// at level 2 with upgradeRate 1.5 gives 9.
		if(metaData.costEmerald > 0)
			costEmerald = (int)(metaData.costEmerald * level * metaData.upgradeRate);

		// The integer product is widened to float by upgradeRate before the cast, so any fraction
		// is dropped, for example 7.5 becomes 7.
		if(metaData.costAquamarine > 0)
			costAquamarine = (int)(metaData.costAquamarine * level* metaData.upgradeRate);

		if(metaData.costAmethyst > 0)
			costAmethyst = (int)(metaData.costAmethyst * level* metaData.upgradeRate);

		if(metaData.costTopaz > 0)
			costTopaz = (int)(metaData.costTopaz * level* metaData.upgradeRate);

		if(metaData.costRuby > 0)
			costRuby = (int)(metaData.costRuby * level* metaData.upgradeRate);
	}
}
