// Stand-in for Unity's UnityEngine.Analytics.AnalyticsResult (engine not available here).
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }
}
