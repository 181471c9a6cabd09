/*
 * Links a monster's spawn time and position to its sheet row and scales attack, HP, defense and a
 * critical value by level. SetMetaData must run before any stat or getter is read, since the base
 * values, CriRate and Move all come from the row.
 */
using Lib.RapidSheetData;


[RSDObject]
public class MonsterMetaData : CharacterMetaData {
}




public class MonsterLiveData {
	public int id;
	public float spawnTime;
	public float prePosX;

	private MonsterMetaData metaData;

	private BigNumber startAtk;
	private BigNumber startHp;
	private BigNumber startDef;
	private BigNumber startCritical;

	private BigNumber atk;
	private BigNumber hp;
	private BigNumber def;
	private BigNumber critical;

	public decimal level = decimal.One;

	public MonsterLiveData() { }

	public MonsterLiveData(int id, float spawnTime, float prePosX) {
		this.id        = id;
		this.spawnTime = spawnTime;
		this.prePosX   = prePosX;
	}

	public BigNumber    Atk      => atk;
	public BigNumber    Critical => critical;
	public BigNumber    Hp       => hp;
	public BigNumber    Def      => def;
	public float        CriRate  => metaData.criRate;
	public float        Move     => metaData.move;
	public MonsterMetaData MetaData => metaData;

	public void SetMetaData(MonsterMetaData metaData, decimal level) {
		this.metaData = metaData;
		id            = this.metaData.id;
		this.level    = level;

		startAtk      = new BigNumber(this.metaData.atk);
		startHp       = new BigNumber(this.metaData.hp);
		startDef      = new BigNumber(this.metaData.def);
		// Critical starts as attack × the row's critical ratio, so atk 50 with critical 0.5 gives
		// 25.
		startCritical = startAtk * (decimal)this.metaData.critical;

		UpdateStat();
	}

	/// <summary>
	/// All four stats scale linearly by level and upgradeRate, so level 2 at rate 1 doubles that
	/// critical of 25 to 50. Only SetMetaData calls this, so changing level directly afterwards
	/// does not rescale anything.
	/// </summary>
	private void UpdateStat() {
		atk      = startAtk      * level * (decimal)metaData.upgradeRate;
		critical = startCritical * level * (decimal)metaData.upgradeRate;
		hp       = startHp       * level * (decimal)metaData.upgradeRate;
		def      = startDef      * level * (decimal)metaData.upgradeRate;
	}
}
