// Stand-in for Unity's UnityEngine.Analytics.Analytics (engine not available here): prints each call.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Unlike Unity, nothing is sent or queued, and the result is always Ok.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("Analytics.CustomEvent " + customEventName + " " + JsonConvert.SerializeObject(eventData));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult FlushEvents()
        {
            Console.WriteLine("Analytics.FlushEvents");
            return AnalyticsResult.Ok;
        }
    }
}
