/*
 * Casts one tower skill on click and shows its cooldown. Start waits for GameManager's data load,
 * then picks the live skill data whose metaId matches TowerSkill; until then, clicks and Update do
 * nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UISkillButton : MonoBehaviour
{
    public TowerSkill TowerSkill;

    [SerializeField] private Image gageImage;
    [SerializeField] private Text coolTimeText;

    private TowerSkillLiveData liveData;

    public TowerSkillLiveData LiveData
    {
        get
        {
            return liveData;
        }
        set
        {
            liveData = value;
        }
    }

    public void OnClickSkill()
    {
        // No cast while the cooldown is still running.
        if (liveData == null || liveData.currentCoolTime > 0)
            return;

        GameObjectSingleton<GameManager>.Instance.CastTowerSkill(liveData);
    }

    protected IEnumerator Start()
    {
        yield return new WaitUntil(() => { return GameObjectSingleton<GameManager>.Instance.DataLoaded == true; });

        liveData = GameObjectSingleton<DataManager>.Instance.TowerSkillLiveDatas.Find(s => s.metaId == (int)TowerSkill);
    }

    protected void Update()
    {
        if (liveData != null)
        {
            coolTimeText.text = liveData.currentCoolTime > 0 ? liveData.currentCoolTime.ToString("n0") : string.Empty;
            gageImage.enabled = liveData.currentCoolTime > 0;
            // The fill is remaining over total cooldown. For example, 3 of 10 seconds gives 0.3,
            // and the text reads "3".
            gageImage.fillAmount = liveData.currentCoolTime / liveData.coolTime;
        }
    }
}
