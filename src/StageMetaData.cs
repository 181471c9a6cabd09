/*
 * Sheet row for a stage: its stage number, a float repeat value and eight integer columns, mid_01
 * to mid_08.
 */
using Lib.RapidSheetData;

[RSDObject]
public class StageMetaData : GameMetaData {
	public int   stage      { get; set; }
	public float repeat     { get; set; }
	public int   mid_01     { get; set; }
	public int   mid_02     { get; set; }
	public int   mid_03     { get; set; }
	public int   mid_04     { get; set; }
	public int   mid_05     { get; set; }
	public int   mid_06     { get; set; }
	public int   mid_07     { get; set; }
	public int   mid_08     { get; set; }
}
