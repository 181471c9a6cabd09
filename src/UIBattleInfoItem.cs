/*
 * One row of the battle damage board: hero icon, frame, stars, localized name, a "+level" label,
 * and a gauge of this hero's damage relative to its team's top damage.
 */
using Stores;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleInfoItem : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private Image thumbImage;
    [SerializeField] private Image frameImage;
    [SerializeField] private Image gageImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Text forcedlevelText;
    [SerializeField] private Text percentText;
    [SerializeField] private UIStar star;

    private BattleInfo data;

    public BattleInfo Data
    {
        get
        {
            return data;
        }

        set
        {
            UpdateData(value);
        }
    }

    private void UpdateData(BattleInfo data)
    {
        this.data = data;

        // A null entry hides the row and leaves the previous images and texts in place.
        content.SetActive(this.data != null);

        if (this.data != null)
        {
            thumbImage.sprite = ImageLoader.LoadHeroIcon(this.data.cid);
            thumbImage.SetNativeSize();

            frameImage.sprite = ImageLoader.LoadHeroFrame(this.data.MetaData.attr, this.data.MetaData.star);
            frameImage.SetNativeSize();

            star.SetStar(this.data.MetaData.star);

            nameText.text = GameObjectSingleton<GameManager>.Instance.Language == Language.KR ?
                this.data.MetaData.nameK : this.data.MetaData.nameE;

            forcedlevelText.text = this.data.forcedLevel == 0 ?
                string.Empty : "+" + this.data.forcedLevel;

            // The gauge is accAtkDamage divided by topAtkDamage, e.g. 250 of 1000 fills 0.25 and
            // the team's top hitter fills 1. A top of 0 or less leaves it at 0, which also avoids
            // dividing by zero.
            float ratio = 0f;
            if (this.data.topAtkDamage > 0)
            {
                ratio = (float)(this.data.accAtkDamage / this.data.topAtkDamage);
            }
            gageImage.fillAmount = ratio;
            percentText.text = data.accAtkDamage.ToString(1);
        }
    }
}
