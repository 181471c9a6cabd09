/*
 * Settings popup. Each switch writes one flag into DataManager.SettingData and saves settings
 * immediately; the BGM and screen switches also act on the audio and the device sleep timer. Init
 * runs on every Show and fills the switches, language toggle, version and player id from stored
 * data before refreshing the labels. The language toggles set GameManager.Language and relabel
 * both the main UI and this popup. Save and load check reachability, ask for confirmation, then
 * move the whole cloud data as UTF-8 JSON through GameSocialManager behind a loading popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingPop : UEPopup
{
	[SerializeField]
	private UESwitchButton bgmBtn;

	[SerializeField]
	private UESwitchButton sfxBtn;

	[SerializeField]
	private UESwitchButton keepBtn;

	[SerializeField]
	private UESwitchButton notiBtn;

	[SerializeField]
	private Text versionText;

	[SerializeField]
	private Text uidText;

	[SerializeField]
	private Toggle lanKR;

	[SerializeField]
	private Toggle lanEN;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text bgmText;

	[SerializeField]
	private Text sfxText;

	[SerializeField]
	private Text screenText;

	[SerializeField]
	private Text notiText;
	
	[SerializeField]
	private Text couponText;

	[SerializeField]
	private Text saveText;
	
	[SerializeField]
	private Text loadText;

	[SerializeField]
	private Text okayBtnText;

	public static void ShowPopup()
	{
		UEPopup.GetInstantiateComponent<SettingPop>("Prefabs/UI/Pop/SettingPop").Show();
	}

	public void Show()
	{
		base.Show(UEPopup.DEFAULT_TWEEN_DURATION, true);
		this.Init();
	}

	public void Hide()
	{
		base.Hide(UEPopup.DEFAULT_TWEEN_DURATION, true);
	}

	/// <summary>
	/// Turning BGM off stops the music at once; turning it on only stores the flag, and nothing
	/// here restarts playback.
	/// </summary>
	public void OnSwitchBGM(bool onOff)
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		GameObjectSingleton<DataManager>.Instance.SettingData.soundOnOff = onOff;
		GameObjectSingleton<DataManager>.Instance.SaveSettingData();
		if (!GameObjectSingleton<DataManager>.Instance.SettingData.soundOnOff)
		{
			AudioController.StopMusic();
		}
	}

	public void OnSwitchSFX(bool onOff)
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		GameObjectSingleton<DataManager>.Instance.SettingData.sfxOnOff = onOff;
		GameObjectSingleton<DataManager>.Instance.SaveSettingData();
	}

	/// <summary>
	/// On keeps the screen awake; off returns control to the device setting.
	/// </summary>
	public void OnSwitchKeppScreen(bool onOff)
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		GameObjectSingleton<DataManager>.Instance.SettingData.keepScreenOn = onOff;
		GameObjectSingleton<DataManager>.Instance.SaveSettingData();
		if (GameObjectSingleton<DataManager>.Instance.SettingData.keepScreenOn)
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public void OnNotificaiton(bool onOff)
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		GameObjectSingleton<DataManager>.Instance.SettingData.useNotificaiton = onOff;
		GameObjectSingleton<DataManager>.Instance.SaveSettingData();
	}

	public void OnClickCoupon()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);
		CouponInputPop.ShowPopup();
	}

	/// <summary>
	/// The handler maps true to Korean and false to English, the mirror of OnClickLanguageEN.
	/// Whichever toggle reports a change, the language ends up matching the toggle that is on.
	/// </summary>
	public void OnClickLanguageKR(bool on)
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		GameObjectSingleton<GameManager>.Instance.Language = on ? Language.KR : Language.EN;

		GameObjectSingleton<UIMain>.Instance.UpdateLocalizeText();

		UpdateLocalizeText();
	}

	public void OnClickLanguageEN(bool on)
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		GameObjectSingleton<GameManager>.Instance.Language = on ? Language.EN : Language.KR;
		GameObjectSingleton<UIMain>.Instance.UpdateLocalizeText();
		UpdateLocalizeText();
	}

	public void OnClickSave()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		// Only the device's reachability is checked here. A save that still fails over a reachable
		// network is reported through the SaveData callback.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_CHECK_NETWORK);
			string titleStr = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
			string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
			MessagePop.ShowPopup(titleStr, message, btn);

			return;
		}

		string message2 = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DATA_SAVE_ASK);
		string titleStr2 = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_WARNNING);
		string btn1Str = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
		string btn2Str = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
		// The save runs only on Yes; No passes null and just closes the message.
		MessagePop.ShowPopup(titleStr2, message2, btn1Str, delegate
		{
			SaveData();
		}, btn2Str, null);
	}

	public void OnClickLoad()
	{
		AudioManager.PlaySFX(SFX_UI.button_click);

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_CHECK_NETWORK);
			string titleStr = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
			string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
			MessagePop.ShowPopup(titleStr, message, btn);

			return;
		}

		string message2 = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DATA_LOAD_ASK);
		string titleStr2 = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_WARNNING);
		string btn1Str = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
		string btn2Str = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
		// Loading proceeds only after Yes on the warning; No closes the message without touching
		// data.
		MessagePop.ShowPopup(titleStr2, message2, btn1Str, delegate
		{
			LoadData();
		}, btn2Str, null);
		
	}

	private void Init()
	{
		bgmBtn.SetOnOff(GameObjectSingleton<DataManager>.Instance.SettingData.soundOnOff);
		sfxBtn.SetOnOff(GameObjectSingleton<DataManager>.Instance.SettingData.sfxOnOff);
		keepBtn.SetOnOff(GameObjectSingleton<DataManager>.Instance.SettingData.keepScreenOn);
		notiBtn.SetOnOff(GameObjectSingleton<DataManager>.Instance.SettingData.useNotificaiton);

		// Only the matching toggle is switched on; any language other than Korean selects the
		// English toggle.
		if (GameObjectSingleton<GameManager>.Instance.Language == Language.KR)
		{
			lanKR.isOn = true;
		}
		else
		{
			lanEN.isOn = true;
		}

		versionText.text = $"Ver. {Application.version}";

		// Shows sid when it is present, otherwise falls back to uid.
		uidText.text = (string.IsNullOrEmpty(GameObjectSingleton<DataManager>.Instance.UserData.sid)) ? GameObjectSingleton<DataManager>.Instance.UserData.uid : GameObjectSingleton<DataManager>.Instance.UserData.sid;

		UpdateLocalizeText();
	}

	private void UpdateLocalizeText()
	{
		titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SETTING_TITLE);
		bgmText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SETTING_BGM);
		sfxText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SETTING_SFX);
		screenText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SETTING_SCREEN);
		notiText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SETTING_NOTIFICATION);
		couponText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SETTING_COUPON);
		saveText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SETTING_SAVE);
		loadText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.SETTING_LOAD);
		okayBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
	}

	private void SaveData()
	{
		var data = GameObjectSingleton<DataManager>.Instance.GetCloudData();

		// createdTime is read as DateTime ticks. For example, a difference of 36,000,000,000 ticks
		// gives a play time of one hour.
		var playTime = TimeSpan.FromTicks(GameManager.Now.Ticks - data.userData.createdTime);

		// The payload is the JSON of the whole CloudData encoded as UTF-8; LoadData decodes the
		// same format.
		string str_data = JsonHelper.ToJson(data);
		byte[] byteData = System.Text.Encoding.UTF8.GetBytes(str_data);

		// The loading popup stays up until the save callback hides it, then a success or failure
		// message follows.
		LoadingPop.ShowPopup();
		GameObjectSingleton<GameSocialManager>.Instance.SaveGame(byteData, playTime, (bool success) => {

			LoadingPop.HidePopup();

			string titleStr = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
			string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

			if (success)
			{
				string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DATA_SAVE_SUCCESS);
				MessagePop.ShowPopup(titleStr, content, btn);
			}
			else
			{
				string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DATA_SAVE_FAIL);
				MessagePop.ShowPopup(titleStr, content, btn);
			}
		});
	}

	private void LoadData()
	{
		LoadingPop.ShowPopup();
		GameObjectSingleton<GameSocialManager>.Instance.LoadSavedGame(delegate(byte[] data)
		{
			LoadingPop.HidePopup();

			// Null or empty data counts as a failed load, and SetCloudData is not called.
			if (data != null && data.Length > 0)
			{
				string str_data = System.Text.Encoding.UTF8.GetString(data);
				CloudData cloudData = JsonHelper.FromJson<CloudData>(str_data);
				// After the cloud data is applied, the theme and main UI are refreshed so they
				// show the loaded state.
				GameObjectSingleton<DataManager>.Instance.SetCloudData(cloudData);
				GameObjectSingleton<GameManager>.Instance.PlayTheme();
				GameObjectSingleton<UIMain>.Instance.Refresh();

				string titleStr = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
				string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
				string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DATA_LOAD_SUCCESS);
				MessagePop.ShowPopup(titleStr, content, btn);
			}
			else
			{
				string titleStr = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
				string btn = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
				string content = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_DATA_LOAD_FAIL);
				MessagePop.ShowPopup(titleStr, content, btn);
			}

			// Runs after either outcome and passes true, while the rebirth save passes false.
			GameObjectSingleton<NetworkManager>.Instance.UpdateNetworkUser(true, (bool updated) => { });
		});
	}
}
