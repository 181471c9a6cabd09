/*
 * Sheet row for a DiaShop item: names, original, summed and event amounts, a currency price with
 * sale and bonus values, and a store product id string.
 */
using Lib.RapidSheetData;
using UnityEngine;


[RSDObject]
public class DiaShopData : GameMetaData {
    public string nameK { get; set; }
    public string nameE { get; set; }
    public int originalAmount { get; set; }
    public int sumAmount { get; set; }
    public int eventAmount { get; set; }
    public Currency currency { get; set; }
    public int price { get; set; }
    public float sale { get; set; }
    public int bonus { get; set; }
    public string productId { get; set; }
}
