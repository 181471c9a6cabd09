/*
 * Renders one row of the PvP battle history. Setting Data splits the record's users into the local
 * player, matched by uid against NetworkManager.User, and the opponent. It then fills in the
 * opponent's name and deck, the player's rank with a coloured rank change, and the attack or
 * defence side and result labels.
 */
using BEANS;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleRecordItem : UEListComponent
{
    [SerializeField] private Text rankingText;
    [SerializeField] private Text nameText;
    [SerializeField] private Text typeText;
    [SerializeField] private Text resultText;
    [SerializeField] private List<UIBattleHeroSlot> deckSlots;
    [SerializeField] private Color redColor = Color.white;
    [SerializeField] private Color blueColor = Color.white;

    private NTBattleInfo data;
    public NTBattleInfo Data
    {
        get => data;
        set => SetData(value);
    }

    private void SetData(NTBattleInfo data)
    {
        this.data = data;
        // Both lookups expect users to hold the local player and one other entry. If either Find
        // returns null, the field reads below throw.
        NTBattleUser myData = this.data.users.Find(d => d.uid.Equals(NetworkManager.User.uid));
        NTBattleUser userData = this.data.users.Find(d => !d.uid.Equals(NetworkManager.User.uid));
        nameText.text = userData.name;
        rankingText.text = myData.rank.ToString();
        if (this.data.offenseUid.Equals(NetworkManager.User.uid))
        {
            typeText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_OFFENSE);
            typeText.color = redColor;
            if (myData.win)
            {
                // The gap is shown only when the player attacked and won. For example, opponent
                // rank 12 and player rank 5 append a blue "(+7)".
                int rankChange = userData.rank - myData.rank;
                rankingText.text += $"<color=#{ColorUtility.ToHtmlStringRGB(blueColor)}>(+{rankChange})</color>";
            }
        }
        else
        {
            typeText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_DEFENSE);
            typeText.color = blueColor;
            if (userData.win)
            {
                // The gap is shown only when the player defended and lost. For example, my rank 9
                // and opponent rank 4 append a red "(-5)".
                int rankChange = myData.rank - userData.rank;
                rankingText.text += $"<color=#{ColorUtility.ToHtmlStringRGB(redColor)}>(-{rankChange})</color>";
            }
        }
        if (myData.win)
        {
            resultText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_VICTORY);
            resultText.color = blueColor;
        }
        else
        {
            resultText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.BATTLE_DEFEAT);
            resultText.color = redColor;
        }
        // Slots past the opponent's deck size get null, so a reused row keeps no heroes from an
        // earlier record.
        for (int i = 0; i < deckSlots.Count; i++)
        {
            if (i < userData.deck.Count)
            {
                deckSlots[i].Data = userData.deck[i];
            }
            else
            {
                deckSlots[i].Data = null;
            }
        }
    }
}
