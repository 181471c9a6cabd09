/*
 * Holds a saved list of shop heroes, each with a metaId and a buyDia flag that SetMetaData ties to
 * a hero row, together with an endTime for the whole list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShopHero {
    public int metaId;
    public bool buyDia;

    private HeroMetaData metaData;

    public ShopHero() { }

    public HeroMetaData MetaData => metaData;

    public void SetMetaData(HeroMetaData metaData) {
        this.metaData = metaData;
        metaId = metaData.id;
    }
}
[Serializable]
public class ShopHeroList {
    public List<ShopHero> shopHeroes;
    public long endTime;
}
