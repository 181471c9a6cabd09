/// <summary>
/// The PackageShop sheet's packageShopType column; no member is read by name.
/// </summary>
public enum PackageShopType
{
}
