/*
 * Shows one deck hero in a small slot: icon, attribute-and-star frame, star row and a "+level"
 * label, or hides its content for a null deck entry.
 */
using Stores;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleHeroSlot : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private Image thumbImage;
    [SerializeField] private Image frameImage;
    [SerializeField] private Text forcedlevelText;
    [SerializeField] private UIStar star;

    private NTDeck data;
    private HeroMetaData metaData;

    public NTDeck Data
    {
        get
        {
            return data;
        }

        set
        {
            SetData(value);
        }
    }

    private void SetData(NTDeck data)
    {
        if (data == null)
        {
            this.data = null;
            content.SetActive(false);
            return;
        }

        content.SetActive(true);
        this.data = data;

        // Looks up hero metadata by the entry's hid; the icon, frame and stars all come from it.
        metaData = GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(meta => meta.id == data.hid);
        thumbImage.sprite = ImageLoader.LoadHeroIcon(metaData.id);
        thumbImage.SetNativeSize();

        frameImage.sprite = ImageLoader.LoadHeroFrame(metaData.attr, metaData.star);
        frameImage.SetNativeSize();
        star.SetStar(metaData.star);
        // Level 0 shows no label; level 5 shows "+5".
        forcedlevelText.text = this.data.level == 0 ?
            string.Empty : "+" + this.data.level;
    }
}
