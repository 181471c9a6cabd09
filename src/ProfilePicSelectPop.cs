/*
 * Lets the player pick a profile hero icon from the heroes in the live hero data. ShowPopup keeps
 * the ProfilePop that opened it. Once the open tween completes, SetData labels the popup,
 * preselects the network user's hid and builds one ProfileThumbItem per distinct metaId. A
 * thumbnail click calls SelectHero, which records the id and redraws every item so only the
 * matching one shows its mark. OnClickChange then applies the choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region

using Newtonsoft.Json;

#endregion

public class ProfilePicSelectPop : UEPopup
{
	#region Inspector Variables
	[SerializeField]
	Text titleText;
	[SerializeField]
	Text confirmBtnText;
	[SerializeField]
	Text cancelBtnText;
	[SerializeField]
	ScrollRect listScrollRect;
	[SerializeField]
	GameObject listItemPrefab;
	#endregion

	#region Members
	UEListContainer listContainer;
	int selectedId;
	ProfilePop profilePop;
	#endregion

	#region Public Methods
	public static void ShowPopup(ProfilePop profilePop)
	{
		GetInstantiateComponent<ProfilePicSelectPop>("Prefabs/UI/Pop/ProfilePicSelectPop").Show(profilePop);
	}
	public void Show(ProfilePop profilePop)
	{
		Show(DEFAULT_TWEEN_DURATION);
		this.profilePop = profilePop;
	}
	public void Hide()
	{
		Hide(DEFAULT_TWEEN_DURATION);
	}
	public void OnClickChange()
	{
		// Confirming the hero already in use just closes the popup, with no network call.
		if(NetworkManager.User.hid != selectedId)
		{
			// The local hid is set before the network update. On failure the callback resets it
			// from NetworkManager.User. In both cases it refreshes the main UI and the owning
			// ProfilePop before closing.
			GameObjectSingleton<DataManager>.Instance.UserData.hid = selectedId;
			GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, (bool success) =>
			{
				if (!success) GameObjectSingleton<DataManager>.Instance.UserData.hid = NetworkManager.User.hid;
				GameObjectSingleton<UIMain>.Instance.Refresh();
				profilePop.Refresh();
				Hide();
			});
		}
		else
		{
			Hide();
		}
	}
	
	public void SelectHero(int hid)
	{
		selectedId = hid;
		listContainer.RefreshAll();
	}

	#endregion
	#region Protected Methods
	protected override void OnCompleteShow()
	{
		base.OnCompleteShow();
		SetData();
	}
	#endregion

	#region Private Methods
	private void SetData()
	{
		titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_PROFILE_EDIT_TITLE);
		confirmBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
		cancelBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_CANCEL);
		selectedId = NetworkManager.User.hid;
		InitList();
		listScrollRect.StopMovement();
		listScrollRect.normalizedPosition = new Vector2(0, 1);
	}
	private void InitList()
	{
		List<int> heroList = new List<int>();
		// Several live heroes can share a metaId, and duplicates are skipped so each appears once.
		// For example, metaIds 3, 3, 7 give the list [3, 7].
		foreach(var data in GameObjectSingleton<DataManager>.Instance.HeroLiveDatas)
		{
			if(heroList.IndexOf(data.metaId) < 0)
			{
				heroList.Add(data.metaId);
			}
		}
		listContainer = listScrollRect.content.gameObject.GetComponent<UEListContainer>();
		if (listContainer == null)
		{
			listContainer = listScrollRect.content.gameObject.AddComponent<UEListContainer>();
		}
		listContainer.ClearList();
		listContainer.InitListData(listItemPrefab, heroList.Count, 5, 40, listScrollRect, (index, item) =>
		{
			((ProfileThumbItem)item).SetData(this, heroList[index], selectedId == heroList[index]);
		});
	}
	#endregion
}
