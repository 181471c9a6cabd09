/*
 * Records gameplay and monetization events for two backends. One is Unity Analytics custom events,
 * which carry the player's uid, level, stage and rebirth count. The other is AppsFlyer rich
 * events, sent through InAppEvent.log with string-only parameters. Every method reads player state
 * from the DataManager singleton at call time, so that singleton must exist with UserData loaded
 * before any call. Most methods return at once in the editor. High-frequency events share
 * flushCount and flush in batches of MAX_FLUSH_COUNT, while rarer events flush immediately.
 */
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager
{
    /// <summary>
    /// Batch size for the counted methods: the tenth counted call since the last reset triggers a
    /// flush.
    /// </summary>
    private static readonly int MAX_FLUSH_COUNT = 10;
    /// <summary>
    /// Shared by QuestUp, HeroLevelUp, HeroForceUp, PurchaseTreasure, TreasureUp and Training, so
    /// their calls count toward one batch together. The immediate flushes in other methods do not
    /// reset it.
    /// </summary>
    private static int flushCount = 0;

    /// <summary>
    /// Logs an ad request to Unity and, for reward and interstitial ads only, an AppsFlyer event;
    /// any other ad type gets only the Unity event. rewardType is used only for reward ads, and dia
    /// and key only for interstitials, where they default to 0 when omitted.
    /// </summary>
    public static void RequestShowAd(ADType type, ADRewardType rewardType, ADPlacement placement, bool played, int dia = 0, int key = 0) {
        if(Application.isEditor) return;
        
        string eventName = "ShowAD";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "type", type.ToString() },
            { "placement", placement.ToString() },
            { "played", played }
        });
        // Ad events flush at once instead of joining the counted batch.
        Analytics.FlushEvents();

        // Reward requests go out as ca_ad_rv_requested together with the fill result, so a request
        // whose ad did not play is still reported.
        if (type == ADType.REWARD) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("ca_reward_type", rewardType.ToString());
            parameters.Add("ca_placement_id", placement.ToString());
            parameters.Add("info_user_level", GameObjectSingleton<DataManager>.Instance.UserData.level.ToString());
            parameters.Add("info_user_acc_login", GameObjectSingleton<DataManager>.Instance.UserData.loginDay.ToString());
            parameters.Add("info_user_date", GameObjectSingleton<DataManager>.Instance.UserData.PastDaySinceJoin().ToString());
            parameters.Add("info_user_stage", GameObjectSingleton<DataManager>.Instance.UserData.stage.ToString());
            // Converts the bool to "1" or "0" because these AppsFlyer parameters are all strings.
            parameters.Add("info_fill", (played ? 1 : 0).ToString());
            InAppEvent.log("ca_ad_rv_requested", parameters);
        }
        else if(type == ADType.INTERSTITIAL) {
            // ca_ad_interstitial_impression
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Reward amounts are reported for interstitials even though the type is not REWARD;
            // both are "0" when the caller leaves them out.
            parameters.Add("ca_reward_DIA", dia.ToString());
            parameters.Add("ca_reward_KEY", key.ToString());
            parameters.Add("ca_placement_id", placement.ToString());
            parameters.Add("info_user_level", GameObjectSingleton<DataManager>.Instance.UserData.level.ToString());
            parameters.Add("info_user_acc_login", GameObjectSingleton<DataManager>.Instance.UserData.loginDay.ToString());
            parameters.Add("info_user_date", GameObjectSingleton<DataManager>.Instance.UserData.PastDaySinceJoin().ToString());
            parameters.Add("info_user_stage", GameObjectSingleton<DataManager>.Instance.UserData.stage.ToString());
            InAppEvent.log("ca_ad_interstitial_impression", parameters);
        }
    }

    /// <summary>
    /// Reports only completed rewarded views: an interstitial exit, or a reward ad closed without
    /// rewarding, logs nothing. It has no editor check, so in the editor the call still reaches
    /// InAppEvent.log, which sends only while logEnabled is set.
    /// </summary>
    public static void ExitAd(ADType type, ADRewardType rewardType, ADPlacement placement, bool rewarded) {
        if (type == ADType.REWARD && rewarded) {
            //ca_ad_rv_completed
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("ca_reward_type", rewardType.ToString());
            parameters.Add("ca_placement_id", placement.ToString());
            parameters.Add("info_user_level", GameObjectSingleton<DataManager>.Instance.UserData.level.ToString());
            parameters.Add("info_user_acc_login", GameObjectSingleton<DataManager>.Instance.UserData.loginDay.ToString());
            parameters.Add("info_user_date", GameObjectSingleton<DataManager>.Instance.UserData.PastDaySinceJoin().ToString());
            parameters.Add("info_user_stage", GameObjectSingleton<DataManager>.Instance.UserData.stage.ToString());
            InAppEvent.log("ca_ad_rv_completed", parameters);
        }
    }

    /// <summary>
    /// key, heroP and isDouble are sent unchanged next to the common player fields, and the event
    /// flushes at once.
    /// </summary>
    public static void Rebirth(int key, long heroP, bool isDouble) {
        if(Application.isEditor) return;
        
        string eventName = "Rebirth";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "key", key },
            { "heroP", heroP },
            { "double", isDouble }
        });
        Analytics.FlushEvents();
    }

    /// <summary>
    /// days reports whatever UserData.loginDay holds at the moment of the call.
    /// </summary>
    public static void Login() {
        if(Application.isEditor) return;
        
        string eventName = "Login";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "days", GameObjectSingleton<DataManager>.Instance.UserData.loginDay }
        });
        Analytics.FlushEvents();
    }

    /// <summary>
    /// qlevel is a long, so large quest levels are sent without truncation; this event counts
    /// toward the shared batch.
    /// </summary>
    public static void QuestUp(int qid, long level) {
        if(Application.isEditor) return;
        
        string eventName = "QuestUp";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "qid", qid },
            { "qlevel", level }
        });
        // Example: with flushCount at 9, this call raises it to 10, resets it to 0 and flushes.
        // Any call that leaves it below 10 only queues the event.
        flushCount++;
        if(flushCount >= MAX_FLUSH_COUNT) {
            flushCount = 0;
            Analytics.FlushEvents();
        }
    }

    /// <summary>
    /// Sent as LevelUp with herolevel and forceLv. The payload has the same shape as HeroForceUp,
    /// so only the event name tells the two apart.
    /// </summary>
    public static void HeroLevelUp(int heroId, long level, long forceLv) {
        if(Application.isEditor) return;
        
        string eventName = "LevelUp";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "heroId", heroId },
            { "herolevel", level },
            { "forceLv", forceLv },
        });
        flushCount++;
        if(flushCount >= MAX_FLUSH_COUNT) {
            flushCount = 0;
            Analytics.FlushEvents();
        }
    }

    public static void HeroForceUp(int heroId, long level, long forceLv) {
        if(Application.isEditor) return;
        
        string eventName = "ForceUp";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "heroId", heroId },
            { "herolevel", level },
            { "forceLv", forceLv },
        });
        flushCount++;
        if(flushCount >= MAX_FLUSH_COUNT) {
            flushCount = 0;
            Analytics.FlushEvents();
        }
    }

    /// <summary>
    /// Hero purchases flush immediately rather than being batched.
    /// </summary>
    public static void PurchaseHero(int heroId) {
        if(Application.isEditor) return;
        
        string eventName = "PurchaseHero";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "heroId", heroId }
        });
        Analytics.FlushEvents();
    }

    /// <summary>
    /// Unlike PurchaseHero, treasure purchases join the counted batch.
    /// </summary>
    public static void PurchaseTreasure(int tid) {
        if(Application.isEditor) return;
        
        string eventName = "PurchaseTreasure";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "tid", tid }
        });
        flushCount++;
        if(flushCount >= MAX_FLUSH_COUNT) {
            flushCount = 0;
            Analytics.FlushEvents();
        }
    }

    /// <summary>
    /// Uses the same tid and tlevel keys as Training; the event name distinguishes them.
    /// </summary>
    public static void TreasureUp(int tid, int level) {
        if(Application.isEditor) return;
        
        string eventName = "TreasureUp";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "tid", tid },
            { "tlevel", level }
        });
        flushCount++;
        if(flushCount >= MAX_FLUSH_COUNT) {
            flushCount = 0;
            Analytics.FlushEvents();
        }
    }

    /// <summary>
    /// BossDungeonManager.HandleResult passes the dungeon's tab and difficulty here, with clear
    /// false for both a timeout and a lost castle.
    /// </summary>
    public static void DungeonPlay(int tab, int dlevel, bool clear) {
        if(Application.isEditor) return;
        
        string eventName = "DungeonPlay";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "tab", tab },
            { "dlevel", dlevel },
            { "clear", clear }
        });
        Analytics.FlushEvents();
    }

    public static void Training(int tid, int level) {
        if(Application.isEditor) return;
        
        string eventName = "Training";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "tid", tid },
            { "tlevel", level }
        });
        flushCount++;
        if(flushCount >= MAX_FLUSH_COUNT) {
            flushCount = 0;
            Analytics.FlushEvents();
        }
    }

    /// <summary>
    /// The key and dia amounts are sent as given, and the event flushes immediately.
    /// </summary>
    public static void OpenChest(int key, int dia) {
        if(Application.isEditor) return;

        string eventName = "OpenChest";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "key", key },
            { "dia", dia }
        });
        Analytics.FlushEvents();
    }

    /// <summary>
    /// Purchase revenue goes only to AppsFlyer as af_purchase; no Unity event is recorded. revenue
    /// and currency are passed through as the strings given.
    /// </summary>
    public static void PurchaseDia(string revenue, string currency, string content_id) {
        if(Application.isEditor) return;
        
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("af_revenue", revenue);
        // Each purchase is reported as a quantity of one.
        parameters.Add("af_quantity", 1.ToString());
        parameters.Add("af_currency", currency);
        parameters.Add("af_content_id", content_id);
        parameters.Add("info_user_level", GameObjectSingleton<DataManager>.Instance.UserData.level.ToString());
        parameters.Add("info_user_acc_login", GameObjectSingleton<DataManager>.Instance.UserData.loginDay.ToString());
        parameters.Add("info_user_date", GameObjectSingleton<DataManager>.Instance.UserData.PastDaySinceJoin().ToString());
        parameters.Add("info_user_stage", GameObjectSingleton<DataManager>.Instance.UserData.stage.ToString());
        
        InAppEvent.log("af_purchase", parameters);
    }

    /// <summary>
    /// Categories of free diamond income. Only member names reach analytics, and the numbering runs
    /// from 1 to PVP_REWARD at 10.
    /// </summary>
    public enum DIA_CAT_FREE
    {
        COUPON = 1,
        LOGIN_REWARD,
        DAILY_REWARD,
        FIRST_REBIRTH_REWARD,
        OPEN_CHEST,
        DAILY_MISSION,
        DAILY_MISSION_ALL,
        TIME_REWARD,
        CPC_REWARD,
        PVP_REWARD,
    }

    /// <summary>
    /// Paid categories are numbered 11 to 15, above the free range. The free flag that GetDia sends
    /// also separates them in reports.
    /// </summary>
    public enum DIA_CAT_PAID
    {
        SPECIAL_1 = 11,
        DIA_SHOP = 12,
        CHEST_UP = 13,
        GROWTH_PACKAGE_01 = 14,
        GROWTH_PACKAGE_02 = 15
    }

    /// <summary>
    /// Ways diamonds are spent, numbered 1 to 9. These values overlap the free categories, but
    /// UseDia sends only the member name.
    /// </summary>
    public enum DIA_CAT_USE
    {
        REBIRTH_DOUBLE = 1,
        BUY_HERO,
        BUY_HERO_SLOT,
        NEW_HERO_REFRESH,
        SPEED_BUFF,
        GOLD_BUFF,
        TREASURE,
        TRAINING,
        ADVANCEMENT
    }

    /// <summary>
    /// Spending events flush immediately; the category is the member name, for example
    /// "SPEED_BUFF".
    /// </summary>
    public static void UseDia(int amount, DIA_CAT_USE cat) {
        if(Application.isEditor) return;
        
        string eventName = "UseDia";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "amount", amount },
            { "category", cat.ToString() }
        });
        Analytics.FlushEvents();
    }

    /// <summary>
    /// The two public overloads choose the free flag by enum type, so a paid category can never be
    /// reported as free.
    /// </summary>
    public static void GetDia(int amount, DIA_CAT_FREE cat) {
        GetDia(amount, cat.ToString(), true);
    }

    public static void GetDia(int amount, DIA_CAT_PAID cat) {
        GetDia(amount, cat.ToString(), false);
    }

    /// <summary>
    /// Shared body for both overloads. cat already holds the enum member's name, and calling
    /// ToString on a string returns the same text.
    /// </summary>
    private static void GetDia(int amount, string cat, bool free) {
        if(Application.isEditor) return;
        
        string eventName = "GetDia";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>() { 
            { "uid", GameObjectSingleton<DataManager>.Instance.UserData.uid },
            { "level", GameObjectSingleton<DataManager>.Instance.UserData.level },
            { "stage", GameObjectSingleton<DataManager>.Instance.UserData.stage },
            { "rCount", GameObjectSingleton<DataManager>.Instance.UserData.rebirthCount },
            { "amount", amount },
            { "category", cat.ToString() },
            { "free", free }
        });
        Analytics.FlushEvents();
    }
}
