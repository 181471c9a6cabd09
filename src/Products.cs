/*
 * Holds store product id strings as static fields: the normal diamond packs, the e_ 2x diamond
 * packs and one-off packages. Ids are matched as exact strings, so their spelling must stay as
 * written.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class Products
{
    public static string diamonds_099 = "n_diamonds_0.99";
    public static string diamonds_449 = "n_diamonds_4.49";
    public static string diamonds_999 = "n_diamonds_9.99";
    public static string diamonds_1999 = "n_diamonds_19.99";
    public static string diamonds_3999 = "n_diamonds_39.99";
    public static string diamonds_8999 = "n_diamonds_89.99";

    /// <summary>
    /// The e_ fields hold the 2x variants of the diamond packs.
    /// </summary>
    public static string e_diamonds_099 = "e_2x_diamonds_0.99";
    public static string e_diamonds_449 = "e_2x_diamonds_4.49";
    public static string e_diamonds_999 = "e_2x_diamonds_9.99";
    public static string e_diamonds_1999 = "e_2x_diamonds_79.99";
    public static string e_diamonds_3999 = "e_2x_diamonds_39.99";
    public static string e_diamonds_8999 = "e_2x_diamonds_89.99";

    /// <summary>
    /// Package ids carry no price suffix and are used verbatim.
    /// </summary>
    public static string speical_package_01 = "speical_package_01";
    public static string chest_package_01 = "chest_package_01";
    public static string growth_package_01 = "growth_package_01";
    public static string growth_package_02 = "growth_package_02";
}
