// Stand-in for the AppsFlyer Unity plugin's global AppsFlyer class: prints each call and answers an organic install.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Console.WriteLine("[AppsFlyer] setAppsFlyerKey " + key);
    }

    public static void setAppID(string appleAppId)
    {
        Console.WriteLine("[AppsFlyer] setAppID " + appleAppId);
    }

    public static void init(string key, string callbackObject)
    {
        Console.WriteLine("[AppsFlyer] init " + key + " " + callbackObject);
    }

    public static void loadConversionData(string callbackObject)
    {
        Console.WriteLine("[AppsFlyer] loadConversionData " + callbackObject);
        foreach (MonoBehaviour mono in PlayerLoop.behaviours.ToArray())
        {
            if (mono.name == callbackObject && !mono.destroyed)
            {
                PlayerLoop.Send(mono, "didReceiveConversionData", "{\"af_status\":\"Organic\",\"is_first_launch\":\"true\"}");
            }
        }
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Console.WriteLine("[AppsFlyer] trackRichEvent " + eventName + " " + string.Join(" ", eventValues.Select(p => p.Key + "=" + p.Value)));
    }
}
