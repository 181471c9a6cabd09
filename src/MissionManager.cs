/*
 * Advances daily mission progress when game events happen and pays diamond rewards. Each public
 * event method maps to one DailyMissionType and an amount, and UpdateDailyMissionData adds that
 * amount to every uncleared live mission of that type. A mission clears when its progress reaches
 * its target and pays its reward; once every mission is clear, a one-time all-clear bonus read
 * from config is paid. The mission list is saved and OnUpdateMission is raised after each mission
 * that is updated.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class MissionManager : GameObjectSingleton<MissionManager>
{
    public void HeroLevelUp(int amount)
    {
        UpdateDailyMissionData(DailyMissionType.HERO_LV_UP, amount);
    }

    public void HeroForceLevelUp(int amount)
    {
        UpdateDailyMissionData(DailyMissionType.HERO_FORCE_UP, amount);
    }

    public void Dungeon1Clear()
    {
        UpdateDailyMissionData(DailyMissionType.DUNGEON_1_CLEAR, 1);
    }
    
    public void Dungeon2Clear()
    {
        UpdateDailyMissionData(DailyMissionType.DUNGEON_2_CLEAR, 1);
    }

    public void Dungeon3Clear()
    {
        UpdateDailyMissionData(DailyMissionType.DUNGEON_3_CLEAR, 1);
    }

    public void TreasureLevelUp()
    {
        UpdateDailyMissionData(DailyMissionType.TREASURE_UP, 1);
    }

    public void OptainKey(int amount)
    {
        UpdateDailyMissionData(DailyMissionType.OPTAIN_KEY, amount);
    }

    public void ShowAd()
    {
        UpdateDailyMissionData(DailyMissionType.SHOW_AD, 1);
    }

    public void QuestOpen()
    {
        UpdateDailyMissionData(DailyMissionType.QUEST_OPEN, 1);
        
        // Besides mission progress, keeps a running count of quest openings in user data.
        DataManager.Instance.UserData.questOpenCount++;
    }
    
    public void QuestUp(int amount)
    {
        UpdateDailyMissionData(DailyMissionType.QUEST_UP, amount);
    }

    public void StageClear()
    {
        UpdateDailyMissionData(DailyMissionType.STAGE_CLEAR, 1);

        // Also increments the cumulative stage count kept in user data.
        DataManager.Instance.UserData.acculateStage++;
    }

    public void UseTowerSkill()
    {
        UpdateDailyMissionData(DailyMissionType.USE_TOWER_SKILL, 1);
    }
    
    public void Rebirth()
    {
        UpdateDailyMissionData(DailyMissionType.REBIRTH, 1);
    }

    public void OpenChest()
    {
        UpdateDailyMissionData(DailyMissionType.CHEST, 1);
    }

    public void SpeedUp()
    {
        UpdateDailyMissionData(DailyMissionType.SPEED_UP, 1);
    }
    
    public void NewHero()
    {
        UpdateDailyMissionData(DailyMissionType.NEW_HERO, 1);
    }

    protected IEnumerator Start()
    {
        // Only waits for GameManager's data flag and then ends; nothing runs after the wait.
        yield return new WaitUntil(() => {
            return GameManager.Instance.DataLoaded;
        });
    }
    
    void UpdateDailyMissionData(DailyMissionType type, int addAmount)
    {
        // FindAll builds a separate list of the matching missions, and each match is updated in
        // turn.
        foreach (DailyMissionLiveData data in DataManager.Instance.DailyMissionList.liveDatas.FindAll(m => m.MetaData.type == type))
        {
            // Cleared missions are skipped, so later events add no progress and pay no second
            // reward.
            if (!data.clear)
            {
                data.currentValue += addAmount;

                // For example, target 10, progress 8 and amount 3 give 11, which clears the
                // mission; the overshoot stays in currentValue.
                if (data.currentValue >= data.MetaData.value)
                {
                    data.clear = true;
                    DataManager.Instance.UserData.AddDia(data.MetaData.rewards);
                    DataManager.Instance.SaveUserData();
                    AnalyticsManager.GetDia(data.MetaData.rewards, AnalyticsManager.DIA_CAT_FREE.DAILY_MISSION);
                    
                    AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
                }

                // allClearRewarded makes the bonus a one-time payment per list. It is checked
                // after every update, so the mission that clears last triggers it.
                if (!DataManager.Instance.DailyMissionList.allClearRewarded)
                {
                    if (IsDailyMissionAllClear())
                    {
                        DataManager.Instance.DailyMissionList.allClearRewarded = true;
                        DataManager.Instance.UserData.AddDia((int)MetaDataLoader.Instance.GetConfigValue(ConfigKey.daily_mission_all_clear).value);
                        DataManager.Instance.SaveUserData();
                        AnalyticsManager.GetDia((int)MetaDataLoader.Instance.GetConfigValue(ConfigKey.daily_mission_all_clear).value, AnalyticsManager.DIA_CAT_FREE.DAILY_MISSION_ALL);
                        
                        AudioManager.PlaySFX(SFX_UI.sfx_get_dia);
                    }
                }

                // The list is saved for every matching uncleared mission, even when nothing
                // cleared.
                DataManager.Instance.SaveDailyMissionList();

                if (OnUpdateMission != null)
                {
                    OnUpdateMission();
                }
            }
        }
    }

    bool IsDailyMissionAllClear()
    {
        foreach (DailyMissionLiveData m in DataManager.Instance.DailyMissionList.liveDatas)
        {
            if (!m.clear)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Raised once per updated mission; it stays null while nothing is subscribed.
    /// </summary>
    public UnityAction OnUpdateMission;
}
