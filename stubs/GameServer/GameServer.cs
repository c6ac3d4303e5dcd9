// Stand-in for the game's server (HTTP on 127.0.0.1): logins, the account, the apple-slots spin, purchase receipts, avatars.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

// Replies are JSON. Success: {"token"?, "records": [{"model": ..., "id": ..., ...}], "events"?}.
// Failure: {"error": "NOTIFY"|"RETRY"|"REDIRECT"|"RELOAD", "title": ..., "description": ...}.
public static class GameServer
{
	class Account
	{
		public int Id, Spins, SessionId;
		public string Type, Email, Password, SocialId;
		public long Coin = StartCoins, Xp, LastWin;
	}

	const long StartCoins = 10000, PaidCoins = 50000, XpPerLevel = 1000;
	const string Room = "apple_slots";
	static readonly long[] BetsMap = { 100, 200, 500, 1000, 2000 };

	static readonly object gate = new object();
	static readonly Random random = new Random();
	static HttpListener listener;
	static int nextId;
	static List<Account> accounts;
	static Dictionary<string, Account> tokens, devices;
	static HashSet<string> paid;
	static JsonNode config;

	public static void Start(int port)
	{
		Stop();
		accounts = new List<Account>();
		tokens = new Dictionary<string, Account>();
		devices = new Dictionary<string, Account>();
		paid = new HashSet<string>();
		config = null;
		listener = new HttpListener();
		listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
		listener.Start();
		var current = listener;
		Task.Run(() => Serve(current));
	}

	public static void Stop()
	{
		if (listener == null) return;
		listener.Close();
		listener = null;
	}

	// Tests only: the store confirms this receipt, so its next post is paid.
	public static void MarkPaid(string receipt)
	{
		lock (gate) paid.Add(receipt);
	}

	static async Task Serve(HttpListener l)
	{
		while (l.IsListening) {
			HttpListenerContext context;
			try { context = await l.GetContextAsync(); } catch (Exception) { return; }
			try { Answer(context); } catch (Exception e) { Send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
		}
	}

	static void Answer(HttpListenerContext context)
	{
		var request = context.Request;
		var path = request.Url.AbsolutePath.Trim('/');
		if (request.HttpMethod == "GET" && path.StartsWith("avatars/") && path.EndsWith(".png")) {
			// Every avatar is the blank placeholder picture shipped beside the stand-in.
			Send(context, 200, "image/png", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "GameServer", "avatar.png")));
			return;
		}
		var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
		var query = HttpUtility.ParseQueryString(request.Url.Query);
		JsonObject reply;
		lock (gate) {
			Account account;
			tokens.TryGetValue(query["token"] ?? "", out account);
			reply = Route(request.HttpMethod + " " + path, form, account);
		}
		if (reply == null) {
			Send(context, 404, "text/plain", new byte[0]);
			return;
		}
		Send(context, 200, "application/json", Encoding.UTF8.GetBytes(reply.ToJsonString()));
	}

	static JsonObject Route(string route, System.Collections.Specialized.NameValueCollection form, Account account)
	{
		switch (route) {
		case "POST login/device":
			Account device;
			if (!devices.TryGetValue(form["device_id"] ?? "", out device)) {
				device = NewAccount("device");
				devices[form["device_id"] ?? ""] = device;
			}
			return Login(device);
		case "POST login/email":
			var known = accounts.FirstOrDefault(a => a.Email == form["email"]);
			if (known == null) {
				known = Bind(account, "email", null);
				known.Email = form["email"];
				known.Password = form["password"];
			} else if (known.Password != form["password"]) {
				return Error("NOTIFY", "Login failed", "The e-mail or the password is wrong.");
			}
			return Login(known);
		case "POST login/facebook":
			if (string.IsNullOrEmpty(form["user_id"]) || string.IsNullOrEmpty(form["access_token"]))
				return Error("NOTIFY", "Login failed", "Facebook did not sign in.");
			return Login(accounts.FirstOrDefault(a => a.Type == "facebook" && a.SocialId == form["user_id"]) ?? Bind(account, "facebook", form["user_id"]));
		case "POST login/wechat":
			if (string.IsNullOrEmpty(form["code"]))
				return Error("NOTIFY", "Login failed", "WeChat did not sign in.");
			var openId = "wx" + form["code"];
			return Login(accounts.FirstOrDefault(a => a.Type == "wechat" && a.SocialId == openId) ?? Bind(account, "wechat", openId));
		}
		if (account == null) return Error("RELOAD", "Session expired", "Please log in again.");
		switch (route) {
		case "GET account":
			return Records(AccountJson(account));
		case "POST game_sessions":
			account.SessionId = ++nextId;
			account.LastWin = 0;
			return Records(AccountJson(account), SessionJson(account),
				new JsonObject { ["model"] = "game_type", ["id"] = 1, ["name"] = Room, ["is_room"] = true });
		case "PUT " + Room + "/spin":
			return Spin(account, form);
		case "POST iap_purchases/process_iap":
			var receipt = form["receipt"] ?? "";
			if (!paid.Remove(receipt))
				return Error("RETRY", "Purchase not confirmed", "The store has not confirmed this purchase yet.");
			account.Coin += PaidCoins;
			return Records(AccountJson(account));
		}
		return null;
	}

	// A social or e-mail login from a device account binds that account; otherwise it opens a new one.
	static Account Bind(Account current, string type, string socialId)
	{
		Account account = current;
		if (account == null || account.Type != "device") {
			account = NewAccount(type);
		} else {
			foreach (var key in devices.Where(d => d.Value == account).Select(d => d.Key).ToList()) devices.Remove(key);
		}
		account.Type = type;
		account.SocialId = socialId;
		return account;
	}

	static Account NewAccount(string type)
	{
		var account = new Account { Id = ++nextId, Type = type };
		accounts.Add(account);
		return account;
	}

	static JsonObject Login(Account account)
	{
		var token = Guid.NewGuid().ToString("N");
		tokens[token] = account;
		var reply = Records(AccountJson(account));
		reply["token"] = token;
		return reply;
	}

	static JsonObject Spin(Account account, System.Collections.Specialized.NameValueCollection form)
	{
		if (account.SessionId == 0) return Error("RELOAD", "No game", "Please enter the game again.");
		var wheel = Config()["wheel"].AsArray();
		var panel = Config()["betpanel"].AsArray().Select(s => (string)s).ToList();
		var stakes = new long[panel.Count];
		long ratio, stake = 0;
		for (int i = 0; i < stakes.Length; i++) {
			if (!long.TryParse(form["a" + i] ?? "0", out stakes[i]) || stakes[i] < 0 || stakes[i] > 99)
				return Error("NOTIFY", "Invalid bet", "A stake must be 0 to 99.");
			stake += stakes[i];
		}
		if (!long.TryParse(form["bet_ratio"], out ratio) || !BetsMap.Contains(ratio * 100))
			return Error("NOTIFY", "Invalid bet", "This bet level does not exist.");
		if (stake == 0) return Error("NOTIFY", "No bet", "Place a bet first.");
		long cost = stake * ratio;
		if (cost > account.Coin) return Error("NOTIFY", "Out of coins", "You do not have enough coins for this bet.");
		account.Coin -= cost;

		var events = new JsonArray();
		int position = random.Next(wheel.Count);
		events.Add(new JsonObject { ["type"] = "spin", ["position"] = position });
		var hits = new List<int> { position };
		if ((string)wheel[position]["symbol"] == "luck") {
			// A luck cell shoots 0 to 3 more cells; each one that is not luck pays.
			var others = Enumerable.Range(0, wheel.Count).Where(p => (string)wheel[p]["symbol"] != "luck").ToList();
			hits = Enumerable.Range(0, random.Next(4)).Select(_ => others[random.Next(others.Count)]).ToList();
			events.Add(new JsonObject { ["type"] = "luck", ["result"] = new JsonArray(hits.Select(p => (JsonNode)p).ToArray()) });
		}
		long win = 0;
		var won = new SortedSet<int>();
		foreach (var p in hits) {
			int index = panel.IndexOf((string)wheel[p]["symbol"]);
			if (index < 0 || stakes[index] == 0) continue;
			win += stakes[index] * ratio * (long)Config()["symbols"][panel[index]]["pay"];
			won.Add(index);
		}
		account.Coin += win;
		account.LastWin = win;
		events.Add(new JsonObject { ["type"] = "win", ["symbols"] = new JsonArray(won.Select(i => (JsonNode)i).ToArray()), ["last_win"] = win });
		long level = 1 + (account.Xp + cost) / XpPerLevel;
		if (level > 1 + account.Xp / XpPerLevel) events.Add(new JsonObject { ["type"] = "level_up", ["level"] = level });
		account.Xp += cost;
		if (++account.Spins % 10 == 0) events.Add(new JsonObject { ["type"] = "ad" });
		var reply = Records(AccountJson(account), SessionJson(account));
		reply["events"] = events;
		return reply;
	}

	static JsonNode Config()
	{
		if (config == null) {
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", "events.json");
			config = JsonNode.Parse(File.ReadAllText(file))["config"];
		}
		return config;
	}

	static JsonObject AccountJson(Account a)
	{
		return new JsonObject {
			["model"] = "account", ["id"] = a.Id, ["type"] = a.Type, ["coin"] = a.Coin, ["free_spins"] = 0
		};
	}

	static JsonObject SessionJson(Account a)
	{
		return new JsonObject {
			["model"] = "game_session", ["id"] = a.SessionId, ["game_type_id"] = 1, ["room_type"] = Room,
			["bets_map"] = new JsonArray(BetsMap.Select(b => (JsonNode)b).ToArray()), ["last_win"] = a.LastWin
		};
	}

	static JsonObject Records(params JsonObject[] records)
	{
		return new JsonObject { ["records"] = new JsonArray(records) };
	}

	static JsonObject Error(string kind, string title, string description)
	{
		return new JsonObject { ["error"] = kind, ["title"] = title, ["description"] = description };
	}

	static void Send(HttpListenerContext context, int status, string type, byte[] body)
	{
		context.Response.StatusCode = status;
		context.Response.ContentType = type;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}
}
