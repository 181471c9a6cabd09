/*
 * Base of the sheet row classes, giving every row an int id.
 */
using Lib.RapidSheetData;

[RSDObject]
public class GameMetaData
{
    public int id { get; set; }
}
