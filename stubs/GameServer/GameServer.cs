// Stand-in for the game's PHP server: a plain program answering the pages that ApiTaskHelper posts
// to (HTTP/1.0, a form body, one answer, then close), on 127.0.0.1. Accounts, Facebook links,
// scores and collections persist in state.json in its data folder; the game content comes from
// data.json beside it. It also serves, by GET, the update asset bundle and the players' pictures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer
{
	class Account
	{
		public int id;
		public string account;
		public string password;
		public string device_token;
		public string fb_token;
		public string token;
		public List<string> collected = new List<string>();
	}

	class Score
	{
		public int member_id;
		public int score;
		public string date;
	}

	class State
	{
		public List<Account> accounts = new List<Account>();
		public List<Score> scores = new List<Score>();
	}

	static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	// A blank 1×1 PNG: the placeholder picture of every player.
	static readonly byte[] s_Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

	readonly string m_StateFile;
	readonly JsonObject m_Data;
	readonly string m_AppVersion;
	readonly int m_PageSize;
	readonly object m_Lock = new object();
	State m_State;
	TcpListener m_Listener;

	public int Port { get; }

	public GameServer(string dataFolder, int port, string appVersion)
	{
		Directory.CreateDirectory(dataFolder);
		m_StateFile = Path.Combine(dataFolder, "state.json");
		m_Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
		m_AppVersion = appVersion ?? (string)m_Data["appver"];
		m_PageSize = (int)m_Data["page_size"];
		m_State = File.Exists(m_StateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(m_StateFile), s_Options) : new State();
		Port = port;
	}

	public static void Main(string[] args)
	{
		string data = Path.Combine(Directory.GetCurrentDirectory(), ".data", "server");
		string appver = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--appver") appver = args[i + 1];
		}
		GameServer server = new GameServer(data, 80, appver);
		server.Start();
		Console.WriteLine("game server on 127.0.0.1:" + server.Port + ", state in " + server.m_StateFile);
		Thread.Sleep(Timeout.Infinite);
	}

	public void Start()
	{
		m_Listener = new TcpListener(IPAddress.Loopback, Port);
		m_Listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		m_Listener.Start();
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		m_Listener.Stop();
	}

	void Accept()
	{
		while (true)
		{
			TcpClient client;
			try { client = m_Listener.AcceptTcpClient(); }
			catch (SocketException) { return; }
			catch (InvalidOperationException) { return; }
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				client.ReceiveTimeout = 5000;
				NetworkStream stream = client.GetStream();
				List<byte> head = new List<byte>();
				while (head.Count < 4 || Encoding.ASCII.GetString(head.GetRange(head.Count - 4, 4).ToArray()) != "\r\n\r\n")
				{
					int b = stream.ReadByte();
					if (b < 0) return;
					head.Add((byte)b);
				}
				string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
				string[] request = lines[0].Split(' ');
				int length = 0;
				foreach (string line in lines)
				{
					int colon = line.IndexOf(':');
					if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
						length = int.Parse(line.Substring(colon + 1).Trim());
				}
				byte[] body = new byte[length];
				int read = 0;
				while (read < length)
				{
					int n = stream.Read(body, read, length - read);
					if (n <= 0) break;
					read += n;
				}
				string path = request.Length > 1 ? request[1].Split('?')[0] : "/";
				Console.WriteLine(request[0] + " " + path);
				byte[] answer;
				string type = "application/json";
				if (request[0] == "GET")
				{
					answer = Get(path, out type);
				}
				else
				{
					string json;
					lock (m_Lock)
					{
						json = Post(path, ParseForm(Encoding.UTF8.GetString(body, 0, read)));
					}
					answer = Encoding.UTF8.GetBytes(json);
				}
				string status = answer == null ? "404 Not Found" : "200 OK";
				answer = answer ?? new byte[0];
				byte[] header = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(header, 0, header.Length);
				stream.Write(answer, 0, answer.Length);
				client.Client.Shutdown(SocketShutdown.Send);
				// What the client sent past Content-Length is read away so the close is not a reset.
				byte[] rest = new byte[256];
				while (stream.Read(rest, 0, rest.Length) > 0) { }
			}
			catch (IOException) { }
			catch (SocketException) { }
		}
	}

	static Dictionary<string, string> ParseForm(string body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Trim().Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}

	byte[] Get(string path, out string type)
	{
		type = "application/octet-stream";
		if (path == "/bundles/update.unity3d")
		{
			JsonObject map = new JsonObject
			{
				["EnemyGameObject"] = Ids("enemies", "enemy_id", "en000"),
				["BulletGameObject"] = Ids("bullets", "bullet_id", null),
				["ToolGameObject"] = Ids("tools", "tool_id", "i000")
			};
			return Encoding.UTF8.GetBytes(new JsonObject { ["GameObjectMap"] = map }.ToJsonString());
		}
		if (path.StartsWith("/pictures/"))
		{
			type = "image/png";
			return s_Picture;
		}
		return null;
	}

	JsonArray Ids(string list, string key, string except)
	{
		JsonArray ids = new JsonArray();
		foreach (JsonNode item in m_Data[list].AsArray())
		{
			string id = (string)item[key];
			if (id != except) ids.Add(id);
		}
		return ids;
	}

	static string Error(string message)
	{
		return new JsonObject { ["status"] = "error", ["message"] = message }.ToJsonString();
	}

	string Post(string path, Dictionary<string, string> form)
	{
		string v;
		switch (path)
		{
			case "/get_assets.php":
				return new JsonObject
				{
					["status"] = "ok",
					["appver"] = m_AppVersion,
					["assets"] = new JsonArray(new JsonObject { ["url"] = "http://127.0.0.1:" + Port + "/bundles/update.unity3d" })
				}.ToJsonString();
			case "/guest_login.php":
				if (!form.TryGetValue("device_token", out v) || v.Length == 0) return Error("no device token");
				return Login(m_State.accounts.FirstOrDefault(a => a.device_token == v && a.fb_token == null) ?? NewAccount("G", v, null));
			case "/account_login.php":
				Account known = m_State.accounts.FirstOrDefault(a => a.account == Field(form, "account") && a.password == Field(form, "password"));
				return known == null ? Error("wrong account or password") : Login(known);
			case "/social_login.php":
				if (!form.TryGetValue("access_token", out v) || v.Length == 0) return Error("no access token");
				return Login(m_State.accounts.FirstOrDefault(a => a.fb_token == v) ?? NewAccount("F", null, v));
			case "/bundle_account.php":
				return Bind(Member(form), Field(form, "access_token"));
		}
		Account member = Member(form);
		if (member == null) return Error("not logged in");
		int page = Math.Max(1, int.TryParse(Field(form, "page"), out int p) ? p : 1);
		switch (path)
		{
			case "/get_condition_list.php":
				return Page("conditions", m_Data["conditions"].AsArray().Select(n => n.DeepClone()).ToList(), page, null);
			case "/get_bullet_list.php":
				return Page("bullets", m_Data["bullets"].AsArray().Select(n => n.DeepClone()).ToList(), page, null);
			case "/get_effect_list.php":
				return Page("effects", m_Data["effects"].AsArray().Select(n => n.DeepClone()).ToList(), page, null);
			case "/get_tool_list.php":
				return Page("tools", m_Data["tools"].AsArray().Select(n => n.DeepClone()).ToList(), page, null);
			case "/get_enemy_list.php":
			case "/get_collected_enemy_list.php":
				return Page("enemies", Enemies(member), page, null);
			case "/fight_result.php":
				return FightResult(member, Field(form, "score"), Field(form, "enemy_ids"));
			case "/get_personal_record.php":
				List<JsonNode> own = m_State.scores.Where(s => s.member_id == member.id).OrderByDescending(s => s.score)
					.Select((s, i) => (JsonNode)new JsonObject { ["rank"] = i + 1, ["member_id"] = s.member_id, ["score"] = s.score, ["date"] = s.date }).ToList();
				return Page("rank_data", own, page, null);
			case "/get_world_record.php":
				return Ranking(member, Board(member, false), page);
			case "/get_fb_record.php":
				if (member.fb_token == null || member.fb_token != Field(form, "access_token")) return Error("not linked to this Facebook account");
				return Ranking(member, Board(member, true), page);
		}
		return Error("unknown page " + path);
	}

	static string Field(Dictionary<string, string> form, string key)
	{
		string v;
		return form.TryGetValue(key, out v) ? v : string.Empty;
	}

	Account Member(Dictionary<string, string> form)
	{
		string token = Field(form, "token");
		return token.Length == 0 ? null : m_State.accounts.FirstOrDefault(a => a.token == token);
	}

	Account NewAccount(string prefix, string deviceToken, string fbToken)
	{
		int id = m_State.accounts.Count + 1;
		Account account = new Account
		{
			id = id,
			account = prefix + id.ToString("D6"),
			password = Guid.NewGuid().ToString("N").Substring(0, 10),
			device_token = deviceToken,
			fb_token = fbToken
		};
		m_State.accounts.Add(account);
		return account;
	}

	string Login(Account account)
	{
		account.token = Guid.NewGuid().ToString("N");
		Save();
		return new JsonObject
		{
			["status"] = "ok",
			["redirect_url"] = "127.0.0.1",
			["redirect_http"] = Port,
			["token"] = account.token,
			["account"] = account.account,
			["password"] = account.password,
			["sex"] = "0"
		}.ToJsonString();
	}

	string Bind(Account member, string accessToken)
	{
		if (member == null) return Error("not logged in");
		if (accessToken.Length == 0) return Error("no access token");
		foreach (Account other in m_State.accounts.Where(a => a.fb_token == accessToken)) other.fb_token = null;
		member.fb_token = accessToken;
		Save();
		return new JsonObject { ["status"] = "ok" }.ToJsonString();
	}

	List<JsonNode> Enemies(Account member)
	{
		List<JsonNode> list = new List<JsonNode>();
		foreach (JsonNode enemy in m_Data["enemies"].AsArray())
		{
			JsonObject copy = enemy.DeepClone().AsObject();
			copy["collected"] = member.collected.Contains((string)enemy["enemy_id"]) ? "Y" : string.Empty;
			list.Add(copy);
		}
		return list;
	}

	string FightResult(Account member, string scoreText, string enemyIds)
	{
		int score;
		if (!int.TryParse(scoreText, out score)) return Error("no score");
		bool best = !m_State.scores.Any(s => s.member_id == member.id && s.score >= score);
		m_State.scores.Add(new Score { member_id = member.id, score = score, date = DateTime.Now.ToString("yyyy-MM-dd HH:mm") });
		HashSet<string> known = new HashSet<string>(m_Data["enemies"].AsArray().Select(e => (string)e["enemy_id"]));
		List<string> fresh = new List<string>();
		foreach (string id in enemyIds.Split('_', StringSplitOptions.RemoveEmptyEntries))
		{
			if (id == "en000" || !known.Contains(id) || member.collected.Contains(id)) continue;
			member.collected.Add(id);
			fresh.Add(id);
		}
		Save();
		return new JsonObject
		{
			["status"] = "ok",
			["new_max"] = best ? "Y" : "N",
			["new_enemies"] = "[" + string.Join(",", fresh.Select(id => "'" + id + "'")) + "]"
		}.ToJsonString();
	}

	/// <summary>Best score of each account that has one, and the data's players (their friends only, for friends).</summary>
	List<JsonObject> Board(Account member, bool friends)
	{
		List<JsonObject> rows = new List<JsonObject>();
		foreach (JsonNode player in m_Data["players"].AsArray())
		{
			if (friends && !(bool)player["friend"]) continue;
			rows.Add(new JsonObject
			{
				["member_id"] = (int)player["member_id"],
				["score"] = (int)player["score"],
				["nick_name"] = (string)player["nick_name"],
				["member_pic"] = "http://127.0.0.1:" + Port + "/pictures/" + (string)player["picture"]
			});
		}
		foreach (Account account in m_State.accounts)
		{
			if (friends && account != member) continue;
			List<Score> scores = m_State.scores.Where(s => s.member_id == account.id).ToList();
			if (scores.Count == 0) continue;
			rows.Add(Row(account, scores.Max(s => s.score)));
		}
		rows = rows.OrderByDescending(r => (int)r["score"]).ToList();
		for (int i = 0; i < rows.Count; i++) rows[i]["rank"] = i + 1;
		return rows;
	}

	static JsonObject Row(Account account, int score)
	{
		return new JsonObject
		{
			["member_id"] = account.id,
			["score"] = score,
			["nick_name"] = "Player " + account.account,
			["member_pic"] = string.Empty
		};
	}

	/// <summary>The board with `myself` always: a player without a score gets score 0, ranked after the last row.</summary>
	string Ranking(Account member, List<JsonObject> rows, int page)
	{
		JsonObject myself = rows.FirstOrDefault(r => (int)r["member_id"] == member.id);
		if (myself == null)
		{
			myself = Row(member, 0);
			myself["rank"] = rows.Count + 1;
		}
		return Page("rank_data", rows.Select(r => (JsonNode)r.DeepClone()).ToList(), page, myself.DeepClone());
	}

	string Page(string key, List<JsonNode> items, int page, JsonNode myself)
	{
		int total = Math.Max(1, (items.Count + m_PageSize - 1) / m_PageSize);
		JsonObject answer = new JsonObject
		{
			["status"] = "ok",
			[key] = new JsonArray(items.Skip((page - 1) * m_PageSize).Take(m_PageSize).ToArray()),
			["total_pages"] = total,
			["current_page"] = page
		};
		if (myself != null) answer["myself"] = myself;
		return answer.ToJsonString();
	}

	void Save()
	{
		File.WriteAllText(m_StateFile, JsonSerializer.Serialize(m_State, s_Options));
	}
}
