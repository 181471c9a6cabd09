/*
 * One ranking row: medals for the top three, a formatted rank otherwise, the user's name, an
 * optional label, and one slot per deck hero ordered strongest first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleRankingItem : UEListComponent
{
    [SerializeField] private Text nameText;
    [SerializeField] private Text rankText;
    [SerializeField] private Text meText;
    [SerializeField] private Image medal1;
    [SerializeField] private Image medal2;
    [SerializeField] private Image medal3;

    [SerializeField] private List<UIBattleHeroSlot> deckSlots;

    private NTUser data;

    public NTUser Data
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

    private void SetData(NTUser data)
    {
        gameObject.SetActive(true);
        this.data = data;

        bool my = data.uid.Equals(NetworkManager.User.uid);

        // Medal images are optional, and each shows only for its own rank; the number text is
        // shown only for ranks above 3.
        if (medal1)
            medal1.enabled = this.data.rank == 1;
        if (medal2)
            medal2.enabled = this.data.rank == 2;
        if (medal3)
            medal3.enabled = this.data.rank == 3;
        rankText.enabled = this.data.rank > 3;
        // int.MaxValue is shown as "-". Otherwise n0 adds group separators, e.g. 1234 becomes
        // "1,234" under an English culture.
        rankText.text = data.rank == int.MaxValue ? "-" : data.rank.ToString("n0");


        nameText.text = data.name;
        if (meText)
            meText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_MY_RANK);

        // Sorts the user's deck in place: higher level first, with ties broken by higher star from
        // the hero metadata.
        data.deck.Sort((c1, c2) =>
        {
            if (c1.level == c2.level)
            {
                int c1star = GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(meta => meta.id == c1.hid).star;
                int c2star = GameObjectSingleton<MetaDataLoader>.Instance.HeroMetaDatas.Find(meta => meta.id == c2.hid).star;
                return c2star.CompareTo(c1star);
            }
            else
            {
                return c2.level.CompareTo(c1.level);
            }
        });

        // Slots beyond the deck size get null and hide their content.
        for (var i = 0; i < deckSlots.Count; i++)
        {
            if (i < data.deck.Count)
            {
                deckSlots[i].Data = data.deck[i];
            }
            else
            {
                deckSlots[i].Data = null;
            }
        }
    }
}
