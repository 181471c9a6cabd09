/*
 * Serializable shapes for the backend's JSON. Reply types such as NTLoginInfo, NTUser, NTConfig
 * and NTBattleInfo are filled from server responses, and the Param types are serialized as request
 * bodies. Field names act as the JSON keys, so renaming a field changes what is sent or read.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class CouponReward
{
	public string type;
	public int value;
}

[Serializable]
public class NetworkCouponResult
{
	public NetworkError error;
	public CouponReward[] rewards;
}

[Serializable]
public class NetworkError
{
	public string code;
	public string message;
}

[Serializable]
public class NTLoginInfo
{
	public string token;
	public NTUser user;
}

[Serializable]
public class NTUser
{
	public string uid;
	public string name;

	/// <summary>
	/// Defaults to int.MaxValue, so a rank that is never assigned counts as the worst and cannot
	/// lower the saved best in UpdateUser.
	/// </summary>
	public int rank = int.MaxValue;
	public int rankStage = int.MaxValue;
	public int hid;
	public int fid;
	public int stage;
	public int level;

	public List<NTDeck> deck;

	public long lastLogin;
	public long created;
	public List<NTRewards> rewards;

	public int dia;
	public int hp;
	public int key;
	public int bp;

	public bool chestup;
	public bool gpack1;
	public bool gpack2;

	public int rebirth;
	public int loginDay;
	public int chestOpen;
	public int interAd;
	public int rewardAd;

	public List<NTGem> gems;
}

[Serializable]
public class NTRewards
{
	public string rewardDate;
	public bool rewarded;
	public int rank;
}

[Serializable]
public class NTDeck
{
	public int hid;
	public int level;

	/// <summary>
	/// Sent as strings formatted by ToString(1) in CreateUserParam.
	/// </summary>
	public string atk;
	public string def;
	public string hp;

	public float critical;
	public float criRate;
	public float range;
	public float atkSpeedUp;
	public float speedUp;

	/// <summary>
	/// Parameterless constructor, kept alongside the other so deserializers can create empty
	/// instances.
	/// </summary>
	public NTDeck() { }

	public NTDeck(int hid, int level)
	{
		this.hid = hid;
		this.level = level;
	}
}

[Serializable]
public class NTConfig
{
	public string version;
	public bool crossPromotion;
	public bool saleEnable;
	public bool pvpEnable;
	/// <summary>
	/// Passed to GameManager.SetServerTime whenever a config arrives.
	/// </summary>
	public long serverTimestamp;
}

[Serializable]
class NTLoginParam
{
	/// <summary>
	/// Body of the auth/login request, holding the sid, or the uid in the editor.
	/// </summary>
	public string uid;

	public NTLoginParam(string uid)
    {
		this.uid = uid;
    }
}

[Serializable]
public class NTUserParam
{
	public string name;
	public int level;
	public int hid;
	public int fid;
	public int stage;
	public List<NTDeck> deck;
	public int dia;
	public int hp;
	public int key;
	public int bp;
	public bool chestup;
	public bool gpack1;
	public bool gpack2;
	public int rebirth;
	public int loginDay;
	public int chestOpen;
	public int interAd;
	public int rewardAd;
	public string version;
	public bool isOrganic;
	public string cvrStr;
	public List<NTGem> gems;
}

[Serializable]
public class NTGem
   {
	public int id;
	public int amount;
   }

[Serializable]
public class NTRankingParam
   {
	public int start;
	public int limit;

	public NTRankingParam() { }

	public NTRankingParam(int start, int limit)
       {
		this.start = start;
		this.limit = limit;
       }
   }

/// <summary>
/// Inherits every NTUser field, including the int.MaxValue rank defaults, and adds the player's
/// side and outcome in one battle.
/// </summary>
[Serializable]
public class NTBattleUser : NTUser
{
	public string position;
	public bool win;
}

[Serializable]
public class NTBattleInfo
{
	public string id;
	public string offenseUid;
	public string defenceUid;
	public long created;
	public string status;

	public List<NTBattleUser> users;
}

[Serializable]
public class NTBattleParam
   {
	/// <summary>
	/// Carries the opponent's uid in RequestBattle and the winner's uid in BattleResult.
	/// </summary>
	public string uid;
   }

[Serializable]
public class NTRewardParam
   {
	public string rewardDate;
   }
