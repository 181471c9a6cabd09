// Stand-in for the Firebase Analytics Unity SDK (Firebase.Analytics): prints each call.
using System;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly string value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine(string.Join(" ", new[] { "[Firebase] LogEvent", name }.Concat(parameters.Select(p => p.name + "=" + p.value))));
        }

        public static void SetUserId(string userId)
        {
            Console.WriteLine("[Firebase] SetUserId " + userId);
        }
    }
}
