/// <summary>
/// Per-hero battle record: the constructor looks up the first HeroMetaDatas entry whose id equals
/// cid (null if none matches) and starts both damage totals as new BigNumber values.
/// </summary>
public class BattleInfo
{
    public int cid;
    public long forcedLevel = 0;
    public BigNumber accAtkDamage;
    public BigNumber topAtkDamage;
    HeroMetaData metaData;

    public HeroMetaData MetaData => metaData;

    public BattleInfo(int cid, long forcedLevel)
    {
        this.cid = cid;
        this.forcedLevel = forcedLevel;
        metaData = GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(meta => meta.id == cid);
        accAtkDamage = new BigNumber();
        topAtkDamage = new BigNumber();
    }
}
