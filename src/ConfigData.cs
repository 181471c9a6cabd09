/*
 * Sheet row that maps a string key to a single float setting.
 */
using Lib.RapidSheetData;

[RSDObject]
public class ConfigData : GameMetaData {
	public string key { get; set; }
	public float  value { get; set; }
}
