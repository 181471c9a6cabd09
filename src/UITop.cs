/*
 * Drives the top bar of the main game screen. It shows the title and stage text, the mode-specific
 * widgets, the rebirth buttons, rank, buff countdowns and promotion buttons, and opens the popups
 * behind its buttons. Callers push changes through the SetStageInfo, SetPvpInfo and SetDungeonTime
 * variants. Each of these ends in UpdateMode, which reads the current play mode from GameManager
 * and turns the theme, dungeon and PvP widgets on or off to match. Update polls DataManager and
 * GameManager every frame to refresh the speed-buff and gold-buff timers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITop : MonoBehaviour
{
	[SerializeField] UIChest chestNormal = null;
	[SerializeField] UIChest chestUpgraded = null;
	[SerializeField] UIDailyMission dailyMission = null;
	[SerializeField] UITimeReward timeReward = null;

	[SerializeField] Text userLevelText = null;
	[SerializeField] Image thumbImage = null;
	[SerializeField] Text titleText = null;
	[SerializeField] Text stageText = null;
	[SerializeField] GameObject themeModeObj = null;
	[SerializeField] GameObject dungeonModeObj = null;
	[SerializeField] GameObject pvpModeObj = null;

	[SerializeField] GameObject rebirthObj = null;
	[SerializeField] GameObject rebirthOffObj = null;
	[SerializeField] GameObject buff2x = null;
	[SerializeField] GameObject buff3x = null;
	[SerializeField] GameObject buffCoin = null;
	[SerializeField] Text buff2xText = null;
	[SerializeField] Text buff3xText = null;
	[SerializeField] Text buffCoinText = null;

	[SerializeField] Text rankText = null;

	[SerializeField] Text dungeonAutoText = null;
	[SerializeField] UESwitchButton dungeonAutoButton = null;

	[SerializeField] List<UISkillButton> towerSkillBtns = null;

	[SerializeField] Image rebirthBtnOffImage = null;
	[SerializeField] Image rebirthBtnOnImage = null;
	[SerializeField] Sprite rebirthBtnOffSpriteKR = null;
	[SerializeField] Sprite rebirthBtnOffSpriteEN = null;
	[SerializeField] Sprite rebirthBtnOnSpriteKR = null;
	[SerializeField] Sprite rebirthBtnOnSpriteEN = null;

	[SerializeField] Text firstRebirthText = null;
	[SerializeField] GameObject firstRebirthObj = null;

	[SerializeField] GameObject cpcObj = null;
	[SerializeField] GameObject speicalObj = null;

	public void UpdateLocalizeText()
	{
		UpdateRankingData();

		dungeonAutoText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_DUNGEON_AUTO);

		// Korean and English rebirth buttons use separate sprites; SetNativeSize resizes each
		// Image to the sprite it just received.
		if (GameObjectSingleton<GameManager>.Instance.Language == Language.KR)
		{
			rebirthBtnOffImage.sprite = rebirthBtnOffSpriteKR;
			rebirthBtnOffImage.SetNativeSize();
			rebirthBtnOnImage.sprite = rebirthBtnOnSpriteKR;
			rebirthBtnOnImage.SetNativeSize();
		}
		else
		{
			rebirthBtnOffImage.sprite = rebirthBtnOffSpriteEN;
			rebirthBtnOffImage.SetNativeSize();
			rebirthBtnOnImage.sprite = rebirthBtnOnSpriteEN;
			rebirthBtnOnImage.SetNativeSize();
		}

		dailyMission.UpdateLocalizeText();

		firstRebirthText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_FIRST_REBIRTH_REWARD);
	}

	public void SetStageInfo(int themeNo, int stage)
	{
		// Only themes 0 to 3 have titles; any other themeNo leaves the previous title text in
		// place.
		switch (themeNo)
		{
			case 0: titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.GAME_THEME_01); break;
			case 1: titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.GAME_THEME_02); break;
			case 2: titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.GAME_THEME_03); break;
			case 3: titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.GAME_THEME_04); break;
		}

		stageText.color = Color.white;
		stageText.text = "STAGE - " + stage;

		UpdateMode();

		// These checks read the saved UserData.stage, not the stage argument. The rebirth guide
		// pops up only on the exact stage equal to the rebirth_level config, and only before the
		// first rebirth.
		if (GameObjectSingleton<DataManager>.Instance.UserData.stage == (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.rebirth_level).value && GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount == 0)
		{
			GuideRebirthPop.ShowPopup();
		}

		// The rank is refreshed only on every 30th stage, such as 30 or 60, to limit leaderboard
		// requests.
		if (GameObjectSingleton<DataManager>.Instance.UserData.stage % 30 == 0)
		{
			UpdateRankingData();
		}

		timeReward.Show();
	}

	public void SetStageInfo(string title, int lv)
	{
		titleText.text = title + " - " + lv;
		stageText.text = string.Empty;

		UpdateMode();

		timeReward.Show();
	}

	public void SetPvpInfo()
	{
		titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.GAME_THEME_BATTLE);
		stageText.text = string.Empty;

		UpdateMode();

		timeReward.Hide();
	}

	public void SetDungeonTime(int leftSec)
	{
		// For 125 seconds left, min is 2 and sec is 5, which gives "02:05"; the text turns red
		// below 10 seconds.
		int min = leftSec / 60;
		int sec = leftSec % 60;

		stageText.text = min.ToString("00") + ":" + sec.ToString("00");
		stageText.color = leftSec < 10 ? Color.red : Color.white;

		UpdateMode();
	}

	public void UpdateMode()
	{
		themeModeObj.SetActive(GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.THEME);
		dungeonModeObj.SetActive(GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.DUNGEON);
		pvpModeObj.SetActive(GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.PVP);

		dailyMission.gameObject.SetActive(GameObjectSingleton<GameManager>.Instance.CurrentPlayMode != PlayMode.PVP);
		foreach (UISkillButton skillBtn in towerSkillBtns)
		{
			skillBtn.gameObject.SetActive(GameObjectSingleton<GameManager>.Instance.CurrentPlayMode != PlayMode.PVP);
		}

		// In theme mode exactly one of the two rebirth buttons is visible. With rebirth_level 100,
		// stage 99 shows the off button and stage 100 shows the active one.
		if (GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.THEME)
		{
			rebirthObj.SetActive((GameObjectSingleton<DataManager>.Instance.UserData.stage >= (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.rebirth_level).value));
			rebirthOffObj.SetActive((GameObjectSingleton<DataManager>.Instance.UserData.stage < (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.rebirth_level).value));

			firstRebirthObj.SetActive(GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount == 0);
			firstRebirthText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_FIRST_REBIRTH_REWARD);
		}
		else if (GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.DUNGEON)
		{
			rebirthObj.SetActive(false);
			rebirthOffObj.SetActive(false);
			firstRebirthObj.SetActive(false);

			// Keeps the auto toggle in step with GameManager's flag, which OnClickDungeonAutoOnOff
			// and the dungeon-exit confirmation both change.
			dungeonAutoButton.SetOnOff(GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay);
		}
		else if (GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.PVP)
		{
			rebirthObj.SetActive(false);
			rebirthOffObj.SetActive(false);
			firstRebirthObj.SetActive(false);
		}
	}

	public void OnClickMailBox()
	{

	}

	public void OnClickRanking()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		GameObjectSingleton<GameSocialManager>.Instance.ShowLeaderBoard();
	}

	public void OnClickLoginReward()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		LoginRewardPop.ShowPopup();
	}

	public void OnClickSetting()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		SettingPop.ShowPopup();
	}

	public void OnClickDungeonBack()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		if (GameObjectSingleton<GameManager>.Instance.CurrentPlayMode == PlayMode.DUNGEON)
		{
			string titleMsg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
			string bodyMsg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_BACK_DUNGEON);
			string okMsg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
			string cancelMsg = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);

			MessagePop.ShowPopup(titleMsg, bodyMsg, okMsg,
			() =>
			{
				// Runs only if the player confirms. Leaving the dungeon also turns auto play off,
				// so it is not still on at the next dungeon entry.
				GameObjectSingleton<GameManager>.Instance.PlayTheme();
				GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
			}, cancelMsg, null);
		}
	}

	public void OnClickRebirth()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		// Below the rebirth stage the button opens the guide popup instead of the rebirth popup.
		if (GameObjectSingleton<DataManager>.Instance.UserData.stage < (int)GameObjectSingleton<MetaDataLoader>.Instance.GetConfigValue(ConfigKey.rebirth_level).value)
		{
			GuideRebirthPop.ShowPopup();
		}
		else
		{
			RebirthPop.ShowPopup();
		}
	}

	public void OnClickAttributeGuide()
	{
		GuideAttributePop.ShowPopup();
	}

	public void UpdateUserData()
	{
		userLevelText.text = GameObjectSingleton<DataManager>.Instance.UserData.level.ToString();
		// The hero icon is updated only while a network user is present; otherwise the previous
		// thumbnail stays.
		if (NetworkManager.User != null)
		{
			thumbImage.sprite = ImageLoader.LoadHeroIcon(NetworkManager.User.hid);
			thumbImage.SetNativeSize();
		}
	}

	public void UpdateRankingData()
	{
		// The ranking request is skipped in the editor and when the device has no network, which
		// leaves rankText unchanged.
		if (Application.isEditor)
		{
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}

		GameObjectSingleton<GameSocialManager>.Instance.LoadRanking("YOUR_LEADERBOARD_ID", (ranking) =>
		{
			// A rank of 0 or less is treated as having no rank, so the label is cleared.
			if (ranking > 0)
			{
				rankText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TOP_RANKING), ranking);
			}
			else
			{
				rankText.text = string.Empty;
			}
		});
	}

	public void OnClickDungeonAutoOnOff(bool on)
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = on;
		if (on)
		{
			ToastPop.ShowPopup(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DUNGEON_AUTO_START), ToastPop.Duration.NORMAL);
		}
	}

	public void OnClickCPC()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		CPCPopup.ShowPopup(CPCType.WONDERSTONE);
	}

	public void UpdateCPC()
	{
		// The promotion button shows only while the cross promotion is on and WONDERSTONE is not
		// yet in the user's clicked list.
		cpcObj.SetActive(GameObjectSingleton<DataManager>.Instance.IsOnCrossPromotion && GameObjectSingleton<DataManager>.Instance.UserData.cpcClickList.IndexOf((int)CPCType.WONDERSTONE) < 0);
	}

	public void OnClickGoldBuff()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		ToastPop.ShowPopup(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_COIN_DOUBLE_BUFF), ToastPop.Duration.NORMAL);
	}

	public void Refresh()
	{
		timeReward.Init();
		UpdateCPC();
	}

	public void ShowChest()
	{
		// Only one chest can show at a time; the upgraded chest is used once chestUpgrade has been
		// purchased.
		if (chestNormal.IsShowing || chestUpgraded.IsShowing)
		{
			return;
		}

		if (GameObjectSingleton<DataManager>.Instance.UserData.chestUpgrade.purchased)
		{
			chestUpgraded.Show();
		}
		else
		{
			chestNormal.Show();
		}
	}

	public void OnClickProfile()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		ProfilePop.ShowPopup();
	}

	public void UpdateSpecialOrder()
	{
		// This changes the special-order button only on odd rebirth counts; on even counts its
		// visibility stays as it was.
		if (GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount % 2 != 0)
		{
			speicalObj.SetActive(!GameObjectSingleton<DataManager>.Instance.UserData.speicalOrder1.purchased);
		}
	}

	public void OnClickSpecialOrder()
	{
		GameObjectSingleton<UITabContents>.Instance.ForceOpenTab(Tab.SHOP);
		UIShopContent.Instance.ShowPackageTab();
		speicalObj.SetActive(false);
	}

	protected void Start()
	{
		dungeonAutoButton.SetOnOff(GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay);

		timeReward.Init();

		UpdateCPC();
	}

	protected void Update()
	{
		if (GameObjectSingleton<DataManager>.Instance.SpeedBuffData.finishTime > 0)
		{
			buff2x.SetActive(GameObjectSingleton<DataManager>.Instance.SpeedBuffData.speed == 2);
			buff3x.SetActive(GameObjectSingleton<DataManager>.Instance.SpeedBuffData.speed == 3);

			// The countdown is the difference between the stored finish ticks and now.
			// TotalMinutes is cast to int, so 75 minutes 5 seconds shows as "75:05" rather than
			// wrapping into hours.
			TimeSpan timeSpan = TimeSpan.FromTicks(GameObjectSingleton<DataManager>.Instance.SpeedBuffData.finishTime - GameManager.Now.Ticks);
			buff2xText.text = ((int)timeSpan.TotalMinutes).ToString("00") + ":" + timeSpan.Seconds.ToString("00");
			buff3xText.text = buff2xText.text;
		}
		else
		{
			buff2x.SetActive(false);
			buff3x.SetActive(false);
		}

		if (GameObjectSingleton<GameManager>.Instance.IsGoldBuffTime)
		{
			buffCoin.SetActive(true);

			// Gold-buff windows end at 13:59:59, 19:59:59 and 23:59:59. At 12:30:00 the remaining
			// time is 89 minutes 59 seconds, shown as "89:59". At any other hour the label keeps
			// its last text while the buff icon stays on.
			if (GameManager.Now.Hour == 12 || GameManager.Now.Hour == 13)
			{
				DateTime today = GameManager.Now;
				TimeSpan timeSpan = TimeSpan.FromTicks(new DateTime(today.Year, today.Month, today.Day, 13, 59, 59).Ticks - today.Ticks);
				buffCoinText.text = ((int)timeSpan.TotalMinutes).ToString("00") + ":" + timeSpan.Seconds.ToString("00");
			}
			else if (GameManager.Now.Hour == 18 || GameManager.Now.Hour == 19)
			{
				DateTime today = GameManager.Now;
				TimeSpan timeSpan = TimeSpan.FromTicks(new DateTime(today.Year, today.Month, today.Day, 19, 59, 59).Ticks - today.Ticks);
				buffCoinText.text = ((int)timeSpan.TotalMinutes).ToString("00") + ":" + timeSpan.Seconds.ToString("00");
			}
			else if (GameManager.Now.Hour == 22 || GameManager.Now.Hour == 23)
			{
				DateTime today = GameManager.Now;
				TimeSpan timeSpan = TimeSpan.FromTicks(new DateTime(today.Year, today.Month, today.Day, 23, 59, 59).Ticks - today.Ticks);
				buffCoinText.text = ((int)timeSpan.TotalMinutes).ToString("00") + ":" + timeSpan.Seconds.ToString("00");
			}
		}
		else
		{
			buffCoin.SetActive(false);
		}
	}
}
