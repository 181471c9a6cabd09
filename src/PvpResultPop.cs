/*
 * Shows the outcome of a PvP battle from an NTBattleInfo, treating the offense user as the local
 * player. ShowPopup calls HideAll when HasPopup is set, then loads the prefab and calls Show. Show
 * stores the info, reads the offense user's win flag and lets Init fill both player panels. It
 * then activates the victory effect on a win and plays the win or defeat sound. On a victory Init
 * starts the Swap coroutine, which OnClickExit stops before closing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

#region

using Newtonsoft.Json;

#endregion

public class PvpResultPop : UEPopup
{
	#region Inspector Variables
	[SerializeField]
	SkeletonGraphic clearSpine;
	[SerializeField]
	SkeletonGraphic defeatSpine;
	[SerializeField]
	STweenAlpha clearContent;
	[SerializeField]
	STweenAlpha defeatContent;
	[SerializeField]
	GameObject clearFx;
	[SerializeField]
	STweenPositionY myInfoTweenPosY;
	[SerializeField]
	STweenPositionY oppInfoTweenPosY;

	[SerializeField]
	Image myThumbImage;
	[SerializeField]
	Text myLevelText;
	[SerializeField]
	Text myNameText;
	[SerializeField]
	Text myRankText;
	[SerializeField]
	Image oppThumbImage;
	[SerializeField]
	Text oppLevelText;
	[SerializeField]
	Text oppNameText;
	[SerializeField]
	Text oppRankText;

	[SerializeField]
	Text rewardText;
	#endregion

	#region Members
	NTBattleInfo info;
	private bool isVictory;
	#endregion

	#region Public Methods
	public static void ShowPopup(NTBattleInfo info)
	{
		if(HasPopup)
		{
			HideAll();
		}
		GetInstantiateComponent<PvpResultPop>("Prefabs/UI/Pop/PvpResultPop").Show(info);
	}
	public void Show(NTBattleInfo info)
	{
		Show(DEFAULT_TWEEN_DURATION);
		this.info = info;
		// info.users must hold an entry whose uid equals offenseUid. List.Find returns null
		// otherwise, and reading win then throws.
		isVictory = info.users.Find(user => user.uid.Equals(info.offenseUid)).win;
		Init();

		if (isVictory)
		{
			clearFx.SetActive(true);
		}
		AudioManager.PlaySFX(isVictory ? SFX_UI.ui_win : SFX_UI.ui_defeat);
	}

	public void Hide()
	{
		Hide(DEFAULT_TWEEN_DURATION);
	
	}
	public void OnClickExit()
	{
		// Stopping coroutines first keeps Swap from writing rank text while the popup closes.
		StopAllCoroutines();
		AudioManager.PlaySFX(SFX_UI.button_click);
		Hide();
	}
	#endregion

	#region Private Methods
	private void Init()
	{
		clearSpine.enabled = isVictory;
		defeatSpine.enabled = !isVictory;

		var myUser = info.users.Find(user => user.uid.Equals(info.offenseUid));
		myThumbImage.sprite = ImageLoader.LoadHeroIcon(myUser.hid);
		myThumbImage.SetNativeSize();
		myLevelText.text = myUser.level.ToString();
		myNameText.text = myUser.name;
		var oppUser = info.users.Find(user => user.uid.Equals(info.defenceUid));
		oppThumbImage.sprite = ImageLoader.LoadHeroIcon(oppUser.hid);
		oppThumbImage.SetNativeSize();
		oppLevelText.text = oppUser.level.ToString();
		oppNameText.text = oppUser.name;

		
		if (isVictory)
		{
			clearContent.Begin(0, 1, SimpleTweenerEx.EasingType.LinearEasing);
			// On a victory each rank text first shows the other player's rank. Swap later writes
			// each player's own rank mid-tween, so the ranks appear to trade places as the panels
			// move.
			myRankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), oppUser.rank.ToString("n0"));
			oppRankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), myUser.rank.ToString("n0"));
			
			// The reward is the config value for the outcome with "n0" grouping and a leading
			// plus, for example 1500 shows "+1,500" under an English culture.
			rewardText.text = "+" + GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.pvp_victory_point).value.ToString("n0");

			StartCoroutine(Swap(myUser, oppUser));
		}
		else
		{
			defeatContent.Begin(0, 1, SimpleTweenerEx.EasingType.LinearEasing);
			myRankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), myUser.rank.ToString("n0"));
			oppRankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), oppUser.rank.ToString("n0"));
			
			rewardText.text = "+" + GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.pvp_defeat_point).value.ToString("n0");
		}
		
	}
	/// <summary>
	/// Both panel tweens begin one second after start, and the rank texts change after half of
	/// myInfoTweenPosY's duration. For example, a 0.6 s tween switches them 1.3 s after Init. Only
	/// myInfoTweenPosY's duration sets this delay.
	/// </summary>
	IEnumerator Swap(NTBattleUser myUser, NTBattleUser oppUser)
	{
		yield return new WaitForSeconds(1);
		myInfoTweenPosY.Begin();
		oppInfoTweenPosY.Begin();
		yield return new WaitForSeconds(myInfoTweenPosY.Duration / 2);
		myRankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), myUser.rank.ToString("n0"));
		oppRankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), oppUser.rank.ToString("n0"));
	}
	#endregion
}
