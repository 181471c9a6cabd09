/*
 * Shows one reward tier: the rank range and the diamond and battle-point amounts, formatted with
 * "n0" thousands separators.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattleRewardItem : UEListComponent
{
    [SerializeField] private Text rankingText;
    [SerializeField] private Text diaValueText;
    [SerializeField] private Text bpValueText;

    private PvpRewardData data;

    public PvpRewardData Data
    {
        get => data;
        set => SetData(value);
    }

    private void SetData(PvpRewardData data)
    {
        this.data = data;
        // A single-rank tier shows one number; otherwise the text reads "start ~ end", e.g. "11 ~
        // 50".
        if(this.data.start == this.data.end)
        {
            rankingText.text = this.data.start.ToString();
        }
        else
        {
            rankingText.text = this.data.start + " ~ " + this.data.end;
        }
        diaValueText.text = this.data.rewardDia.ToString("n0");
        bpValueText.text = this.data.rewardBp.ToString("n0");
    }
}
