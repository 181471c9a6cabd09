/*
 * Defines a daily mission sheet row and the saved progress for one mission: its row id, current
 * count and cleared flag.
 */
using Lib.RapidSheetData;
using System;

[RSDObject]
public class DailyMissionMetaData : GameMetaData {
	public DailyMissionType type { get; set; }
	public string descriptionK { get; set; } //kr 텍스트
	public string descriptionE { get; set; } //en 텍스트
	public int level { get; set; }
    public int difficulty { get; set; }
    public int value { get; set; }
	public int rewards { get; set; }
}

[Serializable]
public class DailyMissionLiveData {
	public int metaId;
	public int currentValue;
	public bool clear;

	private DailyMissionMetaData metaData;

	public DailyMissionLiveData() { }
	public DailyMissionLiveData(DailyMissionMetaData metaData) {
		SetMetaData(metaData);
	}

	public DailyMissionMetaData MetaData => metaData;

	public void SetMetaData(DailyMissionMetaData metaData) {
		// A null row is ignored, which leaves the previous row and metaId in place. The
		// constructor goes through this path as well.
		if (metaData == null) {
			return;
		}
		this.metaData = metaData;
		metaId = metaData.id;
	}
}
