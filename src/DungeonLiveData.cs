/*
 * Declares dungeon tab and theme enums, the dungeon sheet row, and the saved state of each
 * dungeon, which holds cleared and locked flags. The row stores tab and theme as plain ints rather
 * than as these enums. SetMetaData links the row, copies its id and, for a dungeon that is not yet
 * cleared, decides whether it starts locked.
 */
using System;
using Lib.RapidSheetData;
using UnityEngine;

public enum DungeonTab {
	COMMON = 0,
	ELEMENTS
}

public enum DungeonTheme {
	FIRE = 0,
	GRASS,
	WAVE,
	FIST,
	MONSTER
}


[RSDObject]
public class DungeonMetaData : GameMetaData {
	public int   tab          { get; set; }			//연결 탭
	public int   index        { get; set; }			//탭 나열순서
	public int   theme        { get; set; }
	public string       nameK { get; set; }			//던전 이름 한글
	public string       nameE { get; set; }			//던전이름 영문
	public int   difficulty   { get; set; }			//던전 난이도
	public int   time         { get; set; }			//던전 제한시간
	public int   spawnId      { get; set; }			//몬스터 id
	public int   spawnCount   { get; set; }			//몬스터 스폰 갯수
	public int   spawnLv      { get; set; }			//몬스터 레벨1의 x배
	public int   reward1      { get; set; }
	public int   reward2      { get; set; }
	public int   reward3      { get; set; }
	public int   reward4      { get; set; }
	public int   reward5      { get; set; }
	public int   key          { get; set; }			//비용
	public int   rewardMin	  { get; set; }			//보상 최소치
	public int   rewardMax	  { get; set; }			//보상 최고치
}

[Serializable]
public class DungeonLiveData {
	public int      id;
	public bool     clear;
	public bool		locked;

	private DungeonMetaData metaData;

	public DungeonLiveData() { }
	public DungeonMetaData MetaData => metaData;

	public void SetMetaData(DungeonMetaData metaData) {
		this.metaData = metaData;
		id = this.metaData.id;

		// A cleared dungeon keeps its saved locked flag. Otherwise only difficulty 1 is open, so a
		// dungeon of difficulty 2 gets locked set to true.
		if (!clear) {
			locked   = this.metaData.difficulty != 1;
		}
	}
}
