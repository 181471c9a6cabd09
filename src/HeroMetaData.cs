/*
 * Hero row: character stats plus names, star, grade, cost and thirteen skill columns. The skill
 * columns are read in order and paired with the level at the same index of
 * IntValue.HERO_SKILL_LEVEL, so skill25 is index 0 and skill1500 is index 12.
 */
using System.Collections.Generic;
using Lib.RapidSheetData;

[RSDObject]
public class HeroMetaData : CharacterMetaData
{
    public string nameK         { get; set; }
    public string nameE         { get; set; }
    public int    star          { get; set; }
    public int    grade         { get; set; }
    public int    pro           { get; set; }
    public float  respawn       { get; set; }
    public int    costDia       { get; set; }
    public int    costHeroPoint { get; set; }
    public int    show          { get; set; }
    /// <summary>
    /// Adding or reordering skill columns must be matched in HERO_SKILL_LEVEL, which lists one
    /// level per column.
    /// </summary>
    public int    skill25       { get; set; }
    public int    skill50       { get; set; }
    public int    skill100      { get; set; }
    public int    skill200      { get; set; }
    public int    skill300      { get; set; }
    public int    skill500      { get; set; }
    public int    skill700      { get; set; }
    public int    skill900      { get; set; }
    public int    skill1100     { get; set; }
    public int    skill1200     { get; set; }
    public int    skill1300     { get; set; }
    public int    skill1400     { get; set; }
    public int    skill1500     { get; set; }

    /// <summary>
    /// Filled by MetaDataLoader from the non-zero skill columns in column order; not a sheet column.
    /// </summary>
    public List<SkillMetaData> SkillDatas { get; set; }
}
