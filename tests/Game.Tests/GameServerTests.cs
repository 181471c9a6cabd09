using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using Newtonsoft.Json;
using UnityEngine.Events;
using Xunit;

// The game server stand-in, reached through the game's own RestApi (its coroutines driven by hand) and JsonHelper,
// and for coupons through a plain GET as WWW makes it.
public class GameServerTests
{
    private static string Api(string path)
    {
        return GameRun.ServerUrl + "/api/v1/" + path;
    }

    private static (bool success, string text) Run(Func<UnityAction<bool, string>, IEnumerator> request)
    {
        bool success = false;
        string text = null;
        IEnumerator routine = request((s, t) => { success = s; text = t; });
        while (routine.MoveNext())
            Thread.Sleep(1);
        return (success, text);
    }

    private static string Login(string uid)
    {
        var (success, text) = Run(done => RestApi.Post(Api("auth/login"), null, JsonConvert.SerializeObject(new { uid }), done));
        Assert.True(success);
        NTLoginInfo info = text.FromJson<NTLoginInfo>();
        Assert.Null(info.user);
        return info.token;
    }

    private static NTUser PutUser(string uid, string token, NTUserParam param, bool create)
    {
        string json = JsonConvert.SerializeObject(param);
        var (success, text) = Run(done => create ? RestApi.PutWithToken(Api("users/" + uid), token, json, done) : RestApi.Post(Api("users/" + uid), token, json, done));
        Assert.True(success);
        return text.FromJson<NTUser>();
    }

    private static string Get(string path, string token)
    {
        var (success, text) = Run(done => RestApi.GetWithToken(Api(path), token, done));
        Assert.True(success, text);
        return text;
    }

    [Fact]
    public void LoginCreateUpdateRankMatchBattleAndResult()
    {
        string a = "a-" + Guid.NewGuid().ToString("N");
        string b = "b-" + Guid.NewGuid().ToString("N");
        string tokenA = Login(a);
        string tokenB = Login(b);

        Assert.Equal((false, "401"), Run(done => RestApi.GetWithToken(Api("config"), null, done)));
        NTConfig config = Get("config", tokenA).FromJson<NTConfig>();
        Assert.Equal("1.0.0", config.version);
        Assert.True(config.pvpEnable);
        Assert.True(Math.Abs(config.serverTimestamp - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) < 60000);

        NTUserParam param = new NTUserParam { name = "A", level = 3, deck = new List<NTDeck> { new NTDeck(10001, 2) { atk = "12.5" } } };
        NTUser created = PutUser(a, tokenA, param, true);
        Assert.Equal(a, created.uid);
        Assert.Equal("12.5", created.deck[0].atk);
        param.name = "B";
        PutUser(b, tokenB, param, true);

        param.name = "A2";
        param.bp = 5;
        NTUser updated = PutUser(a, tokenA, param, false);
        Assert.Equal("A2", updated.name);
        Assert.Equal(5, updated.bp);

        List<NTUser> ranking = JsonConvert.DeserializeObject<List<NTUser>>(Get("users?start=1&limit=100", tokenB));
        for (int i = 0; i < ranking.Count; i++)
            Assert.Equal(i + 1, ranking[i].rank);
        Assert.True(ranking.FindIndex(u => u.uid == a) < ranking.FindIndex(u => u.uid == b));

        NTUser[] matching = Get("pvp/matching?refresh=true", tokenB).FixJson().ListFromJson<NTUser>();
        Assert.Contains(matching, u => u.uid == a);
        Assert.DoesNotContain(matching, u => u.uid == b);

        string opponent = JsonConvert.SerializeObject(new NTBattleParam { uid = a });
        var (started, startText) = Run(done => RestApi.PutWithToken(Api("pvp/battles"), tokenB, opponent, done));
        Assert.True(started);
        NTBattleInfo battle = startText.FromJson<NTBattleInfo>();
        Assert.Equal(b, battle.offenseUid);
        Assert.Equal(10001, battle.users.Find(u => u.uid == battle.defenceUid).deck[0].hid);

        string winner = JsonConvert.SerializeObject(new NTBattleParam { uid = b });
        var (posted, resultText) = Run(done => RestApi.Post(Api("pvp/battles/" + battle.id), tokenB, winner, done));
        Assert.True(posted);
        NTBattleInfo result = resultText.FromJson<NTBattleInfo>();
        Assert.Equal("finished", result.status);
        Assert.True(result.users.Find(u => u.uid == b).win);
        Assert.Equal(10, result.users.Find(u => u.uid == b).bp);
        Assert.Equal(8, result.users.Find(u => u.uid == a).bp);
        Assert.True(result.users.Find(u => u.uid == b).rank < result.users.Find(u => u.uid == a).rank);
        Assert.Equal((false, "400"), Run(done => RestApi.Post(Api("pvp/battles/" + battle.id), tokenB, winner, done)));

        NTBattleInfo[] records = Get("pvp/battles", tokenA).FixJson().ListFromJson<NTBattleInfo>();
        Assert.Contains(records, r => r.id == battle.id && r.defenceUid == a);
    }

    [Fact]
    public void CouponsAnswerRewardsAndTheErrorsTheGameKnows()
    {
        using (HttpClient client = new HttpClient())
        {
            Func<string, string, NetworkCouponResult> redeem = (code, uid) => JsonConvert.DeserializeObject<NetworkCouponResult>(
                client.GetStringAsync(GameRun.ServerUrl + "/coupons?cid=" + code + "&uid=" + uid + "&secret=YOUR_COUPON_SECRET").Result);

            NetworkCouponResult good = redeem("WHKEY5", "u1");
            Assert.Null(good.error.message);
            Assert.Equal("KEY", good.rewards[0].type);
            Assert.Equal(5, good.rewards[0].value);
            Assert.Equal("coupon/coupon_already_used", redeem("WHKEY5", "u1").error.code);
            Assert.Null(redeem("WHKEY5", "u2").error.message);
            Assert.Equal("coupon/coupon_expired", redeem("WHOLD", "u1").error.code);
            Assert.Equal("coupon/coupon_not_found", redeem("WHNOPE", "u1").error.code);
            Assert.Null(redeem("WHFIRST", "u1").error.message);
            Assert.Equal("coupon/coupon_pub_already_used", redeem("WHFIRST", "u2").error.code);
        }
    }
}
