/*
 * Shows the player's profile: name, level and hero icon from NetworkManager.User, a statistics
 * list and a per-colour hero bonus table built from DataManager values. The row classes resolve
 * their localized names when constructed, and all values arrive as preformatted strings. SetData
 * runs once the open tween completes and again through Refresh, which ProfilePicSelectPop calls
 * after a change attempt. Each run rebuilds both lists from current data and scrolls them to the
 * top. The change button opens ProfilePicSelectPop with this popup as its owner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region

using Newtonsoft.Json;

#endregion
/// <summary>
/// A label and value row for the statistics list. The name is looked up from the Localize key at
/// construction, so it uses the text MetaDataLoader returns at that moment.
/// </summary>
public class StatisticsData
{
	public string name;
	public string value;
	public StatisticsData(Localize localize, string value)
	{
		name = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(localize);
		this.value = value;
	}
}
/// <summary>
/// One row of the hero stat table: a localized stat name plus one formatted value per hero colour,
/// matching the four labels of ProfileHeroStatItem.
/// </summary>
public class HeroStatData
{
	public string name;
	public string green;
	public string red;
	public string blue;
	public string gold;
	public HeroStatData(Localize localize, string green, string red, string blue, string gold)
	{
		name = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(localize);
		this.green = green;
		this.red = red;
		this.blue = blue;
		this.gold = gold;
	}
}

public class ProfilePop : UEPopup
{
	#region Inspector Variables
	[SerializeField]
	Image thumbImage;
	[SerializeField]
	Text levelText;
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text changeBtnText;
	[SerializeField]
	Text staticsTitleText;
	[SerializeField]
	Text heroStatTitleText;
	[SerializeField]
	ScrollRect listScrollRect;
	[SerializeField]
	GameObject listItemPrefab;
	[SerializeField]
	ScrollRect heroListScrollRect;
	[SerializeField]
	GameObject heroListItemPrefab;
	#endregion

	#region Members
	/// <summary>
	/// Both containers are looked up on their scroll view's content object and added there only
	/// when absent, so repeated rebuilds reuse the same container.
	/// </summary>
	UEListContainer listContainer;
	UEListContainer heroListContainer;
	#endregion

	#region Public Methods
	public static void ShowPopup()
	{
		GetInstantiateComponent<ProfilePop>("Prefabs/UI/Pop/ProfilePop").Show();
	}
	public void Show()
	{
		Show(DEFAULT_TWEEN_DURATION);
	}
	public void Hide()
	{
		Hide(DEFAULT_TWEEN_DURATION);
	}
	public void OnClickChangeProfile()
	{
		ProfilePicSelectPop.ShowPopup(this);
	}

	/// <summary>
	/// ProfilePicSelectPop calls this after a profile change attempt, so the icon and both lists
	/// show the current user data.
	/// </summary>
	public void Refresh()
	{
		SetData();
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
		var user = NetworkManager.User;
		nameText.text = user.name;
		levelText.text = user.level.ToString();
		// SetNativeSize resizes the Image to the sprite's pixel size, so each icon keeps its own
		// dimensions.
		thumbImage.sprite = ImageLoader.LoadHeroIcon(user.hid);
		thumbImage.SetNativeSize();
		changeBtnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_PROFILE_EDIT_GUIDE);
		staticsTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_PROFILE_STAT);
		heroStatTitleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_PROFILE_HERO_STAT);
				
		InitStaticsList();
		InitHeroStatList();
		// Scroll inertia is stopped before normalizedPosition is set to (0, 1), where y = 1 is the
		// top edge. This puts each list back at its start.
		listScrollRect.StopMovement();
		listScrollRect.normalizedPosition = new Vector2(0, 1);
		heroListScrollRect.StopMovement();
		heroListScrollRect.normalizedPosition = new Vector2(0, 1);
	}
	private void InitStaticsList()
	{
		var dataSet = GetStatisticsList();
		// Clearing the container before InitListData keeps a rebuild from stacking items left over
		// from an earlier SetData call.
		listContainer = listScrollRect.content.gameObject.GetComponent<UEListContainer>();
		if (listContainer == null)
		{
			listContainer = listScrollRect.content.gameObject.AddComponent<UEListContainer>();
		}
		listContainer.ClearList();
		// The item callback indexes the dataSet captured from this call, so each row is filled
		// from freshly read values.
		listContainer.InitListData(listItemPrefab, dataSet.Count, 1, 50, listScrollRect, (index, item) =>
		{
			((ProfileStatisticsItem)item).SetData(dataSet[index].name, dataSet[index].value);
		});
	}
	private void InitHeroStatList()
	{
		var dataSet = GetHeroStatList();
		heroListContainer = heroListScrollRect.content.gameObject.GetComponent<UEListContainer>();
		if (heroListContainer == null)
		{
			heroListContainer = heroListScrollRect.content.gameObject.AddComponent<UEListContainer>();
		}
		heroListContainer.ClearList();
		heroListContainer.InitListData(heroListItemPrefab, dataSet.Count, 1, 50, heroListScrollRect, (index, item) =>
		{
			((ProfileHeroStatItem)item).SetData(dataSet[index].name, dataSet[index].green, dataSet[index].red, dataSet[index].blue, dataSet[index].gold);
		});
	}
	/// <summary>
	/// Builds the general statistics rows. Counts use "n0", which gives whole numbers with culture
	/// group separators, for example 12345 becomes "12,345" under an English culture. The bonus
	/// rows treat each value as a multiplier and show (m - 1) * 100 with "0.#", one decimal at
	/// most. For example, 1.25 gives "25%", 1.0 gives "0%" and 0.9 gives "-10%".
	/// </summary>
	private List<StatisticsData> GetStatisticsList()
	{
		return new List<StatisticsData>
		{
			new StatisticsData(Localize.STAT_RECORD_STAGE, GameObjectSingleton<DataManager>.Instance.UserData.maxStage.ToString("n0")),
			new StatisticsData(Localize.STAT_ACC_REBIRTH, GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount.ToString("n0")),
			new StatisticsData(Localize.STAT_HERO_COUNT, GameObjectSingleton<DataManager>.Instance.HeroLiveDatas.Count.ToString("n0")),
			new StatisticsData(Localize.STAT_BEST_PVP_RANKING, GameObjectSingleton<DataManager>.Instance.UserData.maxPvPRanking.ToString("n0")),
			new StatisticsData(Localize.STAT_QUEST_TIME_DOWN, ((GameObjectSingleton<DataManager>.Instance.QuestTimeD - 1) * 100).ToString("0.#") + "%"),
			new StatisticsData(Localize.STAT_QUEST_REWARD_UP, ((GameObjectSingleton<DataManager>.Instance.QuestRewardUp - 1) * 100).ToString("0.#") + "%"),
			new StatisticsData(Localize.STAT_QUEST_PRICE_DOWN, ((GameObjectSingleton<DataManager>.Instance.QuestPriceD - 1) * 100).ToString("0.#") + "%"),
			new StatisticsData(Localize.STAT_HERO_PRICE_DOWN, ((GameObjectSingleton<DataManager>.Instance.HeroRecruitD - 1) * 100).ToString("0.#") + "%"),
			new StatisticsData(Localize.STAT_HERO_LVPRICE_DOWN, ((GameObjectSingleton<DataManager>.Instance.HeroPriceD - 1) * 100).ToString("0.#") + "%"),
		};
	}
	/// <summary>
	/// Builds eight rows, one per stat, each holding green, red, blue and gold values. Most values
	/// are multipliers shown as (m - 1) * 100 percent, for example an attack multiplier of 1.5
	/// shows "50%".
	/// </summary>
	private List<HeroStatData> GetHeroStatList()
	{
		var heroStatList = new List<HeroStatData>();
		heroStatList.Add(new HeroStatData(Localize.STAT_ATK_UP, 
			((GameObjectSingleton<DataManager>.Instance.HeroGreenAtkUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroRedAtkUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroBlueAtkUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroGoldAtkUp - 1) * 100).ToString("0.#") + "%"));
		heroStatList.Add(new HeroStatData(Localize.STAT_ATK_SPEED_UP,
			((GameObjectSingleton<DataManager>.Instance.HeroGreenAtkSpeedUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroRedAtkSpeedUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroBlueAtkSpeedUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroGoldAtkSpeedUp - 1) * 100).ToString("0.#") + "%"));
		heroStatList.Add(new HeroStatData(Localize.STAT_ATK_RANGE_UP,
			((GameObjectSingleton<DataManager>.Instance.HeroGreenAtkRange - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroRedAtkRange - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroBlueAtkRange - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroGoldAtkRange - 1) * 100).ToString("0.#") + "%"));
		// This row multiplies by 100 without subtracting 1, so the value reads as a fraction: 0.05
		// shows "5%" and 1.05 shows "105%".
		heroStatList.Add(new HeroStatData(Localize.STAT_CRI_UP,
			((GameObjectSingleton<DataManager>.Instance.HeroGreenCriUp) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroRedCriUp) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroBlueCriUp) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroGoldCriUp) * 100).ToString("0.#") + "%"));
		heroStatList.Add(new HeroStatData(Localize.STAT_CRIRATE_UP,
			((GameObjectSingleton<DataManager>.Instance.HeroGreenCriRateUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroRedCriRateUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroBlueCriRateUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroGoldCriRateUp - 1) * 100).ToString("0.#") + "%"));
		heroStatList.Add(new HeroStatData(Localize.STAT_HP_UP,
			((GameObjectSingleton<DataManager>.Instance.HeroGreenHpUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroRedHpUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroBlueHpUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroGoldHpUp - 1) * 100).ToString("0.#") + "%"));
		heroStatList.Add(new HeroStatData(Localize.STAT_DEF_UP,
			((GameObjectSingleton<DataManager>.Instance.HeroGreenDefUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroRedDefUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroBlueDefUp - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroGoldDefUp - 1) * 100).ToString("0.#") + "%"));
		heroStatList.Add(new HeroStatData(Localize.STAT_MOVE_SPEED_UP,
			((GameObjectSingleton<DataManager>.Instance.HeroGreenMoveSUP - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroRedMoveSUP - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroBlueMoveSUP - 1) * 100).ToString("0.#") + "%",
			((GameObjectSingleton<DataManager>.Instance.HeroGoldMoveSUP - 1) * 100).ToString("0.#") + "%"));
		return heroStatList;
	}
	#endregion
}
