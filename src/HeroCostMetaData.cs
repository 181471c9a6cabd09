/*
 * Hero cost row from the sheet library: seven columns after the inherited id, each set through a
 * public property.
 */
using Lib.RapidSheetData;

[RSDObject]
public class HeroCostMetaData : GameMetaData
{
    public int    maxLevel        { get; set; }
    public double sLvPrice        { get; set; }
    public float  incresePrice    { get; set; }
    public long   sHep            { get; set; }
    public float  increaseHep     { get; set; }
    public int    costAdvancement { get; set; }
    public int    heroAmount      { get; set; }
}
