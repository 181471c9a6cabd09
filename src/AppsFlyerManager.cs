/// <summary>
/// Holds AppsFlyer attribution state. Start initializes the SDK and requests conversion data. The
/// callback stores the raw string and sets isOrganic false when it contains "Non" anywhere, true
/// otherwise.
/// </summary>
public class AppsFlyerManager : GameObjectSingleton<AppsFlyerManager>
{
    public bool isOrganic = true;
    public string conversionData = string.Empty;
    
    public void didReceiveConversionData(string conversionData) {
        this.conversionData = conversionData;
        
        if (conversionData.Contains("Non")) {
            isOrganic = false;
        }
        else {
            isOrganic = true;
        }
    }
    
    protected void Start() {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
        AppsFlyer.loadConversionData("AppsFlyerManager");
    }
}
