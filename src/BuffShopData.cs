/*
 * Sheet row for a buff shop item: names in nameK and nameE, a currency and price, and game speed
 * and gold multipliers that last for a duration.
 */
using Lib.RapidSheetData;


[RSDObject]
public class BuffShopData : GameMetaData {
    public string nameK { get; set; }
    public string nameE { get; set; }
    public Currency currency { get; set; }
    public int price { get; set; }
    public float gameSpeed { get; set; }
    public float goldMultiplier { get; set; }
    public float duration { get; set; }
}
