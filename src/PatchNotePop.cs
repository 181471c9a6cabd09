/*
 * Shows a localized guide popup whose body is the dungeon guide message. ShowPopup loads the
 * prefab and calls Show, which starts the open tween and then lets Init fill the title, the body
 * and both button labels. The no-more button turns off the showGuideDungeonEnter setting, saves
 * the settings and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;


#region

using Newtonsoft.Json;

#endregion

public class PatchNotePop : UEPopup
{
	#region Inspector Variables
	[SerializeField]
	Text titleText;
	[SerializeField]
	Text contentText;
	[SerializeField]
	Text buttonNoMoreText;
	[SerializeField]
	Text buttonConfirmText;
	#endregion

	#region Members

	#endregion

	#region Public Methods
	public static void ShowPopup()
	{
		GetInstantiateComponent<PatchNotePop>("Prefabs/UI/Pop/PatchNotePop").Show();
	}
	public void Show()
	{
		Show(DEFAULT_TWEEN_DURATION);
		Init();
	}
	public void Hide()
	{
		Hide(DEFAULT_TWEEN_DURATION);
	}

	public void OnClickNoMore()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		// The flag is cleared before SaveSettingData runs, so the stored settings carry the
		// cleared value.
		GameObjectSingleton<DataManager>.Instance.SettingData.showGuideDungeonEnter = false;
		GameObjectSingleton<DataManager>.Instance.SaveSettingData();
		Hide();
	}
	#endregion

	#region Private Methods
	private void Init()
	{
		titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_GUIDE);
		buttonNoMoreText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NOMORE);
		buttonConfirmText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
		contentText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_GUIDE_DUNGEON);
	}
	#endregion
}
