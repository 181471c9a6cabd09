/*
 * Sheet row for a package shop entry: names, a PackageShopID and PackageShopType, a float price
 * and an integer price_won.
 */
using Lib.RapidSheetData;


[RSDObject]
public class PackageShopData : GameMetaData {
    public string nameK { get; set; }
    public string nameE { get; set; }
    public PackageShopID productId { get; set; }
    public PackageShopType packageShopType { get; set; }
    public float price { get; set; }
    public int price_won { get; set; }
}
