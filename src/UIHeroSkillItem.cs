/*
 * Renders one skill line: the level number, plus the localized skill name followed by a percentage
 * bonus, coloured by whether the skill is active and doubled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeroSkillItem : MonoBehaviour
{
    #region Exported Variables
    [SerializeField]
    private Color onColor = default;
    [SerializeField]
    private Color disColor = default;
    [SerializeField]
    private Color forcedColor = default;
    [SerializeField]
    private Text levelText = default;
    [SerializeField]
    private Text descText = default;
    #endregion

    #region Public Methods
    /// <summary>
    /// Colour: enabled and doubled use forcedColor, enabled alone uses onColor, and disabled always
    /// uses disColor. The doubled flag also doubles the shown value.
    /// </summary>
    public void SetSkillData(SkillMetaData data, int level, bool enabled, bool doubled)
    {
        this.levelText.text = level.ToString();

        this.descText.text = (GameObjectSingleton<GameManager>.Instance.Language == Language.KR ? data.nameK : data.nameE)
            + " +" + this.GetValueText(data, doubled ? 2 : 1);

        this.levelText.color = enabled ? (doubled ? this.forcedColor : this.onColor) : this.disColor;
        this.descText.color = enabled ? (doubled ? this.forcedColor : this.onColor) : this.disColor;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The first positive stat in this fixed order wins, and later stats are ignored. The value is
    /// scaled to a percentage and rounded, so atk 0.15 doubled gives 30%.
    /// </summary>
    private string GetValueText(SkillMetaData data, float multi)
    {
        if (data.battleGold > 0f)
        {
            return Mathf.RoundToInt(data.battleGold * 100f * multi) + "%";
        }
        else if (data.questGold > 0f)
        {
            return Mathf.RoundToInt(data.questGold * 100f * multi) + "%";
        }
        else if (data.atk > 0f)
        {
            return Mathf.RoundToInt(data.atk * 100f * multi) + "%";
        }
        else if (data.attackRange > 0f)
        {
            return Mathf.RoundToInt(data.attackRange * 100f * multi) + "%";
        }
        else if (data.attackSpeedI > 0f)
        {
            return Mathf.RoundToInt(data.attackSpeedI * 100f * multi) + "%";
        }
        else if (data.def > 0f)
        {
            return Mathf.RoundToInt(data.def * 100f * multi) + "%";
        }
        else if (data.hp > 0f)
        {
            return Mathf.RoundToInt(data.hp * 100f * multi) + "%";
        }
        else if (data.criRate > 0f)
        {
            return Mathf.RoundToInt(data.criRate * 100f * multi) + "%";
        }
        else if (data.critical > 0f)
        {
            return Mathf.RoundToInt(data.critical * 100f * multi) + "%";
        }
        else if (data.moveSpeedI > 0f)
        {
            return Mathf.RoundToInt(data.moveSpeedI * 100f * multi) + "%";
        }

        // When no stat is positive, the text ends as "name +" with no number.
        return string.Empty;
    }
    #endregion
}
