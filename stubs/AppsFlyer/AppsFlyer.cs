// Stand-in for the AppsFlyer Unity plugin's global AppsFlyer class: prints each call.
using System;
using System.Collections.Generic;
using System.Linq;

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
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Console.WriteLine("[AppsFlyer] trackRichEvent " + eventName + " " + string.Join(" ", eventValues.Select(p => p.Key + "=" + p.Value)));
    }
}
