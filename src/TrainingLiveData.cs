/*
 * Tracks a training level against its sheet row and derives the jewel price of the next level and
 * the current bonus value. LevelUp never goes past the row's maxLevel, so calling it at the cap
 * changes nothing.
 */
using System;
using Lib.RapidSheetData;
using UnityEngine;

public enum TrainingValueType {
	NONE = 0,
	PERCENTAGE,
	INTEGER,
	MINUTE
}

[RSDObject]
public class TrainingMetaData : GameMetaData {
	public string nameK { get; set; }
	public string nameE { get; set; }
	public int order { get; set; }
	public string infoK { get; set; }
	public string infoE { get; set; }
	public TrainingValueType valueType { get; set; }
	public int maxLevel { get; set; }
	public float sValue { get; set; }
	public float incValue { get; set; }
	public int sJewel { get; set; }
	public int incJewel { get; set; }
}

[Serializable]
public class TrainingLiveData {
	public int      metaId;
	public int      level;

	private TrainingMetaData metaData;

	/// <summary>
	/// Level 0 costs sJewel, and each level adds incJewel.
	/// </summary>
	public int          PriceJewel => metaData.sJewel + level * metaData.incJewel;
	/// <summary>
	/// Level 0 gives 0. Otherwise the value is sValue + (level − 1) × incValue, so sValue 5 and
	/// incValue 2 at level 3 give 9.
	/// </summary>
	public float        CurValue   => level == 0 ? 0f : (metaData.sValue + (level - 1) * metaData.incValue);
	public TrainingMetaData MetaData => metaData;

	public void SetMetaData(TrainingMetaData metaData) {
		this.metaData = metaData;
		metaId        = metaData.id;
	}

	public void LevelUp() {
		level = Mathf.Min(metaData.maxLevel, level + 1);
	}
}
