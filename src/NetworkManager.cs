using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

using Newtonsoft.Json;

/// <summary>
/// Requests run as coroutines on this component, so they depend on its GameObject staying alive
/// until their callbacks fire.
/// </summary>
public class NetworkManager : GameObjectSingleton<NetworkManager>
{
    /// <summary>
    /// Inserted between the base URL and the endpoint path by GetApiURL.
    /// </summary>
    private readonly string apiVersion = "v1";
    /// <summary>
    /// Production base, overridable through the GAME_API_URL environment variable; used only
    /// outside the editor.
    /// </summary>
    private readonly string baseURL = Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://api-prod.example/api";
    /// <summary>
    /// Used instead of baseURL whenever Application.isEditor is true.
    /// </summary>
    private readonly string baseURL_DEV = "https://api-dev.example/api";
    /// <summary>
    /// Coupon endpoint, overridable through GAME_COUPON_URL; unlike the API bases it is used as is,
    /// without apiVersion.
    /// </summary>
    private readonly string couponURL = Environment.GetEnvironmentVariable("GAME_COUPON_URL") ?? "https://coupons.example/coupons";

    /// <summary>
    /// Static, so it is shared by every caller. It stays null until RequestLogin succeeds, and
    /// while it is null CheckConfig does nothing.
    /// </summary>
    static string token;

    /// <summary>
    /// Last server snapshot of the player, written only by UpdateUser; CreateUserParam reuses its
    /// deck when the deck is not rebuilt.
    /// </summary>
    static NTUser user;
    public static NTUser User { get { return user; } }

    /// <summary>
    /// Replaces the cached user and saves a new best PvP rank when the server rank is numerically
    /// lower. For example, a saved best of 12 and a server rank of 7 saves 7, while int.MaxValue
    /// never lowers it. newUser must not be null, since its rank is read right away.
    /// </summary>
    public static void UpdateUser(NTUser newUser)
    {
        user = newUser;

        if(user.rank < DataManager.Instance.UserData.maxPvPRanking)
        {
            DataManager.Instance.UserData.maxPvPRanking = user.rank;
            DataManager.Instance.SaveUserData();
        }
    }

    /// <summary>
    /// Runs RequestCouponToServer as a coroutine; onResult is called once, after the loading popup
    /// closes.
    /// </summary>
    public void RequestCoupon(string couponCode, UnityAction<NetworkCouponResult> onResult)
    {
        StartCoroutine(RequestCouponToServer(couponCode, onResult));
    }

    /// <summary>
    /// Skips silently when the device has no network or no token yet. On a non-null config it
    /// reports a visit and pushes the local profile without rebuilding the deck, ignoring the
    /// outcome.
    /// </summary>
    public void CheckConfig()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;
        
        if(token != null)
            RequestConfig(config =>
            {
                if(config != null)
                {
                    FirebaseManager.Instance.UserVisit();
                    UpdateNetworkUser(false, (updated) => { });
                }
            });
    }

    /// <summary>
    /// Logs in with the device id and stores the returned token before any follow-up call, so
    /// CreateNetworkUser and RequestConfig send it. If the reply has no user or uid, a server user
    /// is created first. onResult then receives the raw login JSON and the config, which is null if
    /// the config request fails. If login fails, no token is stored and the config passed is null.
    /// </summary>
    public void RequestLogin(UnityAction<string, NTConfig> onResult = null)
    {
        // CreateNetworkUser and UpdateNetworkUser make the same sid/uid choice, so the id in their
        // URLs matches the one logged in with.
        string uid = DataManager.Instance.UserData.sid;
        // Editor에서는 UID를 유저의 SID가 아닌 일반 UID로 사용.
        if (Application.isEditor)
            uid = DataManager.Instance.UserData.uid;

        NTLoginParam login = new NTLoginParam(uid);

        // Sends the current token as well, which is null on the first login.
        StartCoroutine(RestApi.Post(GetApiURL("auth/login"), token, JsonConvert.SerializeObject(login),
            (success, result) => 
            {
                if(success)
                {
                    var info = result.FromJson<NTLoginInfo>();
                    token = info.token;

                    if (info.user == null || info.user.uid == null)
                    {
                        CreateNetworkUser((created) =>
                        {
                            RequestConfig(config =>
                            {
                                onResult?.Invoke(result, config);
                            });
                        });
                        // Stops here so UpdateUser is not called with the missing user and
                        // onResult fires only once. The created flag is not checked, so config is
                        // requested even if creation failed.
                        return;
                    }

                    UpdateUser(info.user);

                    RequestConfig(config =>
                    {
                        onResult?.Invoke(result, config);
                    });
                }
                else
                {
                    onResult?.Invoke(result, null);
                }
            }));
    }

    /// <summary>
    /// The caller's callback runs before the config is applied to DataManager flags and server
    /// time, so during that callback those still hold the previous values. When CheckVersion fails,
    /// a popup sends the player to the store and quits; otherwise the main UI is refreshed if it
    /// exists.
    /// </summary>
    public void RequestConfig(UnityAction<NTConfig> configResult = null)
    {
        StartCoroutine(RestApi.GetWithToken(GetApiURL("config"), token,
            (success, result) => 
            {
                if(success)
                {
                    var info = result.FromJson<NTConfig>();
                    configResult?.Invoke(info);

                    if (info != null)
                    {
                        DataManager.Instance.IsOnCrossPromotion = info.crossPromotion;
                        DataManager.Instance.IsShopEvent = info.saleEnable;
                        DataManager.Instance.IsPvPOpen = info.pvpEnable;

                        GameManager.SetServerTime(info.serverTimestamp);


                        if (!CheckVersion(info.version))
                        {
                            string msg = MetaDataLoader.Instance.GetLocalizeText(Localize.MSG_NEED_UPDATE);
                            string title = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                            string btn = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

                            MessagePop.ShowPopup(title, msg, btn,
                                () =>
                                {
                                    Application.OpenURL("market://details?id=com.dorteria.wonderheros");
                                    Application.Quit();
                                });
                        }
                        else
                        {
                            if (UIMain.Instance != null)
                                UIMain.Instance.Refresh();
                        }
                    }
                }
                else
                {
                    configResult?.Invoke(null);
                }
            }
            ));
    }

    /// <summary>
    /// Creates the server record with PUT to users/{id}, always with a freshly built deck. A
    /// successful reply is cached through UpdateUser, and onResult receives the success flag in
    /// both cases.
    /// </summary>
    public void CreateNetworkUser(UnityAction<bool> onResult)
    {
        string uid = DataManager.Instance.UserData.sid;
        // Editor에서는 UID를 유저의 SID가 아닌 일반 UID로 사용.
        if (Application.isEditor)
            uid = DataManager.Instance.UserData.uid;

        NTUserParam userParam = CreateUserParam(true);

        StartCoroutine(RestApi.PutWithToken(GetApiURL("users/" + uid), token, JsonConvert.SerializeObject(userParam),
            (success, result) =>
            {
                if (success)
                {
                    UpdateUser(result.FromJson<NTUser>());
                }
                else
                {
                    Debug.LogWarning("fail create");
                }

                onResult?.Invoke(success);
            }));
    }

    /// <summary>
    /// Sends the same body as CreateNetworkUser but with POST. With updateDeck false, the deck from
    /// the last cached user is resent instead of being rebuilt.
    /// </summary>
    public void UpdateNetworkUser(bool updateDeck = false, UnityAction<bool> onResult = null)
    {
        string uid = DataManager.Instance.UserData.sid;

        if (Application.isEditor)
            uid = DataManager.Instance.UserData.uid;

        NTUserParam userParam = CreateUserParam(updateDeck);

        StartCoroutine(RestApi.Post(GetApiURL("users/" + uid), token, JsonConvert.SerializeObject(userParam),
            (success, result) =>
            {
                if (success)
                {
                    UpdateUser(result.FromJson<NTUser>());
                }
                else
                {
                    Debug.LogWarning("fail update");
                }

                onResult?.Invoke(success);
            }));
    }

    /// <summary>
    /// The flag becomes refresh=true or refresh=false in the query. The array reply goes through
    /// FixJson before ListFromJson, and null is passed on failure.
    /// </summary>
    public void RequestMatchingList(bool refresh, UnityAction<NTUser[]> onResult)
    {
        StartCoroutine(RestApi.GetWithToken(GetApiURL("pvp/matching?refresh=" + (refresh ? "true" : "false")), token,
            (success, result) =>
            {
                if (success)
                {
                    onResult?.Invoke(result.FixJson().ListFromJson<NTUser>());
                }
                else
                {
                    onResult?.Invoke(null);
                }
            }));
    }

    /// <summary>
    /// Paging is sent in the query string; for example, start 0 and limit 50 request
    /// users?start=0&amp;limit=50. The array reply is parsed with Newtonsoft directly, and failures
    /// log the range and pass null.
    /// </summary>
    public void LoadPvPRankingList(int start, int limit, UnityAction<List<NTUser>> onResult)
    {
        StartCoroutine(RestApi.GetWithToken(GetApiURL($"users?start={start}&limit={limit}"), token,
            (success, result) =>
            {
                if (success)
                {   
                    onResult?.Invoke(JsonConvert.DeserializeObject<List<NTUser>>(result));
                }
                else
                {
                    Debug.LogWarning($"fail load ranking : start {start} limit {limit}");
                    onResult?.Invoke(null);
                }
            }
        ));
    }

    /// <summary>
    /// Opens a battle against opponent with PUT, sending only the opponent's uid.
    /// </summary>
    public void RequestBattle(NTUser opponent, UnityAction<NTBattleInfo> onResult)
    {
        NTBattleParam par = new NTBattleParam();
        par.uid = opponent.uid;
        StartCoroutine(RestApi.PutWithToken(GetApiURL("pvp/battles"), token, JsonConvert.SerializeObject(par),
            (success, result) =>
            {
                if (success)
                {
                    onResult?.Invoke(result.FromJson<NTBattleInfo>());
                }
                else
                {
                    onResult?.Invoke(null);
                }
            }));
    }

    /// <summary>
    /// Reports the winner by POST to the battle's id, so battleInfo needs the id returned by
    /// RequestBattle.
    /// </summary>
    public void BattleResult(NTBattleInfo battleInfo, string winnerUid, UnityAction<NTBattleInfo> onResult)
    {
        NTBattleParam par = new NTBattleParam();
        par.uid = winnerUid;
        StartCoroutine(RestApi.Post(GetApiURL($"pvp/battles/{battleInfo.id}"), token, JsonConvert.SerializeObject(par),
            (success, result) =>
            {
                if (success)
                {
                    onResult?.Invoke(result.FromJson<NTBattleInfo>());
                }
                else
                {
                    onResult?.Invoke(null);
                }
            }));
    }

    /// <summary>
    /// Fetches the battle list, parsed through FixJson and ListFromJson; null on failure.
    /// </summary>
    public void GetBattleResult(UnityAction<NTBattleInfo[]> onResult)
    {
        StartCoroutine(RestApi.GetWithToken(GetApiURL($"pvp/battles"), token,
            (success, result) =>
            {
                if (success)
                {
                    Debug.Log("success GetBattleResult");
                    onResult?.Invoke(result.FixJson().ListFromJson<NTBattleInfo>());
                }
                else
                {
                    Debug.Log("fail GetBattleResult");
                    onResult?.Invoke(null);
                }
            }));
    }

    /// <summary>
    /// A non-null reply is cached through UpdateUser, so the static User then holds this uid's
    /// record.
    /// </summary>
    public void RequestUser(string uid, UnityAction<NTUser> onResult = null)
    {
        StartCoroutine(RestApi.GetWithToken(GetApiURL($"users/{uid}"), token,
            (success, result) =>
            {
                if (success)
                {
                    var user = result.FromJson<NTUser>();
                    if (user != null)
                    {
                        UpdateUser(user);
                    }
                    onResult?.Invoke(user);
                }
                else
                {
                    onResult?.Invoke(null);
                }
            }));
    }

    /// <summary>
    /// Claims the PvP reward for the given date by POST; the user in the reply is cached the same
    /// way as in RequestUser.
    /// </summary>
    public void RequestGetPvpReward(string uid, string date, UnityAction<NTUser> onResult)
    {
        NTRewardParam par = new NTRewardParam();
        par.rewardDate = date;
        StartCoroutine(RestApi.Post(GetApiURL($"pvp/rewards/{uid}"), token, JsonConvert.SerializeObject(par),
            (success, result) =>
            {
                if (success)
                {
                    var user = result.FromJson<NTUser>();
                    if (user != null)
                    {
                        UpdateUser(user);
                    }
                    onResult?.Invoke(user);
                }
                else
                {
                    onResult?.Invoke(null);
                }
            }));
    }

    /// <summary>
    /// Joins base, version and path with slashes, so config becomes base/v1/config; in the editor
    /// the dev base is always used.
    /// </summary>
    private string GetApiURL(string api)
    {
        if (Application.isEditor)
            return baseURL_DEV + "/" + apiVersion + "/" + api;
        else
            return baseURL + "/" + apiVersion + "/" + api;
    }

    /// <summary>
    /// Uses sid as the coupon key when it is set, otherwise uid. A transport error becomes a
    /// NetworkCouponResult that carries only the error message; otherwise the body is parsed with
    /// JsonUtility.
    /// </summary>
    IEnumerator RequestCouponToServer(string couponCode, UnityAction<NetworkCouponResult> onResult)
    {
        string couponKey = string.IsNullOrEmpty(DataManager.Instance.UserData.sid) ? DataManager.Instance.UserData.uid : DataManager.Instance.UserData.sid;

        string fullURL = couponURL + "?cid=" + couponCode + "&uid=" + couponKey + "&secret=" + "YOUR_COUPON_SECRET";
        LoadingPop.ShowPopup();
        WWW www = new WWW(fullURL);
        yield return www;
        // WaitForSecondsRealtime ignores Time.timeScale, so the popup stays up for two extra
        // seconds even when the game is paused.
        yield return new WaitForSecondsRealtime(2f);

        LoadingPop.HidePopup();

        var resultData = string.IsNullOrEmpty(www.error) ? JsonUtility.FromJson<NetworkCouponResult>(www.text)
            : new NetworkCouponResult() { error = new NetworkError() { message = www.error } };
        // Disposed only after its text or error has been read.
        www.Dispose();

        // Called without a null check, so onResult is required here.
        onResult(resultData);
    }

    /// <summary>
    /// Compares only the first two dot-separated numbers. It returns false when the app's major is
    /// lower, or when majors match and the app's minor is lower: app 1.4.9 against server 1.5.0
    /// gives false, and 2.0 against 1.9 gives true. Patch numbers are ignored. Any failure, such as
    /// a missing minor part or a null server string, is logged and counts as up to date.
    /// </summary>
    private bool CheckVersion(string serverVerStr)
    {
        try
        {
            var myVer = Application.version.Split('.');
            var serverVer = serverVerStr.Split('.');
            if (int.Parse(myVer[0]) < int.Parse(serverVer[0]))
                return false;

            if (int.Parse(myVer[0]) == int.Parse(serverVer[0]) && int.Parse(myVer[1]) < int.Parse(serverVer[1]))
                return false;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        return true;
    }

    /// <summary>
    /// Snapshots the local save into the upload body. With updateDeck true the deck is rebuilt from
    /// heroes whose state is LIVE, with attack, defence and hp stored as strings from ToString(1).
    /// With updateDeck false the cached server deck is reused, and it stays null if no user is
    /// cached yet.
    /// </summary>
    private NTUserParam CreateUserParam(bool updateDeck)
    {
        NTUserParam para = new NTUserParam();

        para.name = DataManager.Instance.UserData.userName;
        para.level = DataManager.Instance.UserData.level;
        para.hid = DataManager.Instance.UserData.hid;
        para.fid = DataManager.Instance.UserData.fid;
        para.stage = DataManager.Instance.UserData.maxStage;
        if(updateDeck)
        {
            para.deck = new List<NTDeck>();
            // A null hero list leaves an empty deck rather than null.
            if (DataManager.Instance.HeroLiveDatas != null)
            {
                foreach (var hero in DataManager.Instance.HeroLiveDatas.FindAll(d => d.state == HeroState.LIVE))
                {
                    NTDeck deck = new NTDeck(hero.metaId, (int)hero.forcedLevel);

                    deck.atk = DataManager.Instance.GetHeroForceAttack(hero).ToString(1);
                    deck.def = DataManager.Instance.GetHeroForceDef(hero).ToString(1);
                    deck.hp = DataManager.Instance.GetHeroForceHp(hero).ToString(1);

                    deck.critical = DataManager.Instance.GetHeroCriticalBase(hero);
                    deck.criRate = DataManager.Instance.GetHeroCriticalRate(hero);
                    deck.range = DataManager.Instance.GetHeroAttackRange(hero);
                    deck.atkSpeedUp = DataManager.Instance.GetHeroAttackSpeedUp(hero);
                    deck.speedUp = DataManager.Instance.GetHeroMoveSpeedUp(hero);

                    para.deck.Add(deck);
                }
            }
        }
        else
        {
            if (user != null)
                para.deck = user.deck;
        }

        para.dia = DataManager.Instance.UserData.dia;
        para.hp = (int)DataManager.Instance.UserData.heroP;
        para.key = DataManager.Instance.UserData.key;
        para.bp = DataManager.Instance.UserData.battleP;
        para.chestup = DataManager.Instance.UserData.chestUpgrade.purchased;
        para.gpack1 = DataManager.Instance.UserData.growthPackage01.purchased;
        para.gpack2 = DataManager.Instance.UserData.growthPackage02.purchased;
        para.rebirth = DataManager.Instance.UserData.rebirthCount;
        para.loginDay = DataManager.Instance.UserData.loginDay;
        // These values are narrowed to int by explicit casts to fit the body's int fields.
        para.chestOpen = (int)DataManager.Instance.UserData.chestOpen;
        para.interAd = (int)DataManager.Instance.UserData.interAd;
        para.rewardAd = (int)DataManager.Instance.UserData.rewardAd;

        para.version = Application.version;

        para.isOrganic = AppsFlyerManager.Instance.isOrganic;
        para.cvrStr = AppsFlyerManager.Instance.conversionData;

        // Always a non-null list, with one NTGem per saved gem; the gem enum is cast to its int
        // id.
        para.gems = new List<NTGem>();

        foreach (var item in DataManager.Instance.UserData.gemList)
        {
            NTGem itemP = new NTGem();
            itemP.id = (int)item.gem;
            itemP.amount = item.amount;
            para.gems.Add(itemP);
        }

        return para;
    }
}
