/*
 * Defines a skill's sheet row and the per-hero state that decides, from the owning hero's level
 * and forced level, whether the skill is active and whether it is doubled.
 */
using System;
using Lib.RapidSheetData;
using UnityEngine;

[RSDObject]
public class SkillMetaData : GameMetaData {
	public string       nameK { get; set; }
	public string       nameE { get; set; }
	public int          buffType { get; set; }
	public EffectTarget target { get; set; }
	public float        battleGold { get; set; }
	public float        questGold { get; set; }
	public float        atk { get; set; }
	public float        attackRange { get; set; }
	public float        attackSpeedI { get; set; }
	public float        def { get; set; }
	public float        hp { get; set; }
	public float        criRate { get; set; }
	public float        critical { get; set; }
	public float        moveSpeedI { get; set; }
}

[Serializable]
public class SkillLiveData {
	public int      id;
	public long     activeLevel;
	public bool     isActive;
	public bool     isDouble;

	private SkillMetaData metaData;
	public  SkillMetaData MetaData => metaData;

	public void SetMetaSkillData(SkillMetaData metaData, long activeLevel) {
		this.metaData    = metaData;
		id               = metaData.id;
		this.activeLevel = activeLevel;
	}

	/// <summary>
	/// A skill is active once level reaches activeLevel, and doubled only when it is active and
	/// forceLevel also reaches activeLevel. With activeLevel 10, level 12 and forceLevel 5 give
	/// active but not doubled, and forceLevel 10 gives both. An inactive skill is never doubled.
	/// </summary>
	public void UpdateValue(long level, long forceLevel) {
		isActive = activeLevel <= level;
		if (isActive) {
			isDouble = activeLevel <= forceLevel ? true : false;
		} else {
			isDouble = false;
		}
	}
}
