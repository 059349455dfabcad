// Stand-in for the Facebook SDK for Unity (FB, FBResult, FbDebug): no sign-in service here. The account and its friends come from the
// JSON file named by the FB_ACCOUNT_FILE setting ({"id","name","email","friends":[{"id","name","installed"}]}); no file: login is cancelled.
// Dialogs send nothing: a request or feed answers with JSON built from its arguments. Replies come one frame later, as the SDK's do.
// Only a test's own call (FailNextCallForTest) makes the next call answer an error with no text, as the SDK does when the network fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public enum OGActionType
{
	Send,
	AskFor
}

namespace Facebook
{
	public enum HttpMethod
	{
		GET
	}
}

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
	public Texture2D Texture { get; set; }
}

public static class FbDebug
{
	public static void Warn(string msg)
	{
		Debug.LogWarning(msg);
	}
}

public static class FB
{
	static JsonObject account;
	static int dialogCount;
	static List<Action> replies = new List<Action>();
	static FacebookSdkPlugin plugin;
	static string nextError;

	public static bool IsLoggedIn { get { return account != null; } }

	public static string UserId { get { return IsLoggedIn ? account["id"]?.ToString() : ""; } }

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Reply(callback, () =>
		{
			string path = Environment.GetEnvironmentVariable("FB_ACCOUNT_FILE");
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return new FBResult("{\"is_logged_in\":false,\"cancelled\":true}");
			try
			{
				account = JsonNode.Parse(File.ReadAllText(path)).AsObject();
			}
			catch (Exception e)
			{
				return new FBResult("{\"is_logged_in\":false}", "account file " + path + ": " + e.Message);
			}
			return new FBResult(new JsonObject { ["is_logged_in"] = true, ["user_id"] = UserId, ["access_token"] = "stand-in" }.ToJsonString());
		});
	}

	public static void Logout()
	{
		account = null;
	}

	public static void ActivateApp()
	{
		Debug.Log("FB: app activation (not sent: no Facebook here)");
	}

	// Graph API from the account file: /me, /me/friends, /<id>/picture (a blank picture: no art here).
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null)
	{
		Reply(callback, () =>
		{
			if (!IsLoggedIn)
				return new FBResult("", "not logged in");
			string path = query.Split('?')[0].Trim('/');
			JsonArray friends = account["friends"] as JsonArray ?? new JsonArray();
			if (path == "me")
				return new FBResult(new JsonObject(account.Where(p => p.Key != "friends").Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone()))).ToJsonString());
			if (path == "me/friends")
				return new FBResult(new JsonObject { ["data"] = friends.DeepClone() }.ToJsonString());
			if (path.EndsWith("/picture"))
				return new FBResult("") { Texture = new Texture2D(128, 128) };
			return new FBResult("", "unknown path " + path);
		});
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Reply(callback, () =>
		{
			if (!IsLoggedIn || to == null || to.Length == 0)
				return new FBResult("{\"cancelled\":true}");
			dialogCount++;
			return new FBResult(new JsonObject { ["request"] = dialogCount.ToString(), ["to"] = new JsonArray(to.Select(id => (JsonNode)id).ToArray()) }.ToJsonString());
		});
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
		Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		Reply(callback, () =>
		{
			if (!IsLoggedIn)
				return new FBResult("{\"cancelled\":true}");
			dialogCount++;
			return new FBResult(new JsonObject { ["id"] = (string.IsNullOrEmpty(toId) ? UserId : toId) + "_" + dialogCount }.ToJsonString());
		});
	}

	// Host side, for tests only: the next call answers this error.
	public static void FailNextCallForTest(string error)
	{
		nextError = error;
	}

	static void Reply(FacebookDelegate callback, Func<FBResult> answer)
	{
		string error = nextError;
		nextError = null;
		replies.Add(() =>
		{
			FBResult result = error != null ? new FBResult("", error) : answer();
			if (callback != null)
				callback(result);
		});
		if (plugin == null)
		{
			GameObject go = new GameObject("UnityFacebookSDKPlugin");
			UnityEngine.Object.DontDestroyOnLoad(go);
			plugin = go.AddComponent<FacebookSdkPlugin>();
		}
	}

	internal static void DeliverReplies()
	{
		List<Action> now = replies;
		replies = new List<Action>();
		foreach (Action reply in now)
			reply();
	}
}

// The SDK's own object: delivers the replies in its Update.
public class FacebookSdkPlugin : MonoBehaviour
{
	void Update()
	{
		FB.DeliverReplies();
	}
}
