// Stand-in for the game's REST server and its coupon server (neither is available here); state lives in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

const int WinPoint = 10;
const int LossPoint = 3;
const int MatchCount = 5;
string[] serverKeys = { "uid", "rank", "rankStage", "created", "lastLogin", "rewards" };
string version = Environment.GetEnvironmentVariable("GAME_SERVER_VERSION") ?? "1.0.0";
string couponSecret = Environment.GetEnvironmentVariable("GAME_COUPON_SECRET") ?? "YOUR_COUPON_SECRET";
string[] blocked = (Environment.GetEnvironmentVariable("GAME_BLOCKED_UIDS") ?? "").Split(',');

object gate = new object();
Dictionary<string, JsonObject> users = new Dictionary<string, JsonObject>();
Dictionary<string, long> settled = new Dictionary<string, long>();
Dictionary<string, string> tokens = new Dictionary<string, string>();
Dictionary<string, List<string>> matches = new Dictionary<string, List<string>>();
List<JsonObject> battles = new List<JsonObject>();
List<string> usedCoupons = new List<string>();
List<string[]> coupons = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "coupons.tsv"))
    .Skip(1).Select(line => line.Split('\t')).Where(cells => cells.Length == 5).ToList();

for (int i = 1; i <= 3; i++)
{
    JsonArray deck = new JsonArray();
    foreach (int hid in new[] { 10001, 10121, 10211, 10321, 10411 })
        deck.Add(new JsonObject { ["hid"] = hid, ["level"] = i });
    users["rival" + i] = new JsonObject
    {
        ["uid"] = "rival" + i, ["name"] = "Rival " + i, ["hid"] = 10001, ["level"] = i * 5, ["stage"] = i * 10,
        ["bp"] = i * 10, ["created"] = Now(), ["lastLogin"] = Now(), ["deck"] = deck, ["rewards"] = new JsonArray(), ["gems"] = new JsonArray()
    };
    settled["rival" + i] = Period();
}

WebApplication app = WebApplication.CreateBuilder(args).Build();
RouteGroupBuilder api = app.MapGroup("/api/v1");

api.MapPost("/auth/login", (JsonObject body) =>
{
    lock (gate)
    {
        string uid = (string)body["uid"];
        if (string.IsNullOrEmpty(uid))
            return Results.BadRequest();
        if (blocked.Contains(uid))
            return Results.StatusCode(401);

        string token = Guid.NewGuid().ToString("N");
        tokens[token] = uid;
        if (!users.ContainsKey(uid))
            return Results.Ok(new JsonObject { ["token"] = token, ["user"] = null });

        users[uid]["lastLogin"] = Now();
        return Results.Ok(new JsonObject { ["token"] = token, ["user"] = Mine(uid) });
    }
});

api.MapGet("/config", (HttpContext ctx) => Authed(ctx, caller => Results.Ok(new
{
    version,
    crossPromotion = Flag("GAME_CROSS_PROMOTION"),
    saleEnable = Flag("GAME_SALE_ENABLE"),
    pvpEnable = Flag("GAME_PVP_ENABLE"),
    serverTimestamp = Now()
})));

api.MapPut("/users/{uid}", (HttpContext ctx, string uid, JsonObject body) => SaveUser(ctx, uid, body, true));
api.MapPost("/users/{uid}", (HttpContext ctx, string uid, JsonObject body) => SaveUser(ctx, uid, body, false));

api.MapGet("/users/{uid}", (HttpContext ctx, string uid) => Authed(ctx, caller =>
{
    if (!users.ContainsKey(uid))
        return Results.NotFound();
    return Results.Ok(uid == caller ? Mine(uid) : View(users[uid]));
}));

api.MapGet("/users", (HttpContext ctx, int start, int limit) => Authed(ctx, caller =>
    Results.Ok(Ranked("bp").Skip(Math.Max(start, 1) - 1).Take(limit).Select(View).ToList())));

api.MapGet("/pvp/matching", (HttpContext ctx, bool? refresh) => Authed(ctx, caller =>
{
    if (!users.ContainsKey(caller))
        return Results.NotFound();
    if (refresh == true || !matches.ContainsKey(caller))
    {
        List<JsonObject> ranked = Ranked("bp");
        int mine = ranked.IndexOf(users[caller]);
        matches[caller] = ranked.Where(u => u != users[caller] && u["deck"].AsArray().Count > 0)
            .OrderBy(u => Math.Abs(ranked.IndexOf(u) - mine)).Take(MatchCount * 2)
            .OrderBy(u => Random.Shared.Next()).Take(MatchCount)
            .Select(u => (string)u["uid"]).ToList();
    }
    return Results.Ok(matches[caller].Select(uid => View(users[uid])).ToList());
}));

api.MapPut("/pvp/battles", (HttpContext ctx, JsonObject body) => Authed(ctx, caller =>
{
    string opponent = (string)body["uid"];
    if (!users.ContainsKey(caller) || opponent == null || opponent == caller || !users.ContainsKey(opponent))
        return Results.BadRequest();

    JsonObject battle = new JsonObject
    {
        ["id"] = (battles.Count + 1).ToString(), ["offenseUid"] = caller, ["defenceUid"] = opponent,
        ["created"] = Now(), ["status"] = "started"
    };
    SetBattleUsers(battle, null);
    battles.Add(battle);
    return Results.Ok(battle.DeepClone());
}));

api.MapPost("/pvp/battles/{id}", (HttpContext ctx, string id, JsonObject body) => Authed(ctx, caller =>
{
    JsonObject battle = battles.Find(b => (string)b["id"] == id);
    if (battle == null)
        return Results.NotFound();

    string winner = (string)body["uid"];
    string offense = (string)battle["offenseUid"];
    string defence = (string)battle["defenceUid"];
    if (caller != offense || (string)battle["status"] != "started" || (winner != offense && winner != defence))
        return Results.BadRequest();

    string loser = winner == offense ? defence : offense;
    users[winner]["bp"] = Int(users[winner], "bp") + WinPoint;
    users[loser]["bp"] = Int(users[loser], "bp") + LossPoint;
    battle["status"] = "finished";
    SetBattleUsers(battle, winner);
    return Results.Ok(battle.DeepClone());
}));

api.MapGet("/pvp/battles", (HttpContext ctx) => Authed(ctx, caller =>
    Results.Ok(battles.Where(b => (string)b["status"] == "finished" && ((string)b["offenseUid"] == caller || (string)b["defenceUid"] == caller))
        .Reverse().Take(30).Select(b => b.DeepClone()).ToList())));

api.MapPost("/pvp/rewards/{uid}", (HttpContext ctx, string uid, JsonObject body) => Authed(ctx, caller =>
{
    if (caller != uid || !users.ContainsKey(uid))
        return Results.StatusCode(403);

    Mine(uid);
    JsonNode reward = users[uid]["rewards"].AsArray().FirstOrDefault(r => (string)r["rewardDate"] == (string)body["rewardDate"]);
    if (reward == null || (bool)reward["rewarded"])
        return Results.BadRequest();

    reward["rewarded"] = true;
    return Results.Ok(Mine(uid));
}));

app.MapGet("/coupons", (string cid, string uid, string secret) =>
{
    lock (gate)
    {
        List<string[]> rows = coupons.Where(cells => cells[0] == cid).ToList();
        string error = null;
        if (secret != couponSecret)
            error = "invalid_secret";
        else if (rows.Count == 0 || string.IsNullOrEmpty(uid))
            error = "coupon_not_found";
        else if (DateTime.ParseExact(rows[0][3], "yyyy-MM-dd", CultureInfo.InvariantCulture) < DateTime.UtcNow.Date)
            error = "coupon_expired";
        else if (usedCoupons.Contains(cid + "\t" + uid))
            error = "coupon_already_used";
        else if (int.Parse(rows[0][4]) > 0 && usedCoupons.Count(used => used.StartsWith(cid + "\t")) >= int.Parse(rows[0][4]))
            error = "coupon_pub_already_used";

        if (error != null)
            return Results.Ok(new { error = new { code = "coupon/" + error, message = error.Replace('_', ' ') }, rewards = new object[0] });

        usedCoupons.Add(cid + "\t" + uid);
        return Results.Ok(new { error = new { }, rewards = rows.Select(cells => new { type = cells[1], value = int.Parse(cells[2]) }) });
    }
});

app.Run();

long Now()
{
    return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
}

long Season()
{
    return long.Parse(Environment.GetEnvironmentVariable("GAME_PVP_SEASON_SECONDS") ?? "86400");
}

long Period()
{
    return DateTimeOffset.UtcNow.ToUnixTimeSeconds() / Season();
}

bool Flag(string name)
{
    return Environment.GetEnvironmentVariable(name) != "false";
}

int Int(JsonObject user, string key)
{
    return user[key] == null ? 0 : (int)user[key];
}

List<JsonObject> Ranked(string key)
{
    return users.Values.OrderByDescending(u => Int(u, key)).ThenBy(u => (long)u["created"]).ToList();
}

JsonObject View(JsonObject user)
{
    JsonObject view = (JsonObject)user.DeepClone();
    view["rank"] = Ranked("bp").IndexOf(user) + 1;
    view["rankStage"] = Ranked("stage").IndexOf(user) + 1;
    return view;
}

// The caller's own view; a PvP season that ended since the last look leaves a reward for the rank held.
JsonObject Mine(string uid)
{
    JsonObject user = users[uid];
    long period = Period();
    if (settled[uid] < period)
    {
        string date = DateTimeOffset.FromUnixTimeSeconds((period - 1) * Season()).UtcDateTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        user["rewards"].AsArray().Insert(0, new JsonObject { ["rewardDate"] = date, ["rewarded"] = false, ["rank"] = Ranked("bp").IndexOf(user) + 1 });
        settled[uid] = period;
    }
    return View(user);
}

void SetBattleUsers(JsonObject battle, string winner)
{
    JsonArray list = new JsonArray();
    foreach (string position in new[] { "offense", "defence" })
    {
        JsonObject user = View(users[(string)battle[position + "Uid"]]);
        user["position"] = position;
        user["win"] = (string)user["uid"] == winner;
        list.Add(user);
    }
    battle["users"] = list;
}

IResult Authed(HttpContext ctx, Func<string, IResult> handle)
{
    lock (gate)
    {
        string header = ctx.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header.Substring(7), out string caller))
            return Results.StatusCode(401);
        return handle(caller);
    }
}

IResult SaveUser(HttpContext ctx, string uid, JsonObject body, bool create)
{
    return Authed(ctx, caller =>
    {
        if (caller != uid)
            return Results.StatusCode(403);
        if (!users.TryGetValue(uid, out JsonObject user))
        {
            if (!create)
                return Results.NotFound();
            users[uid] = user = new JsonObject { ["uid"] = uid, ["created"] = Now(), ["lastLogin"] = Now(), ["rewards"] = new JsonArray() };
            settled[uid] = Period();
        }
        foreach (KeyValuePair<string, JsonNode> pair in body.Where(p => !serverKeys.Contains(p.Key)).ToList())
            user[pair.Key] = pair.Value?.DeepClone();
        user["deck"] ??= new JsonArray();
        user["gems"] ??= new JsonArray();
        return Results.Ok(Mine(uid));
    });
}
