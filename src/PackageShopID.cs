/// <summary>
/// Values are the PackageShop sheet ids; names are the store product ids.
/// </summary>
public enum PackageShopID
{
    speical_package_01 = 3001,
    chest_package_01 = 3002,
    growth_package_01 = 3003,
    growth_package_02 = 3004,
}
