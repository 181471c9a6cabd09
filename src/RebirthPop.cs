/*
 * Shows the rebirth offer. On opening, it totals the treasure bonus rates and works out key and
 * hero point rewards from the current stage, keeping them in fields. Either button runs
 * ProgressRebirth; the paid button first spends diamonds and doubles the reward. That coroutine
 * fades a white overlay in, grants the rewards, calls DataManager.Rebirth, fades the overlay out
 * and grants a one-time first rebirth bonus. It then hides the popup and, outside the editor,
 * starts a cloud save.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RebirthPop : UEPopup
{
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text desc1Text;

	[SerializeField]
	private Text desc2Text;

	[SerializeField]
	private Text guideText;
	[SerializeField]
	private Text rewardTitleText;
	[SerializeField]
	private Text doubleBtnText;
	[SerializeField]
	private Text btnText;
	[SerializeField]
	private Text keyRewardText;
	[SerializeField]
	private Text heroPRewardText;
	[SerializeField]
	private Text guideHeroPText;
	[SerializeField]
	private Text guideKeyText;

	[SerializeField]
	private CanvasGroup white;

	/// <summary>
	/// Reward amounts are set by Show and read by ProgressRebirth, so Show must run before either
	/// button is pressed.
	/// </summary>
	private int key;
	private int bonusKey;
	private long heroP;
	private long heroPBonus;

	public static void ShowPopup()
	{
		UEPopup.GetInstantiateComponent<RebirthPop>("Prefabs/UI/Pop/RebirthPop").Show();
	}

	public void Show()
	{
		base.Show(UEPopup.DEFAULT_TWEEN_DURATION, true);

		// Sums each treasure's RebirthKey and RebirthPoint rates into fractions added on top of
		// the base rewards; with no treasures both stay zero and there is no bonus.
		float keyGaugeRate = 0f;
		float heroPGaugeRate = 0f;
		foreach(TreasureLiveData treasureLiveData in GameObjectSingleton<DataManager>.Instance.TreasureLiveDatas)
		{
			keyGaugeRate += treasureLiveData.RebirthKey;
			heroPGaugeRate += treasureLiveData.RebirthPoint;
		}
		// Base keys are the stage divided by the rebirth_key config value, truncated. For example,
		// stage 250 with a value of 10 gives 25 keys, and a key rate of 0.2 then gives bonusKey 5.
		key = (int)(GameObjectSingleton<DataManager>.Instance.UserData.stage / GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.rebirth_key).value);
		bonusKey = (int)(key * keyGaugeRate);
		heroP = (long)(GameObjectSingleton<DataManager>.Instance.UserData.stage * GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.rebirth_hep).value);

		// The hero point bonus also grows by 1% per 50 stages. Stage 250 gives 0.05, so heroP 2500
		// with a treasure rate of 0.1 earns 2500 × 0.15 = 375 bonus points.
		float bonusHeroPRate = (GameObjectSingleton<DataManager>.Instance.UserData.stage / 50f) * 0.01f;
		heroPBonus = (long)(heroP * (heroPGaugeRate + bonusHeroPRate));

		keyRewardText.text = $"{key}(+{bonusKey})";
		heroPRewardText.text = $"{heroP}(+{heroPBonus})";

		titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_REBIRTH_TITLE);
		desc1Text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_REBIRTH_GUIDE_01);
		desc2Text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_REBIRTH_GUIDE_02);
		guideText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DATA_SAVE_REBIRTH);
		rewardTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_REBIRTH_REWARD);
		doubleBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_REBIRTH_DOUBLE);
		btnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_REBIRTH_REBIRTH);
		guideHeroPText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_REBIRTH_REWARDS_HP_GUIDE2);
		guideKeyText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_REBIRTH_REWARDS_KEY_GUIDE);
	}

	public void Hide()
	{
		base.Hide(UEPopup.DEFAULT_TWEEN_DURATION, true);
	}
	public void OnClickRebirthButton()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		StartCoroutine(ProgressRebirth());
	}

	public void OnClickDoubleButton()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		// The balance is checked first so that a shortfall leads to the shop offer; the rebirth
		// starts only if PurchaseUsingDia reports success.
		if (Price.REBIRTH_DOUBLE <= GameObjectSingleton<DataManager>.Instance.UserData.dia)
		{
			if (GameObjectSingleton<DataManager>.Instance.PurchaseUsingDia(Price.REBIRTH_DOUBLE))
			{
				StartCoroutine(ProgressRebirth(true));
				AnalyticsManager.UseDia(Price.REBIRTH_DOUBLE, AnalyticsManager.DIA_CAT_USE.REBIRTH_DOUBLE);
			}
		}
		else
		{
			string titleStr = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
			string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COMMON_RACK_DIA);
			string btn1Str = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
			string btn2Str = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
			MessagePop.ShowPopup(titleStr, message, btn1Str, delegate {
				GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
				UIShopContent.Instance.ShowDiaTab();
			}, btn2Str, null);
		}
	}
	private IEnumerator ProgressRebirth(bool isDouble = false)
	{
		AudioManager.PlaySFX(SFX_UI.sfx_rebirth);


		// These funnel events use the count before it is incremented below: 0 marks the first
		// rebirth and 1 the second, and later rebirths send none.
		if (GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount == 0)
		{
			GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.rebirth);
		}
		else if (GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount == 1)
		{
			GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.rebirth2);
		}

		GameObjectSingleton<GameSocialManager>.Instance.ReportStage(GameObjectSingleton<DataManager>.Instance.UserData.stage);

		white.blocksRaycasts = true;

		const float duration = 0.4f;
		float acc = 0;

		// Each frame adds the total elapsed time divided by 0.4, so the step keeps growing. With
		// 0.1 s frames it adds 0.25, 0.5 and then 0.75, reaching full white on the third frame.
		while(white.alpha < 1f)
		{
			acc += Time.unscaledDeltaTime;
			white.alpha += acc / duration;
			yield return null;
		}

		yield return new WaitForSecondsRealtime(1f);

		// popBody and darkBackground come from UEPopup; hiding them while the screen is white
		// keeps them from reappearing as the overlay fades.
		popBody.gameObject.SetActive(false);
		darkBackground.gameObject.SetActive(false);

		float multi = isDouble ? 2f : 1f;

		// Grants (base + bonus) × multiplier, truncated; for example, 25 + 5 keys doubled gives
		// 60.
		GameObjectSingleton<DataManager>.Instance.UserData.AddHeroPoint((long)((heroP + heroPBonus) * multi));
		GameObjectSingleton<DataManager>.Instance.UserData.AddKey((int)((key + bonusKey) * multi));
		// Level and maxStage are raised from the current stage before DataManager.Rebirth is
		// called. The count is incremented here, so every check after this point sees the new
		// count.
		GameObjectSingleton<DataManager>.Instance.UserData.level = Mathf.Max(GameObjectSingleton<DataManager>.Instance.UserData.level, GameObjectSingleton<DataManager>.Instance.UserData.stage / 10);
		GameObjectSingleton<DataManager>.Instance.UserData.maxStage = Mathf.Max(GameObjectSingleton<DataManager>.Instance.UserData.maxStage, GameObjectSingleton<DataManager>.Instance.UserData.stage);
		GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount++;
		GameObjectSingleton<MissionManager>.Instance.Rebirth();

		AnalyticsManager.Rebirth((int)((key + bonusKey) * multi), (long)((heroP + heroPBonus) * multi), isDouble);

		GameObjectSingleton<DataManager>.Instance.Rebirth();

		GameObjectSingleton<GameManager>.Instance.PlayTheme();
		GameObjectSingleton<UIMain>.Instance.UpdateSpecialOrder();

		// Fades out by one alpha unit per real second, so about one second from full white.
		while (white.alpha > 0f)
		{
			white.alpha -= Time.unscaledDeltaTime;
			yield return null;
		}

		// After the increment, a count of 1 means this was the first rebirth, so the
		// first_rebirth_reward diamonds are granted once and saved at once.
		if(GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount == 1)
		{
			string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_FIRST_REBIRTH_REWARD);
			string button = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
			string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
			ImageMessagePop.ShowPopup(ImageMessagePopType.DIA_M, title, content, button);

			GameObjectSingleton<DataManager>.Instance.UserData.AddDia((int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.first_rebirth_reward).value);
			GameObjectSingleton<DataManager>.Instance.SaveUserData();

			AnalyticsManager.GetDia((int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.first_rebirth_reward).value, AnalyticsManager.DIA_CAT_FREE.FIRST_REBIRTH_REWARD);
			AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
		}

		if (Application.isEditor)
		{
			Hide();
		}
		else
		{
			SaveData();
		}		
	}

	/// <summary>
	/// The review prompt waits for the cloud save callback and runs whatever the save result. The
	/// network user update starts right away without waiting.
	/// </summary>
	private void SaveData()
	{
		Hide();
		GameObjectSingleton<DataManager>.Instance.SaveDataToCloud(true, (bool success) => {

			// Asks for a review after the second rebirth and after every fifth one (5, 10, 15…),
			// but only while askRewview is still set. Accepting clears the flag and saves it;
			// declining leaves it set.
			if (GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount == 2 ||
			GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount % 5 == 0)
			{
				if (GameObjectSingleton<DataManager>.Instance.UserData.askRewview)
				{
					string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_ASK_REVIEW);
					string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
					string button1 = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
					string button2 = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);

					MessagePop.ShowPopup(title, content, button1, () => {
						Application.OpenURL($"market://details?id=com.dorteria.wonderheros");
						GameObjectSingleton<DataManager>.Instance.UserData.askRewview = false;
						GameObjectSingleton<DataManager>.Instance.SaveUserData();
					}, button2);
				}
			}
		});

		GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(false, (bool updated) => { });
	}
}
