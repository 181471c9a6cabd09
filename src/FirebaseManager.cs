/*
 * Sends Firebase Analytics events and the user ID. Purchase and visit events carry the AppsFlyer
 * organic flag and conversion data. Opening the main or quest tab also logs a visit, and Start
 * sets the user ID once game data has loaded.
 */
using Firebase.Analytics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FirebaseManager : GameObjectSingleton<FirebaseManager>
{
    /// <summary>
    /// 결제가 완료되었을때 로깅한다
    /// </summary>
    public void PurchaseLogEvent(string price, string orderId, string productId, string isoCurrencyCode)
    {
        Parameter[] Parameter = {
          new Parameter("price", price),
          new Parameter("order_id", orderId),
          new Parameter("product_id", productId),
          new Parameter("iso_code", isoCurrencyCode),          
          new Parameter ("isOrganic",GameObjectSingleton<AppsFlyerManager>.Instance.isOrganic.ToString()),
          new Parameter ("conversionData",GameObjectSingleton<AppsFlyerManager>.Instance.conversionData)        
        };
        FirebaseAnalytics.LogEvent("purchase", Parameter);
    }

    /// <summary>
    /// 유저 방문시 로깅한다
    /// </summary>
    public void UserVisit()
    {
        Parameter[] Parameter = {
                new Parameter ("isOrganic",GameObjectSingleton<AppsFlyerManager>.Instance.isOrganic.ToString()),
                new Parameter ("conversionData",GameObjectSingleton<AppsFlyerManager>.Instance.conversionData)
        };
        FirebaseAnalytics.LogEvent("user_visit", Parameter);
    }

    public void OpenTab(Tab tab)
    {
        // Opening these two tabs logs a user_visit event before the open_tab event.
        if (tab == Tab.MAIN || tab == Tab.QUEST)
        {
            UserVisit();
        }

        Parameter[] Parameter = {
                new Parameter ("tab", tab.ToString()),
        };
        FirebaseAnalytics.LogEvent("open_tab", Parameter);
    }


    public void ReportFunnels(Funnel funnel)
    {
        // The event name is the enum member's name, with no parameters.
        FirebaseAnalytics.LogEvent(funnel.ToString());
    }

    public void ReportFunnels(int stage)
    {
        // Offsets the stage by 4 within the Funnel enum. For example, stage 1 reports the Funnel
        // member whose value is 5.
        FirebaseManager.Instance.ReportFunnels((Funnel)stage + 4);
    }

    /// <summary>
    /// 파이어베이스에 유저 ID를 보낸다
    /// </summary>
    protected IEnumerator Start()
    {
        yield return new WaitUntil(() => GameObjectSingleton<GameManager>.Instance.DataLoaded);

        // The editor reports uid, and device builds report sid.
        if (Application.isEditor)
        {
            FirebaseAnalytics.SetUserId(GameObjectSingleton<DataManager>.Instance.UserData.uid);
        }
        else
        {
            FirebaseAnalytics.SetUserId(GameObjectSingleton<DataManager>.Instance.UserData.sid);
        }

    }
}
