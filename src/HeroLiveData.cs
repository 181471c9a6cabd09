/*
 * Tracks one hero's progress along two separate tracks, plain levels and forced levels, and
 * derives its stats and upgrade prices from a hero row and a cost row. SetMetaData and
 * SetCostMetaData must both run before levelling or reading prices, because UpdateStat reads the
 * hero row and skill list and every price method reads the cost row. Each level or force change
 * recalculates three stat groups and refreshes the flags of every skill. Level prices grow
 * geometrically by incresePrice, while force prices grow linearly by increaseHep.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HeroLiveData {
	/// <summary>
	/// id comes from the constructor, while metaId is overwritten from the hero row in SetMetaData.
	/// </summary>
	public int      id;
	public int      metaId;
	public long     level;
	public long     forcedLevel;
	public HeroState state;
	public string   currentPriceStr;

	private HeroMetaData     metaData;
	private HeroCostMetaData costMetaData;
	/// <summary>
	/// startPrice is the cost row's sLvPrice. currentPrice is the price of the next level, and zero
	/// means it has not been worked out yet.
	/// </summary>
	private BigNumber        startPrice;
	private BigNumber        currentPrice       = new BigNumber(0);
	private long             currentForcePrice;

	private BigNumber startAtk;
	private BigNumber startHp;
	private BigNumber startDef;

	/// <summary>
	/// Combined stats, scaled by level + forcedLevel − 1.
	/// </summary>
	private BigNumber atk;
	private BigNumber hp;
	private BigNumber def;

	/// <summary>
	/// Stats from plain levels alone, scaled by level − 1.
	/// </summary>
	private BigNumber levelAtk;
	private BigNumber levelHp;
	private BigNumber levelDef;

	/// <summary>
	/// Stats from forced levels alone. SetPvpData and the SetForce setters overwrite these, but the
	/// next UpdateStat recomputes them.
	/// </summary>
	private BigNumber forceAtk;
	private BigNumber forceHp;
	private BigNumber forceDef;

	private List<SkillLiveData> skillLiveDatas;
	private float               critical;
	private float               criRate;
	private float               moveUp;
	private float               attackRange;
	private float               attackSpeedUp;

	public HeroLiveData() { }

	public HeroLiveData(int id, int metaId) {
		this.id     = id;
		this.metaId = metaId;
		level       = 1;
	}

	public BigNumber Atk                         => atk;
	public BigNumber Hp                          => hp;
	public BigNumber Def                         => def;
	public BigNumber LevelAtk                    => levelAtk;
	public BigNumber LevelHp                     => levelHp;
	public BigNumber LevelDef                    => levelDef;
	public BigNumber ForceAtk                    => forceAtk;
	public BigNumber ForceHp                     => forceHp;
	public BigNumber ForceDef                    => forceDef;
	public float     Critical                    => critical;
	public float     CriRate                     => criRate;
	public float     MoveUp                      => moveUp;
	public float     AttackRange                 => attackRange;
	public float     AtkSpeedUp                  => attackSpeedUp;
	public List<SkillLiveData> SkillLiveDatas    => skillLiveDatas;
	public BigNumber           CurrentPrice {
		get {
			// When the price is unset, it is seeded from sLvPrice and compounded by incresePrice
			// level − 1 times. For example, sLvPrice 100, rate 1.1 and level 3 give 121.
			if (currentPrice == 0) {
				currentPrice = costMetaData.sLvPrice;
				currentPrice = GetNextLevelPrice(level - 1);
			}

			return currentPrice;
		}
		set => currentPrice = value;
	}

	public long CurrentForcePrice {
		get {
			// Zero triggers a fresh sHep + forcedLevel × increaseHep, which is the cost of the
			// next forced level.
			if (currentForcePrice == 0) {
				currentForcePrice = GetNextForceLevelPrice(0);
			}
			return currentForcePrice;
		}
		set => currentForcePrice = value;
	}

	public HeroMetaData     MetaData     => metaData;
	public HeroCostMetaData CostMetaData => costMetaData;
	public float            MultiBtnShowTime { get; set; }

	/// <summary>
	/// Forced levels are kept. The price falls back to startPrice, which SetCostMetaData must have
	/// set.
	/// </summary>
	public void ResetLevel() {
		level        = 1;
		UpdateStat();
		currentPrice = startPrice;
	}

	/// <summary>
	/// Clearing currentForcePrice makes its getter recompute from forcedLevel 0, which gives plain
	/// sHep.
	/// </summary>
	public void ResetLevels() {
		level             = 1;
		forcedLevel       = 0;
		UpdateStat();
		currentPrice      = startPrice;
		currentForcePrice = 0;
	}

	public void SetCostMetaData(HeroCostMetaData costMetaData) {
		this.costMetaData = costMetaData;
		startPrice        = new BigNumber(this.costMetaData.sLvPrice);
		// Both branches start from startPrice. Above level 1 the price is compounded level − 1
		// times, so a loaded hero gets its current price back.
		if (level == 1) {
			currentPrice = startPrice;
		} else {
			currentPrice = startPrice;
			currentPrice = GetNextLevelPrice(level - 1);
		}
	}

	/// <summary>
	/// The three force stats last only until the next UpdateStat. SetMetaData replaces critical,
	/// criRate, moveUp and attackRange, but not attackSpeedUp.
	/// </summary>
	public void SetPvpData(BigNumber fAtk, BigNumber fHp, BigNumber fDef, float cri, float criRate, float move, float atkRange, float atkSpeedUp) {
		forceAtk      = fAtk;
		forceHp       = fHp;
		forceDef      = fDef;
		critical      = cri;
		this.criRate  = criRate;
		moveUp        = move;
		attackRange   = atkRange;
		attackSpeedUp = atkSpeedUp;
	}

	public HeroLiveData SetMetaData(HeroMetaData metaData) {
		this.metaData = metaData;
		metaId        = this.metaData.id;

		startAtk = new BigNumber(this.metaData.atk);
		startHp  = new BigNumber(this.metaData.hp);
		startDef = new BigNumber(this.metaData.def);

		critical    = metaData.critical;
		criRate     = metaData.criRate;
		moveUp      = metaData.move;
		attackRange = metaData.range;

		// The list is rebuilt on every call. Skill i unlocks at HERO_SKILL_LEVEL[i], so that table
		// needs at least as many entries as SkillDatas.
		skillLiveDatas = new List<SkillLiveData>();
		for (var i = 0; i < this.metaData.SkillDatas.Count; i++) {
			var activeLevel   = IntValue.HERO_SKILL_LEVEL[i];
			var skillLiveData = new SkillLiveData();
			skillLiveData.SetMetaSkillData(this.metaData.SkillDatas[i], activeLevel);
			skillLiveData.UpdateValue(this.level, forcedLevel);
			skillLiveDatas.Add(skillLiveData);
		}

		UpdateStat();
		return this;
	}

	public HeroLiveData SetState(HeroState state) {
		this.state = state;
		return this;
	}

	/// <summary>
	/// The old current price is compounded levelAmount times, so buying several levels at once
	/// reaches the same price as buying them one by one.
	/// </summary>
	public void LevelUp(int levelAmount = 1) {
		level        += levelAmount;
		currentPrice =  GetNextLevelPrice(levelAmount);
		UpdateStat();
	}

	/// <summary>
	/// The price is computed before forcedLevel grows. With forcedLevel 2, amount 1, sHep 100 and
	/// increaseHep 50, it gives 100 + 3 × 50 = 250, which is sHep + the new forcedLevel ×
	/// increaseHep. Computing it afterwards would count the amount twice.
	/// </summary>
	public void ForceUp(int levelAmount = 1) {
		currentForcePrice =  GetNextForceLevelPrice(levelAmount);
		forcedLevel       += levelAmount;
		UpdateStat();
	}

	/// <summary>
	/// Adds up the next nextLevel prices, starting at currentPrice, with each price incresePrice
	/// times the last. For example, 100 with rate 2 and nextLevel 3 gives 100 + 200 + 400 = 700. A
	/// nextLevel of 0 or 1 returns just currentPrice.
	/// </summary>
	public BigNumber GetNextLevelTotalPrice(int nextLevel) {
		var curPrice = new BigNumber(currentPrice);
		var result   = new BigNumber(curPrice);
		for (var i = 0; i < nextLevel - 1; i++) {
			curPrice *= (decimal)costMetaData.incresePrice;
			result   += curPrice;
		}

		return result;
	}

	/// <summary>
	/// Adds up the linear force prices from the current forcedLevel upward, and the first term
	/// equals CurrentForcePrice. The increase in each term is cast to long, which drops any
	/// fraction. A nextLevel of 0 gives 0.
	/// </summary>
	public long GetNextForceLevelTotalPrice(int nextLevel) {
		long result = 0;
		for (var i = 0; i < nextLevel; i++) {
			var curPrice = costMetaData.sHep + (long)((forcedLevel + i) * costMetaData.increaseHep);
			result += curPrice;
		}

		return result;
	}

	/// <summary>
	/// Total already spent on forced levels. With sHep 100, increaseHep 50 and forcedLevel 3, it is
	/// 100 + 150 + 200 = 450.
	/// </summary>
	public long GetTotalForceLevelPrice() {
		long result = 0;
		for (var i = 0; i < forcedLevel; i++) {
			var curPrice = costMetaData.sHep + (long)(i * costMetaData.increaseHep);
			result += curPrice;
		}

		return result;
	}

	public void Update(float t) {
		if (MultiBtnShowTime > 0f) {
			MultiBtnShowTime = Mathf.Max(0f, MultiBtnShowTime - t);
		}
	}

	public void SetForceAtk(BigNumber value) {
		forceAtk = value;
	}

	public void SetForceHp(BigNumber value) {
		forceHp = value;
	}

	public void SetForceDef(BigNumber value) {
		forceDef = value;
	}

	public void SetCritical(float value) {
		critical = value;
	}

	public void SetCriRate(float value) {
		criRate = value;
	}

	public void SetAtkSpeedUp(float value) {
		attackSpeedUp = value;
	}

	public void SetAtkRange(float value) {
		attackRange = value;
	}

	public void SetMoveSpeedUp(float value) {
		moveUp = value;
	}

	private void UpdateStat() {
		// Level 3 with forcedLevel 2 gives upgradeLevel 4, so base atk 10 with upgradeRate 1.5
		// becomes 60. The raw base is used only below 1, so at exactly 1 the base is still
		// multiplied by upgradeRate.
		var upgradeLevel = level + forcedLevel - 1;

		atk = upgradeLevel < 1 ? startAtk : startAtk * upgradeLevel * (decimal)metaData.upgradeRate;
		hp  = upgradeLevel < 1 ? startHp : startHp * upgradeLevel * (decimal)metaData.upgradeRate;
		def = upgradeLevel < 1 ? startDef : startDef * upgradeLevel * (decimal)metaData.upgradeRate;

		levelAtk = level < 2 ? startAtk : startAtk * (level - 1) * (decimal)metaData.upgradeRate;
		levelHp  = level < 2 ? startHp : startHp * (level - 1) * (decimal)metaData.upgradeRate;
		levelDef = level < 2 ? startDef : startDef * (level - 1) * (decimal)metaData.upgradeRate;

		forceAtk = forcedLevel < 1 ? startAtk : startAtk * forcedLevel * (decimal)metaData.upgradeRate;
		forceHp  = forcedLevel < 1 ? startHp : startHp * forcedLevel * (decimal)metaData.upgradeRate;
		forceDef = forcedLevel < 1 ? startDef : startDef * forcedLevel * (decimal)metaData.upgradeRate;

		foreach (var skillLiveData in skillLiveDatas) {
			skillLiveData.UpdateValue(level, forcedLevel);
		}
	}

	private BigNumber GetNextLevelPrice(long nextLevel) {
		var curPrice = new BigNumber(currentPrice);
		for (var i = 0; i < nextLevel; i++) {
			curPrice *= (decimal)costMetaData.incresePrice;
		}

		return curPrice;
	}

	/// <summary>
	/// Returns sHep + (forcedLevel + nextLevel) × increaseHep, with the product cast to long.
	/// </summary>
	private long GetNextForceLevelPrice(long nextLevel) {
		return costMetaData.sHep + (long)((forcedLevel + nextLevel) * costMetaData.increaseHep);
	}
}
