/*
 * Collects a player name and stores it as the user's name. ShowPopup loads the prefab and calls
 * Show, which starts the open tween and fills the labels with localized text. OnClickEnter passes
 * non-empty input to SaveName. SaveName writes the name into user data, saves it, sets DataLoaded,
 * calls UpdateNetworkUser on the network manager and closes the popup.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class NameInputPop : UEPopup
{
	#region Inspector Variables

	[SerializeField]
	private InputField inputField;

	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text guideText;
	[SerializeField]
	private Text btnText;

	#endregion

	#region Public Methods
	public static UEPopup ShowPopup()
	{
		var pop = GetInstantiateComponent<NameInputPop>("Prefabs/UI/Pop/NameInputPop");
		pop.Show();
		return pop;
	}
	public void Show()
	{
		Show(DEFAULT_TWEEN_DURATION);
		titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TITLE_GUEST_LOGIN);
		guideText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_GUEST_GUIDE);
		btnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
	}
	public void Hide()
	{
		Hide(DEFAULT_TWEEN_DURATION);
	}
	public void OnClickEnter()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);		
		// With empty input nothing is saved and the popup stays open.
		if (!string.IsNullOrEmpty(inputField.text))
		{
			SaveName(inputField.text);
			inputField.text = string.Empty;
		}
	}
	#endregion

	#region Private Methods
	private void SaveName(string name)
	{
		// The name goes into UserData before SaveUserData is called, so the saved record holds the
		// new name.
		GameObjectSingleton<DataManager>.Instance.UserData.userName = name;
		GameObjectSingleton<DataManager>.Instance.SaveUserData();
		GameObjectSingleton<DataManager>.Instance.DataLoaded = true;
		GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(true);
		Hide();
	}
	#endregion
}
