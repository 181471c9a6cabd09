/*
 * Character stat columns. Boss.Init copies every public property of this type, the inherited id
 * included, from a boss row into a monster row, so columns added here carry over too.
 */
using Lib.RapidSheetData;

[RSDObject]
public class CharacterMetaData : GameMetaData
{
    public double      atk         { get; set; }
    public double      hp          { get; set; }
    public double      def         { get; set; }
    public float       criRate     { get; set; }
    public float       critical    { get; set; }
    public float       upgradeRate { get; set; }
    public float       move        { get; set; }
    public float       range       { get; set; }
    public float       atkSpeed    { get; set; }
    public ATKType     type        { get; set; }
    public Attr        attr        { get; set; }
    public SpecialType sType       { get; set; }
}
