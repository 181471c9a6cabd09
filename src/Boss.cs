/*
 * A dungeon boss: it fights as a Monster whose stats come from a BossLiveData row.
 */
public class Boss : Monster
{
    public void Init(BossLiveData liveData)
    {
        MonsterMetaData metaData = new MonsterMetaData();
        foreach (var property in typeof(CharacterMetaData).GetProperties())
        {
            property.SetValue(metaData, property.GetValue(liveData.MetaData));
        }

        MonsterLiveData monsterLiveData = new MonsterLiveData(liveData.id, liveData.spawnTime, liveData.prePosX);
        monsterLiveData.SetMetaData(metaData, liveData.level);
        base.Init(monsterLiveData);
    }
}
