// A plain stand-in for the Kakao game SDK (the game's server): an in-memory user, leaderboard friends, energy
// requests and game messages that a test or the host fills. Loads succeed at once; sends succeed and are recorded in
// KakaoNativeExtension.Instance.sentMessages; accepts succeed and remove the accepted messages.
using System;
using System.Collections.Generic;

public class KakaoGameUserInfo
{
	public static KakaoGameUserInfo Instance { get; private set; }

	public string user_id = "1";
	public string nickname = "Local Player";
	/// <summary>Server time in unix seconds: now, renewed by every user info load.</summary>
	public long server_time = KakaoNativeExtension.UnixNow();

	static KakaoGameUserInfo() { Instance = new KakaoGameUserInfo(); }

	internal static void Reset() { Instance = new KakaoGameUserInfo(); }
}

public class KakaoGameFriends
{
	public class LeaderboardFriend
	{
		public string userid;
		public string nickname;
		public string friendNickName;
		public int seasonScore;
		public int rank;
		public string profileImageUrl;
		public bool messageBlocked;
		public byte[] publicData;
	}

	public static KakaoGameFriends Instance { get; private set; }

	/// <summary>Friends on the leaderboard (the player too), by user id.</summary>
	public Dictionary<string, LeaderboardFriend> leaderboardFriends = new Dictionary<string, LeaderboardFriend>();

	static KakaoGameFriends() { Instance = new KakaoGameFriends(); }

	internal static void Reset() { Instance = new KakaoGameFriends(); }

	public LeaderboardFriend getLeaderboardFriend(string userid)
	{
		LeaderboardFriend friend;
		if (userid != null && leaderboardFriends.TryGetValue(userid, out friend))
			return friend;
		return null;
	}

	public void printToConsole()
	{
		foreach (KeyValuePair<string, LeaderboardFriend> kv in leaderboardFriends)
			UnityEngine.Debug.Log("Kakao friend " + kv.Key + " " + kv.Value.nickname + " rank " + kv.Value.rank + " score " + kv.Value.seasonScore);
	}
}

public class KakaoGameMessages
{
	public class GameMessage
	{
		public string messageId;
		public string senderId;
		public byte[] data;
	}

	public static KakaoGameMessages Instance { get; private set; }

	/// <summary>Messages received and not yet accepted, by message id.</summary>
	public Dictionary<string, GameMessage> gameMessages = new Dictionary<string, GameMessage>();

	static KakaoGameMessages() { Instance = new KakaoGameMessages(); }

	internal static void Reset() { Instance = new KakaoGameMessages(); }
}

public class KakaoGameInviteKit
{
	public class EnergyRequest
	{
		public string id;
		public string appUserId;
	}

	public static KakaoGameInviteKit instance { get; private set; }

	/// <summary>Friends who asked for energy, by user id; energyRequests holds a request for each.</summary>
	public Dictionary<string, KakaoGameFriends.LeaderboardFriend> energyRequestFriends = new Dictionary<string, KakaoGameFriends.LeaderboardFriend>();
	public List<EnergyRequest> energyRequests = new List<EnergyRequest>();

	static KakaoGameInviteKit() { instance = new KakaoGameInviteKit(); }

	internal static void Reset() { instance = new KakaoGameInviteKit(); }
}

public class KakaoNativeExtension
{
	/// <summary>A message the player sent: a game message (with its data), an invite, or a talk message (text).</summary>
	public class SentMessage
	{
		public string kind;
		public string receiverId;
		public string talkTemplate;
		public string gameTemplate;
		public int heart;
		public string executeUrl;
		public byte[] data;
		public string text;
	}

	public static KakaoNativeExtension Instance { get; private set; }

	public List<SentMessage> sentMessages = new List<SentMessage>();

	static KakaoNativeExtension() { Instance = new KakaoNativeExtension(); }

	/// <summary>For the host and tests: a fresh server (user, friends, messages, requests, sent list).</summary>
	public static void Reset()
	{
		Instance = new KakaoNativeExtension();
		KakaoGameUserInfo.Reset();
		KakaoGameFriends.Reset();
		KakaoGameMessages.Reset();
		KakaoGameInviteKit.Reset();
	}

	internal static long UnixNow()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	public void loadGameUserInfo(Action success, Action<string, string> fail)
	{
		KakaoGameUserInfo.Instance.server_time = UnixNow();
		if (success != null) success();
	}

	public void loadGameFriends(Action success, Action<string, string> fail)
	{
		if (success != null) success();
	}

	public void loadLeaderboard(string leaderboardKey, Action success, Action<string, string> fail)
	{
		if (success != null) success();
	}

	public void loadGameMessages(Action success, Action<string, string> fail)
	{
		if (success != null) success();
	}

	public void sendGameMessage(string receiverId, string talkTemplate, string gameTemplate, int heart, string executeUrl, byte[] data, Action success, Action<string, string> fail)
	{
		sentMessages.Add(new SentMessage { kind = "game", receiverId = receiverId, talkTemplate = talkTemplate, gameTemplate = gameTemplate,
			heart = heart, executeUrl = executeUrl, data = data == null ? null : (byte[])data.Clone() });
		if (success != null) success();
	}

	public void sendInviteGameMessage(string receiverId, string talkTemplate, string executeUrl, Action success, Action<string, string> fail)
	{
		sentMessages.Add(new SentMessage { kind = "invite", receiverId = receiverId, talkTemplate = talkTemplate, executeUrl = executeUrl });
		if (success != null) success();
	}

	public void SendMessage(string text, string receiverId, string executeUrl, Action success, Action<string, string> fail)
	{
		sentMessages.Add(new SentMessage { kind = "talk", receiverId = receiverId, text = text, executeUrl = executeUrl });
		if (success != null) success();
	}

	public void acceptGameMessage(string messageId, Action success, Action<string, string> fail)
	{
		KakaoGameMessages.Instance.gameMessages.Remove(messageId);
		if (success != null) success();
	}

	public void acceptAllGameMessages(Action success, Action<string, string> fail)
	{
		KakaoGameMessages.Instance.gameMessages.Clear();
		if (success != null) success();
	}
}
