/*
 * Tracks one quest's level, production timer and upgrade price against a quest sheet row whose
 * reward and price are parsed from strings. At level 0 the timer does not move and the price is
 * the start price. Each level adds a fixed reward step, the price compounds by priceRate per
 * level, and Update turns elapsed time into a count of whole finished cycles.
 */
using System;
using Lib.RapidSheetData;
using UnityEngine;

[RSDObject]
public class QuestMetaData : GameMetaData {
	public string nameK    { get; set; }
	public string nameE    { get; set; }
	public float  duration { get; set; }
	public string sReward  { get; set; }
	public float  incRate  { get; set; }
	public string sPrice   { get; set; }
	public float  priceRate { get; set; }
}

[Serializable]
public class QuestLiveData {
	public int id;
	public long level;
	public float currentTime;

	private QuestMetaData metaData;
	private BigNumber     startReward;
	private BigNumber     incReward;
	private BigNumber     startPrice;
	private BigNumber     currentPrice;

	public BigNumber IncReward => incReward;

	public BigNumber CurrentPrice {
		get => currentPrice;
		set => currentPrice = value;
	}

	public float    MultiBtnShowTime { get; set; }
	public QuestMetaData MetaData    => metaData;

	/// <summary>
	/// The quest whose id is 80001 is raised straight to level 1 after a reset, so its price
	/// becomes startPrice × priceRate.
	/// </summary>
	public void ResetLevel() {
		level        = 0;
		currentTime  = 0f;
		currentPrice = new BigNumber(startPrice);
		if (metaData.id == 80001) {
			LevelUp();
		}
	}

	public void SetMetaData(QuestMetaData metaData) {
		this.metaData = metaData;
		id            = this.metaData.id;
		startReward   = new BigNumber(this.metaData.sReward);
		incReward     = startReward * (decimal)this.metaData.incRate;
		startPrice    = new BigNumber(this.metaData.sPrice);
		currentPrice  = new BigNumber(startPrice);

		// A loaded level rebuilds the price by compounding startPrice level times. For example,
		// sPrice 10, priceRate 2 and level 3 give 80.
		if (level > 0) {
			currentPrice = GetNextLevelPrice(level);
		}
	}

	public BigNumber Reward {
		get {
			if (level == 0) {
				return startReward;
			}

			// The reward is linear: sReward 100 with incRate 0.5 gives a step of 50, so level 3
			// pays 250.
			return startReward + incReward * level;
		}
	}

	public string LevelStr => new BigNumber((decimal)level).ToString(1);

	/// <summary>
	/// Adds up the next nextLevel prices starting at currentPrice, each priceRate times the
	/// previous one. A nextLevel of 0 or 1 returns currentPrice.
	/// </summary>
	public BigNumber GetNextLevelTotalPrice(int nextLevel) {
		var curPrice = new BigNumber(currentPrice);
		var result = new BigNumber(curPrice);
		for (var i = 0; i < nextLevel - 1; i++) {
			curPrice *= (decimal)metaData.priceRate;
			result   += curPrice;
		}

		return result;
	}

	public int Update(float t) {
		var cycleCount = 0;
		// 영웅이 고용되어 있을 때만 생산시간을 진행시킨다.
		if (level > 0) {
			currentTime += t;
			float duration = GameObjectSingleton<DataManager>.Instance.GetQuestDuration(this);
			// Removes whole durations and keeps the remainder. For example, duration 5, a stored
			// time of 3 and t 8 give 2 cycles with 1 left over.
			while (currentTime >= duration) {
				currentTime -= duration;
				cycleCount++;
			}
		}
		if (MultiBtnShowTime > 0f) {
			MultiBtnShowTime = Mathf.Max(0f, MultiBtnShowTime - t);
		}
		return cycleCount;
	}

	public void LevelUp(int levelAmount = 1) {
		level        += levelAmount;
		currentPrice =  GetNextLevelPrice(levelAmount);
	}

	private BigNumber GetNextLevelPrice(long nextLevel) {
		// LevelUp raises level before calling this, so going from 0 to 1 compounds startPrice
		// once. Only a level that is still 0 returns startPrice unchanged.
		if (level == 0) {
			return startPrice;
		}

		var curPrice = new BigNumber(currentPrice);
		for (var i = 0; i < nextLevel; i++) {
			curPrice *= (decimal)metaData.priceRate;
		}

		return curPrice;
	}
}
