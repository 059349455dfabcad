// Stand-in for the game's servers (the database php, the push php folder, the content server) in one HttpListener on 127.0.0.1:
// keeps posted save fields and inbox string sets per table and UserId in memory (gone at exit), checks no account or password,
// sends no push notification, serves the level balance files from the folder named by the GAME_CONTENT_DIR setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

public static class GameServer
{
	// The game's save table answers a download as <SaveGameData>; any other table as an element of its own name.
	const string saveTable = "GameData";
	static readonly string[] control = { "mode", "updateMode", "username", "password", "tableName", "UserId" };

	static readonly object gate = new object();
	static string baseUrl;
	static HttpListener listener;
	static Dictionary<string, Item> items = new Dictionary<string, Item>();

	class Item
	{
		public Dictionary<string, string> fields = new Dictionary<string, string>();
		public Dictionary<string, List<string>> sets = new Dictionary<string, List<string>>();
	}

	// Starts once on a free port; returns the base URL, e.g. "http://127.0.0.1:40123/".
	public static string Start()
	{
		lock (gate)
		{
			if (baseUrl != null)
				return baseUrl;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
			baseUrl = "http://127.0.0.1:" + port + "/";
			return baseUrl;
		}
	}

	static void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			int status = 200;
			string answer;
			try
			{
				lock (gate)
					answer = Answer(context.Request, ref status);
			}
			catch (Exception e)
			{
				status = 500;
				answer = e.Message;
			}
			byte[] body = Encoding.UTF8.GetBytes(answer);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	static string Answer(HttpListenerRequest request, ref int status)
	{
		string name = request.Url.AbsolutePath.Substring(request.Url.AbsolutePath.LastIndexOf('/') + 1);
		Dictionary<string, string> form = ReadForm(request);
		switch (name)
		{
		case "DynamoDB.php":
			return Database(form, ref status);
		case "SendPushNotifToFriend.php":
			return "No push service here: nothing sent to " + Get(form, "userReceivingMsgFBId");
		case "LevelBalanceVersion.txt":
		case "LevelBalance.xml":
			string folder = Environment.GetEnvironmentVariable("GAME_CONTENT_DIR");
			string path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, name);
			if (path != null && File.Exists(path))
				return File.ReadAllText(path);
			if (name == "LevelBalanceVersion.txt")
				return "0";
			break;
		}
		status = 404;
		return "not found: " + name;
	}

	static string Database(Dictionary<string, string> form, ref int status)
	{
		string table = Get(form, "tableName");
		string user = Get(form, "UserId");
		string mode = Get(form, "mode");
		if (table == "" || user == "")
		{
			status = 400;
			return "tableName and UserId are needed";
		}
		if (mode == "download")
		{
			Item found = Find(table, user, false);
			return found == null ? "" : ToXml(table, found);
		}
		Item item = Find(table, user, true);
		IEnumerable<KeyValuePair<string, string>> values = form.Where(p => !control.Contains(p.Key));
		if (mode == "upload" || mode == "update")
		{
			foreach (KeyValuePair<string, string> p in values)
				item.fields[p.Key] = p.Value;
			item.fields["SaveDate"] = XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);
			return "saved";
		}
		if (mode == "updateStringSet")
		{
			// Fields "<name>StringSet", "<name>StringSet0", "<name>StringSet1"...: one set; the value "null" is no string.
			string updateMode = Get(form, "updateMode");
			foreach (IGrouping<string, KeyValuePair<string, string>> set in values.GroupBy(p => p.Key.TrimEnd("0123456789".ToCharArray())))
			{
				List<string> strings = set.Select(p => p.Value).Where(v => v != "null").ToList();
				List<string> kept;
				if (!item.sets.TryGetValue(set.Key, out kept) || updateMode == "PUT")
					item.sets[set.Key] = kept = new List<string>();
				kept.AddRange(strings.Where(v => !kept.Contains(v)).Distinct());
			}
			return "saved";
		}
		status = 400;
		return "unknown mode " + mode;
	}

	static Item Find(string table, string user, bool create)
	{
		Item item;
		if (!items.TryGetValue(table + "/" + user, out item) && create)
			items[table + "/" + user] = item = new Item();
		return item;
	}

	// A save's "Level:<scene>Score" field answers as <sceneScore>; a string set as its strings in <item> elements.
	static string ToXml(string table, Item item)
	{
		XElement root = new XElement(table == saveTable ? "SaveGameData" : XmlConvert.EncodeLocalName(table));
		foreach (KeyValuePair<string, string> p in item.fields)
			root.Add(new XElement(XmlConvert.EncodeLocalName(p.Key.StartsWith("Level:") ? p.Key.Substring(6) : p.Key), p.Value));
		foreach (KeyValuePair<string, List<string>> p in item.sets)
			root.Add(new XElement(XmlConvert.EncodeLocalName(p.Key), p.Value.Select(v => new XElement("item", v))));
		return root.ToString(SaveOptions.DisableFormatting);
	}

	static string Get(Dictionary<string, string> form, string key)
	{
		string value;
		return form.TryGetValue(key, out value) ? value : "";
	}

	// The posted fields, sent url-encoded.
	static Dictionary<string, string> ReadForm(HttpListenerRequest request)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		if (!request.HasEntityBody)
			return form;
		string body;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			body = reader.ReadToEnd();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] kv = pair.Split('=', 2);
			form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
		}
		return form;
	}
}
