/*
 * Keeps a tower skill's sheet values and a running cooldown that Update counts down by the elapsed
 * time on each call. ResetCoolTime starts a new countdown, and both starting a countdown and
 * finishing one save tower skill data through DataManager.
 */
using System;
using Lib.RapidSheetData;

[RSDObject]
public class TowerSkillMetaData : GameMetaData {
	public string nameK { get; set; }
	public string nameE { get; set; }
	public float  cooltime  { get; set; }
	public float  duration  { get; set; }
	public float  damage    { get; set; }
}

[Serializable]
public class TowerSkillLiveData {
	public float coolTime;
	public int   metaId;
	public float currentCoolTime;
	public float damage;
	public float duration;

	private TowerSkillMetaData metaData;
    public TowerSkillMetaData MetaData      => metaData;

    /// <summary>
    /// Only the full cooldown length is set here. currentCoolTime is left untouched, so a new skill
    /// starts ready.
    /// </summary>
    public void SetMetaData(TowerSkillMetaData metaData) {
		this.metaData = metaData;
		metaId        = metaData.id;
		
		duration   = metaData.duration;
		damage     = metaData.damage;

        // 초기 세팅에 쿨타임을 설정한다.
        SetCoolTime(metaData.cooltime);
    }

    public void SetCoolTime(float coolTime) {
		this.coolTime = coolTime;
	}

	public void ResetCoolTime(float coolTime) {
		this.coolTime = coolTime;
		currentCoolTime = coolTime;
		GameObjectSingleton<DataManager>.Instance.SaveTowerSkillData();
	}

	public void Update(float t) {
		if (currentCoolTime > 0f) {
			currentCoolTime -= t;
			// Clamping at zero means the save and the ready sound happen once per countdown,
			// because later calls skip the whole block.
			if (currentCoolTime <= 0f) {
				currentCoolTime = 0f;
				GameObjectSingleton<DataManager>.Instance.SaveTowerSkillData();
				AudioManager.PlaySFX(SFX_UI.sfx_skill_ready);
			}
		}
	}
}
