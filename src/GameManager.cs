/*
 * Runs the single long-lived controller that decides which play content is live (a stage theme, a
 * dungeon or PvP), advances shared progress data every frame and reacts to app pause and quit.
 * Start waits for the metadata loader and DataManager to finish loading and only then sets
 * dataLoaded, which Update checks before doing anything. The Play and Move methods set the play
 * mode and start a loader coroutine: it shows the blind, has FinishCurrent tear down the old
 * content halfway through, instantiates the new prefab and hides the blind. Tower skills run as
 * coroutines that act on the monsters and heroes of ThemeManager.Instance. A server time offset
 * shifts Now, and Now drives the gold buff hours and the timing of the local Android notifications
 * scheduled on pause and quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications;
using Facebook.Unity;
using UnityEngine;

public class GameManager : GameObjectSingleton<GameManager> {
	/// <summary>
	/// Unix epoch in UTC. SetServerTime subtracts it from UtcNow so that device time is in the same
	/// milliseconds-since-epoch units as the server value.
	/// </summary>
	private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Static so that Now works even before the singleton exists. It stays zero until SetServerTime
	/// is called, and until then Now is plain device local time.
	/// </summary>
	private static long gapMillisecond = 0L;

	/// <summary>
	/// LoadTheme picks one of these by stage, moving to the next prefab every 50 stages and cycling
	/// through the list. The list must not be empty, because its count is used as a modulo divisor.
	/// </summary>
	[SerializeField]
	private List<GameObject> normalThemes;

	/// <summary>
	/// Indexed directly by the theme field of the dungeon metadata, so every theme value used there
	/// needs an entry.
	/// </summary>
	[SerializeField]
	private List<GameObject> dungeonThemes;

	[SerializeField]
	private GameObject pvpTheme;

	/// <summary>
	/// Recomputed every frame in Update from the hour of Now. It is never stored.
	/// </summary>
	private bool isGoldBuffTime = false;

	/// <summary>
	/// Both times are shifted by the same difference, so the time zone drops out. For example, if
	/// the server sends 1,000,005,000 ms and device UTC is 1,000,000,000 ms, the gap is 5000 and
	/// Now runs 5 seconds ahead of the local clock.
	/// </summary>
	public static DateTime Now {
		get {
			return System.DateTime.Now.AddMilliseconds (gapMillisecond);
		}
	}

	/// <summary>
	/// serverTime must be milliseconds since the Unix epoch. The gap may be negative when the
	/// device clock is ahead of the server.
	/// </summary>
	public static void SetServerTime(long serverTime) {
		long currentMillisecond = (long)(System.DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
		gapMillisecond = serverTime - currentMillisecond;
	}

	private ThemeManager currentTheme;
	private DungeonManager currentDungeon;
	private PvpManager currentPvp;

	/// <summary>
	/// Becomes true only at the end of Start, after all data has loaded. Update returns early until
	/// then.
	/// </summary>
	private bool dataLoaded = false;

	public bool DataLoaded {
		get { return dataLoaded; }
	}

	private Language language = Language.EN;

	/// <summary>
	/// The setter saves the setting straight away. Start writes the backing field directly, so
	/// loading the saved language does not trigger another save.
	/// </summary>
	public Language Language {
		get { return language; }
		set { 
			language = value;
			SaveLanguage();
		}
	}

	private PlayMode currentPlayMode;

	public PlayMode CurrentPlayMode {
		get { return currentPlayMode; }
	}

	/// <summary>
	/// Seconds left, counted down in Update with unscaled time. The decrement is not clamped, so
	/// the value can end slightly below zero.
	/// </summary>
	private float goldByAdleftTime = 0;

	public float GoldByAdleftTime {
		get { return goldByAdleftTime; }
    set { goldByAdleftTime = value; }
	}

	public bool IsGoldBuffTime {
		get { return isGoldBuffTime; }
	}

	/// <summary>
	/// Cleared when the player confirms leaving a dungeon through the Android back key.
	/// </summary>
	public bool DungeonAutoPlay
	{
		get;
		set;
	}

	/// <summary>
	/// Start applies GAME_SPEED_NORMAL to Time.timeScale. Scaled waits such as WaitForSeconds
	/// therefore pass faster than real seconds, while Update counts real seconds with
	/// unscaledDeltaTime.
	/// </summary>
	public static float GAME_SPEED_NORMAL = 1.5f;
	public static float GAME_SPEED_2X = 2.4f;
	public static float GAME_SPEED_3X = 3.8f;

	#region Game Flow
	/// <summary>
	/// Acts only while a stage theme is live, not in a dungeon or PvP. The stage is advanced and
	/// saved before the reload, so LoadTheme reads the new stage.
	/// </summary>
	public void MoveToNextTheme() {
		if(currentTheme != null) {
			GameObjectSingleton<DataManager>.Instance.UserData.stage += 1;
			GameObjectSingleton<DataManager>.Instance.SaveUserData();

			StartCoroutine(LoadTheme());
		}
	}

	public void MoveToPrevTheme() {
		if(currentTheme != null) {
			// Clamped at 1: going back from stage 1 keeps stage 1 and just reloads it.
			GameObjectSingleton<DataManager>.Instance.UserData.stage = Mathf.Max (1, GameObjectSingleton<DataManager>.Instance.UserData.stage - 1);
			GameObjectSingleton<DataManager>.Instance.SaveUserData();

			StartCoroutine(LoadTheme());
		}
	}

	/// <summary>
	/// Returns the Coroutine so that a caller can yield on it until the theme has finished loading.
	/// </summary>
	public Coroutine PlayTheme() {
		currentPlayMode = PlayMode.THEME;
		return StartCoroutine(LoadTheme());
	}

	/// <summary>
	/// A null dungeon falls back to a normal theme and sets the play mode to THEME instead.
	/// </summary>
	public void PlayDungeon(DungeonLiveData data) {
		if(data != null) {
			currentPlayMode = PlayMode.DUNGEON;
			StartCoroutine(LoadDungeon(data));
		}
		else {
			PlayTheme();
		}
	}

	public void PlayPvp(PvpData data) {
		currentPlayMode = PlayMode.PVP;
		StartCoroutine(LoadPvP(data));
	}
	#endregion Game Flow

	#region Tower Skill
	/// <summary>
	/// Each branch starts the effect coroutine, resets the cooldown and reports the skill use. An
	/// unmatched metaId does nothing. The cooldown is cooltime times (1 - CurValue) of the matching
	/// training entry: a 60-second cooltime with CurValue 0.2 becomes 48. Find returns null when no
	/// entry has that metaId, so the entry has to exist.
	/// </summary>
	public void CastTowerSkill(TowerSkillLiveData data) {
		if(data.metaId == (int)TowerSkill.RAIN_OF_FIRE) {		//Rain of fire
			StartCoroutine(CastRainOfFire(data));
			data.ResetCoolTime(data.MetaData.cooltime * (1 - GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find(t => { return t.metaId == 100004; }).CurValue));			// 스킬 쿨타임 초기화
			GameObjectSingleton<MissionManager>.Instance.UseTowerSkill();
		}
		else if(data.metaId == (int)TowerSkill.SHIELD) {		//Shield
			StartCoroutine(CastShield(data));
			data.ResetCoolTime(data.MetaData.cooltime * (1 - GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find(t => { return t.metaId == 100006; }).CurValue));			// 스킬 쿨타임 초기화
			GameObjectSingleton<MissionManager>.Instance.UseTowerSkill();
		}
		else if(data.metaId == (int)TowerSkill.STUN) {		//Stun
			StartCoroutine(CastStun(data));
			data.ResetCoolTime(data.MetaData.cooltime * (1 - GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find(t => { return t.metaId == 100008; }).CurValue));			// 스킬 쿨타임 초기화
			GameObjectSingleton<MissionManager>.Instance.UseTowerSkill();
		}
	}
	#endregion Tower Skill

	#region Initialize
	/// <summary>
	/// The target frame rate is fixed here, and the object survives scene loads so the singleton
	/// and its running coroutines persist.
	/// </summary>
	protected override void Awake () {
		base.Awake ();

		Application.targetFrameRate = 60;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The order matters: metadata must be loaded and the DataManager must exist before LoadDataAll
	/// is called. Settings such as language and keepScreenOn are read only after DataLoaded becomes
	/// true.
	/// </summary>
	protected IEnumerator Start () {
		yield return new WaitUntil(() => {
			return GameObjectSingleton<MetaDataLoader>.Instance != null && GameObjectSingleton<MetaDataLoader>.Instance.DataLoaded;
		});

		yield return new WaitUntil(() => {
			return GameObjectSingleton<DataManager>.Instance != null;
		});

		GameObjectSingleton<DataManager>.Instance.LoadDataAll();

		yield return new WaitUntil(() => {
			return GameObjectSingleton<DataManager>.Instance.DataLoaded;
		});

		language = GameObjectSingleton<DataManager>.Instance.SettingData.language;

		dataLoaded = true;

		// Facebook SDK initialisation runs once, after the user data has loaded.
		FB.Init ();

		if(GameObjectSingleton<DataManager>.Instance.SettingData.keepScreenOn) {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		else {
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		Time.timeScale = GAME_SPEED_NORMAL;
	}

	protected void Update() {
		if(!dataLoaded) {
			return;
		}

		// Back key handling runs on Android only. In a dungeon the prompt to return to the theme
		// appears even if another popup is open. Elsewhere the quit prompt appears only when no
		// popup is showing.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			if(GameManager.Instance.CurrentPlayMode == PlayMode.DUNGEON) {
				string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
				string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_BACK_DUNGEON);
				string yes = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
				string no = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
				MessagePop.ShowPopup(title, message, yes, () => {
					// The confirm action reloads the normal theme and switches dungeon auto play
					// off.
					GameObjectSingleton<GameManager>.Instance.PlayTheme();
					GameObjectSingleton<GameManager>.Instance.DungeonAutoPlay = false;
				}, no);
			}
			else if(!UEPopup.HasPopup) {
				string message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_END_GAME);
				string title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
				string yes = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_YES);
				string no = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_NO);
				MessagePop.ShowPopup(title, message, yes, () => {
					Application.Quit();
				}, no);
			}
		}
		
		// quest.Update returns how many level-ups happened during this frame's real-time delta,
		// and the reward is paid once for each. For example, a reward of 100 gold with a count of
		// 3 adds 300 gold.
		foreach(QuestLiveData quest in GameObjectSingleton<DataManager>.Instance.QuestLiveDatas) {
			decimal levelUpCount = quest.Update(Time.unscaledDeltaTime);
			if(levelUpCount > 0) {
				BigNumber gold = GameObjectSingleton<DataManager>.Instance.GetQuestReward(quest) * levelUpCount;
				
				GameObjectSingleton<DataManager>.Instance.UserData.AddGold(gold);
			}
		}

		// Heroes, tower skill cooldowns and the speed buff all advance by unscaled time, so game
		// speed does not change their timers.
		foreach(HeroLiveData hero in GameObjectSingleton<DataManager>.Instance.HeroLiveDatas) {
			hero.Update(Time.unscaledDeltaTime);
		}

		foreach(TowerSkillLiveData towerSkill in GameObjectSingleton<DataManager>.Instance.TowerSkillLiveDatas) {
			towerSkill.Update(Time.unscaledDeltaTime);
		}

		if(GameObjectSingleton<DataManager>.Instance.SpeedBuffData != null) {
			GameObjectSingleton<DataManager>.Instance.SpeedBuffData.Update(Time.unscaledDeltaTime);
		}

		if (goldByAdleftTime > 0) {
			goldByAdleftTime -= Time.unscaledDeltaTime;
		}

		DateTime now = GameManager.Now;
		// Buff hours are 12:00–14:00, 18:00–20:00 and 22:00–24:00 in server-adjusted local time.
		// These match the three windows that ReserveNotification announces.
		isGoldBuffTime = now.Hour == 12 || now.Hour == 13 || now.Hour == 18 || now.Hour == 19 || now.Hour == 22 || now.Hour == 23;
	}

	/// <summary>
	/// Pausing schedules the notifications. Resuming cancels both the pending ones and any already
	/// shown.
	/// </summary>
	protected void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			ReserveNotification();
		}
		else {
			NotificationManager.CancelAll();
			NotificationManager.CancelAllDisplayed();
		}
	}

	/// <summary>
	/// Quitting schedules them as well, in case the app ends without a pause event.
	/// </summary>
	protected void OnApplicationQuit() {
		ReserveNotification();
	}
	#endregion Initalize

	#region Save
	/// <summary>
	/// Writes the current language into the setting data and saves it right away.
	/// </summary>
	private void SaveLanguage() {
		GameObjectSingleton<DataManager>.Instance.SettingData.language = language;
		GameObjectSingleton<DataManager>.Instance.SaveSettingData();
	}
	#endregion Save

	#region Theme Loader
	/// <summary>
	/// Theme index is (stage - 1) / 50 % count. With 4 prefabs, stages 1–50 use index 0 and stage
	/// 51 uses index 1. Stage 201 gives 200 / 50 = 4, and 4 % 4 = 0, so it wraps back to index 0.
	/// FinishCurrent removes the old content before the new prefab is created.
	/// </summary>
	IEnumerator LoadTheme() {
		float duration = GameObjectSingleton<UIMain>.Instance.ShowThemeBlind();
		yield return StartCoroutine(FinishCurrent(duration));
		
		StageMetaData metaData = GameObjectSingleton<MetaDataLoader>.Instance.GetStageMetaData(GameObjectSingleton<DataManager>.Instance.UserData.stage);
		int theme = (GameObjectSingleton<DataManager>.Instance.UserData.stage - 1) / 50 % normalThemes.Count;
		currentTheme = InstantiateTheme(normalThemes[theme]);
		currentTheme.SetStageMetaData(GameObjectSingleton<DataManager>.Instance.UserData.stage, metaData);
		
		GameObjectSingleton<CameraController>.Instance.MoveToMinPosX();
		
		GameObjectSingleton<UIMain>.Instance.SetStageInfo (theme, GameObjectSingleton<DataManager>.Instance.UserData.stage);
		GameObjectSingleton<UIMain>.Instance.HideThemeBlind();

		// Only indices 0 to 3 choose music. Any higher index leaves the current BGM playing.
		switch(theme) {
			case 0 : AudioManager.PlayBGM(BGM.BGM_Theme_01, 0.5f); break;
			case 1 : AudioManager.PlayBGM(BGM.BGM_Theme_02, 0.5f); break;
			case 2 : AudioManager.PlayBGM(BGM.BGM_Theme_01, 0.5f); break;
			case 3 : AudioManager.PlayBGM(BGM.BGM_Theme_02, 0.5f); break;
		}

		//FUNNEL 보고
		if (GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount < 3 && GameObjectSingleton<DataManager>.Instance.UserData.stage < 601)
		{
			// Funnel events are reported only while rebirthCount is below 3 and the stage is below
			// 601. Stages 1–31 are reported by number. After that, only the listed milestone
			// stages are reported, each with its own Funnel value.
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage < 32)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(GameObjectSingleton<DataManager>.Instance.UserData.stage);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 40)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage40);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 50)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage50);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 60)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage60);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 70)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage70);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 80)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage80);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 90)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage90);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 100)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage100);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 110)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage110);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 120)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage120);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 130)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage130);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 140)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage140);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 150)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage150);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 160)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage160);
			}

			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 170)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage170);
			}

			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 180)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage180);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 190)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage190);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 200)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage200);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 220)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage220);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 240)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage240);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 250)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage250);
			}

			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 300)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage300);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 350)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage350);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 400)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage400);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 450)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage450);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 500)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage500);
			}
			if (GameObjectSingleton<DataManager>.Instance.UserData.stage == 600)
			{
				GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.stage600);
			}
		}
	}

	/// <summary>
	/// The blind duration is doubled, so the dungeon transition takes twice as long as a theme
	/// change. The stage label uses the Korean name when the language is KR and the English name
	/// otherwise.
	/// </summary>
	IEnumerator LoadDungeon(DungeonLiveData data) {
		float duration = GameObjectSingleton<UIMain>.Instance.ShowThemeBlind() * 2f;
		yield return StartCoroutine(FinishCurrent(duration));
		
		currentDungeon = InstantiateDungeon(dungeonThemes[data.MetaData.theme]);
		currentDungeon.SetDungeonData(data);
		
		GameObjectSingleton<CameraController>.Instance.MoveToMinPosX();
		
		GameObjectSingleton<UIMain>.Instance.SetStageInfo (Language == Language.KR ? data.MetaData.nameK : data.MetaData.nameE, data.MetaData.difficulty);
		GameObjectSingleton<UIMain>.Instance.HideThemeBlind();
	}

	/// <summary>
	/// Uses the same doubled transition as a dungeon. The single pvpTheme prefab is used for every
	/// match.
	/// </summary>
	IEnumerator LoadPvP(PvpData data) {
		float duration = GameObjectSingleton<UIMain>.Instance.ShowThemeBlind() * 2f;
		yield return StartCoroutine(FinishCurrent(duration));
		
		currentPvp = InstantiatePvp(pvpTheme);
		currentPvp.SetPvpData(data);
		
		GameObjectSingleton<CameraController>.Instance.MoveToMinPosX();
		
		GameObjectSingleton<UIMain>.Instance.SetPvpInfo ();
		GameObjectSingleton<UIMain>.Instance.HideThemeBlind();
	}

	/// <summary>
	/// The clone is placed at the origin with unit scale. GetComponent returns null if the prefab
	/// has no ThemeManager, and LoadTheme would then fail on the next call.
	/// </summary>
	ThemeManager InstantiateTheme(GameObject theme) {
		GameObject go_theme = Instantiate(theme);
		go_theme.transform.localScale = Vector3.one;
		go_theme.transform.position = Vector3.zero;

		return go_theme.GetComponent<ThemeManager>();
	}

	DungeonManager InstantiateDungeon(GameObject dungeon) {
		GameObject goDungeon = Instantiate(dungeon);
		goDungeon.transform.localScale = Vector3.one;
		goDungeon.transform.position = Vector3.zero;

		return goDungeon.GetComponent<DungeonManager>();
	}

	PvpManager InstantiatePvp(GameObject pvp) {
		GameObject goPvp = Instantiate(pvp);
		goPvp.transform.localScale = Vector3.one;
		goPvp.transform.position = Vector3.zero;

		return goPvp.GetComponent<PvpManager>();
	}

	/// <summary>
	/// Splits the transition into two halves and tears down content in the middle. All three slots
	/// are cleared, so only one kind of content is live after loading. The waits use scaled time,
	/// so at 1.5x speed a 1-second duration takes about 0.67 real seconds. The final end-of-frame
	/// wait lets the teardown settle before the caller creates new content.
	/// </summary>
	IEnumerator FinishCurrent(float duration) {
		yield return new WaitForSeconds(duration / 2f);
		
		if(currentTheme != null) {
			currentTheme.Finish();
			currentTheme = null;
		}

		if(currentDungeon != null) {
			currentDungeon.Finish();
			currentDungeon = null;
		}

		if(currentPvp != null) {
			currentPvp.Finish();
			currentPvp = null;
		}

		yield return new WaitForSeconds(duration / 2f);
		yield return new WaitForEndOfFrame();
	}
	#endregion Theme Loader

	#region Tower Skill
	private IEnumerator CastRainOfFire(TowerSkillLiveData data) {
		// The effect is parented to ThemeManager.Instance, and damage goes to that manager's
		// monsters. The skill therefore expects a stage theme to be live.
		GameObject goFx = Instantiate(Resources.Load<GameObject>("Prefabs/Fx/FX_Skill_RainOfFire"));
		goFx.transform.SetParent(ThemeManager.Instance.transform);
		goFx.transform.localScale = Vector3.one;
		goFx.transform.position = Vector3.zero;

		float initialTime = 0.4f;
		// The first 0.4 s is an intro played as two 0.2 s waits, each with a sound. Damage is
		// spread over the rest of the duration in 0.25 s ticks.
		float duration = data.duration - initialTime;
		float totalDamage = data.damage * (1 + GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find(t => { return t.metaId == 100003; }).CurValue);
		
		AudioManager.PlaySFX(SFX.sfx_magic_rainfire);
		yield return new WaitForSeconds(initialTime / 2f);
		AudioManager.PlaySFX(SFX.sfx_magic_rainfire);
		yield return new WaitForSeconds(initialTime / 2f);

		float ticTime = 0.25f;
		// For example, a 5-second duration gives 4.6 / 0.25 = 18.4, which truncates to 18 ticks.
		// With 1000 damage and CurValue 0.5, the total is 1500, or about 83.3 per tick. If the
		// duration is under 0.65 s, ticCount is 0: the float division gives infinity, but the loop
		// never runs.
		int ticCount = (int)(duration / ticTime);
		float ticDamage = totalDamage / ticCount;

		for(int j = 0; j < ticCount; j++) {
			AudioManager.PlaySFX(SFX.sfx_magic_rainfire);
			yield return new WaitForSeconds(ticTime);
			// ToArray takes a snapshot, so monsters added or removed during the tick do not break
			// the loop. The null and targetable checks skip monsters that are destroyed or not
			// valid targets.
			foreach(Monster targetMonster in ThemeManager.Instance.Monsters.ToArray()) {
				if (targetMonster != null && targetMonster.IsTargetable())
				{
					targetMonster.SetRealDamage(ticDamage);
				}
			}
		}
	}

	/// <summary>
	/// The shield lasts data.duration times (1 + CurValue) of the matching training entry. Heroes
	/// are listed again when the shield ends, so HideShield reaches the current targetable heroes.
	/// </summary>
	private IEnumerator CastShield(TowerSkillLiveData data) {
		AudioManager.PlaySFX(SFX.sfx_shield);
		foreach(Hero hero in ThemeManager.Instance.Heros.ToArray()) {
			if (hero != null && hero.IsTargetable())
			{
				hero.ShowShield();
			}
		}
		yield return new WaitForSeconds(data.duration * (1 + GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find(t => { return t.metaId == 100005; }).CurValue));
		foreach(Hero hero in ThemeManager.Instance.Heros.ToArray()) {
			if (hero != null && hero.IsTargetable())
			{
				hero.HideShield();
			}
		}
	}

	/// <summary>
	/// Uses the same pattern as the shield: stun every targetable monster now, wait the duration
	/// stretched by the training value, then release whichever monsters are targetable at that
	/// point.
	/// </summary>
	private IEnumerator CastStun(TowerSkillLiveData data) {
		AudioManager.PlaySFX(SFX.sfx_stun);
		foreach(Monster monster in ThemeManager.Instance.Monsters.ToArray()) {
			if (monster != null && monster.IsTargetable())
			{
				monster.SetStun();
			}
		}
		yield return new WaitForSeconds(data.duration * (1 + GameObjectSingleton<DataManager>.Instance.TrainingLiveDatas.Find(t => { return t.metaId == 100007; }).CurValue));
		foreach(Monster monster in ThemeManager.Instance.Monsters.ToArray()) {
			if (monster != null && monster.IsTargetable())
			{
				monster.ReleaseStun();
			}
		}
	}
	#endregion Tower Skill

	private void ReserveNotification()
	{
		// Nothing is scheduled when notifications are turned off in settings. Each message has a
		// fixed Id: 2 for the rest reminder, 1, 4 and 5 for the buff windows, 6 for the two-day
		// reminder, 7 for the shop heroes and 3 for the login reward.
		if (!GameObjectSingleton<DataManager>.Instance.SettingData.useNotificaiton) { return; }

        NotificationManager.SendCustom(new Assets.SimpleAndroidNotifications.Data.NotificationParams() { Id = 2, Delay = TimeSpan.FromHours(3), Title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_END_OF_REST), Ticker = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Multiline = true, SmallIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Clock, LargeIcon = "app_icon" });

		#region 골드 2배 확률
		{
			// Each buff window targets the next occurrence of its start hour. At 13:30, noon has
			// passed, so the next 12:00 is tomorrow and the delay is 22.5 hours. A window is
			// skipped when its delay is one minute or less.
			var now = GameManager.Now;
			var firstTime = new DateTime(now.Year, now.Month, now.Day, 12, 0, 0);
			if(now.Hour >= 12) {
				firstTime = firstTime.AddDays(1);
			}
			var firstData = new Assets.SimpleAndroidNotifications.Data.NotificationParams() { Id = 1, Delay = TimeSpan.FromTicks(firstTime.Ticks - now.Ticks), Title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_GOLD_BUFF_START) + " (12~14)", Ticker = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Multiline = true, SmallIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Message, LargeIcon = "app_icon" };
			if(firstData.Delay.TotalMinutes > 1) {
				NotificationManager.SendCustom(firstData);
			}

			// Same rule for the 18:00 window. From 18:00 onwards, it moves to the next day.
			var secondTime = new DateTime(now.Year, now.Month, now.Day, 18, 0, 0);
			if(now.Hour >= 18) {
				secondTime = secondTime.AddDays(1);
			}
			var secondData = new Assets.SimpleAndroidNotifications.Data.NotificationParams() { Id = 4, Delay = TimeSpan.FromTicks(secondTime.Ticks - now.Ticks), Title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_GOLD_BUFF_START) + " (18~20)", Ticker = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Multiline = true, SmallIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Message, LargeIcon = "app_icon" };
			if(secondData.Delay.TotalMinutes > 1) {
				NotificationManager.SendCustom(secondData);
			}

			// Same rule for the 22:00 window. From 22:00 onwards, it moves to the next day.
			var thirdTime = new DateTime(now.Year, now.Month, now.Day, 22, 0, 0);
			if(now.Hour >= 22) {
				thirdTime = thirdTime.AddDays(1);
			}
			var thirdData = new Assets.SimpleAndroidNotifications.Data.NotificationParams() { Id = 5, Delay = TimeSpan.FromTicks(thirdTime.Ticks - now.Ticks), Title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_GOLD_BUFF_START) + " (22~24)", Ticker = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Multiline = true, SmallIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Message, LargeIcon = "app_icon" };
			if(thirdData.Delay.TotalMinutes > 1) {
				NotificationManager.SendCustom(thirdData);
			}
		}
		#endregion 골드 2배 확률

        // 2일 경과
        NotificationManager.SendCustom(new Assets.SimpleAndroidNotifications.Data.NotificationParams() { Id = 6, Delay = TimeSpan.FromDays(2), Title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_COMEBACK2), Ticker = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Multiline = true, SmallIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Message, LargeIcon = "app_icon" });

		#region 신규 영웅
		// endTime is compared with Now in ticks, and the difference becomes the delay. No
		// notification is sent if the list has already ended or ends within one minute.
		if(GameObjectSingleton<DataManager>.Instance.ShopHeroList != null) {
			var data = new Assets.SimpleAndroidNotifications.Data.NotificationParams() { Id = 7, Delay = TimeSpan.FromTicks(GameObjectSingleton<DataManager>.Instance.ShopHeroList.endTime - GameManager.Now.Ticks), Title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Message = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_NEW_HEROES), Ticker = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Multiline = true, SmallIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Crown, LargeIcon = "app_icon" };
			if(data.Delay.TotalMinutes > 1) {
				NotificationManager.SendCustom(data);
			}
		}
		#endregion 신규 영웅

        #region 보상
        #region 푸시 알림
        // Runs only for login days below 6. If lastLoginDay is earlier than today's count, the
        // reminder comes in 30 minutes. Otherwise it is set for 09:00 tomorrow, so at 21:00 the
        // delay is 12 hours.
        if (GameObjectSingleton<DataManager>.Instance.UserData.loginDay < 6)
        {
			System.TimeSpan time;
			if(GameObjectSingleton<DataManager>.Instance.UserData.lastLoginDay < CommonUtils.TodayCount) {		//next day
				time = System.TimeSpan.FromMinutes(30);
			}
			else {			//today made
				var now = GameManager.Now;
				var today = new DateTime(now.Ticks);
				var tomorrow = today.AddDays(1);
				var tomorrowTime = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 9, 0, 0);
				time = tomorrowTime - GameManager.Now;
			}
            string s = string.Empty;
            // Login days 1 to 5 each pick their own text. Any other value leaves the message
            // empty, and the notification is still sent.
            switch (GameObjectSingleton<DataManager>.Instance.UserData.loginDay)
            {
                case 1:
                    s = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_D2); // 2일차 보상 후
                    break;
                case 2:
                    s = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_D3); // 3일차 보상 후
                    break;
                case 3:
                    s = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_D4); // 4일차 보상 후
                    break;
                case 4:
                    s = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_D5); // 5일차 보상 후
                    break;
                case 5:
                    s = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_D6); // 6일차 보상 후
                    break;
                default:
                    break;
            }

			var data = new Assets.SimpleAndroidNotifications.Data.NotificationParams() { Id = 3, Delay = time, Title = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Message = s, Ticker = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.NOTI_TITLE), Multiline = true, SmallIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Crown, LargeIcon = "app_icon" };
            NotificationManager.SendCustom(data);

			// Logs the chosen text and the delay in minutes.
			Debug.LogWarning("Login Reward Push : " + s + " after " + time.TotalMinutes + "mins");
        }
		#endregion 보상 푸시 알림
		#endregion 보상
    }
}
