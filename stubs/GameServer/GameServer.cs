// Plain stand-in for the game's web server (the game's TorderioServerAPI talks to it): an HttpListener on loopback
// answering http://127.0.0.1:PORT/api/v1/<command> with the fields the game reads, from what it keeps in memory
// (accounts, sessions, chapter progress, events, inbox messages); nothing outlives the process. Files it serves
// (a language or power file announced by get_versions) are under /files/. check_code stands for the licence server:
// it refuses every code. Refusals come in the body (response_code, response_text); a known account's stale token
// (replaced by a newer login) is answered HTTP 401.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class GameServer : IDisposable
{
	const long NewAccountGems = 3500;

	// The app version get_versions announces; a language file is announced with its version.
	public string AppVersion = "1.4.0";
	public string LanguageVersion;
	public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
	public readonly List<Dictionary<string, string>> Events = new List<Dictionary<string, string>>();
	public Action<string> Log;

	readonly HttpListener listener = new HttpListener();
	readonly List<Account> accounts = new List<Account>();
	readonly List<Dictionary<string, object>> messages = new List<Dictionary<string, object>>();

	sealed class Account
	{
		public long Id;
		public string Token, Nickname, Email, Password, Gender, FirstName, LastName;
		public double Difficulty = 1;
		public long Gems = NewAccountGems;
		public DateTime Created = DateTime.UtcNow, Updated = DateTime.UtcNow;
		public readonly HashSet<DateTime> Days = new HashSet<DateTime>();
		public readonly Dictionary<string, Dictionary<string, object>> Levels = new Dictionary<string, Dictionary<string, object>>();
		public readonly HashSet<int> Read = new HashSet<int>();
	}

	// Port 0 takes a free loopback port.
	public GameServer(int port = 0)
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
	}

	public int Port { get; }

	public string Url
	{
		get { return "http://127.0.0.1:" + Port + "/api/v1/"; }
	}

	// An inbox message for every account ("Title\nText"), with the gems it gives when read.
	public void AddMessage(string content, int gems)
	{
		lock (accounts)
		{
			messages.Add(new Dictionary<string, object> { ["content"] = content, ["gems"] = (long)gems, ["timestamp"] = DateTime.UtcNow.ToString("o") });
		}
	}

	public void Dispose()
	{
		listener.Close();
	}

	void Serve()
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
			int status;
			byte[] body;
			try
			{
				lock (accounts)
				{
					status = Handle(context.Request, out body);
				}
			}
			catch (Exception e)
			{
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			try
			{
				context.Response.StatusCode = status;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}
	}

	int Handle(HttpListenerRequest request, out byte[] body)
	{
		string path = request.Url.AbsolutePath;
		body = new byte[0];
		if (path.StartsWith("/files/"))
		{
			return Files.TryGetValue(path.Substring(7), out body) ? 200 : 404;
		}
		if (!path.StartsWith("/api/v1/"))
		{
			return 404;
		}
		string query = request.Url.Query.TrimStart('?');
		if (request.HasEntityBody)
		{
			query = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		}
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] kv = pair.Split(new[] { '=' }, 2);
			form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
		}
		int status = 200;
		Dictionary<string, object> answer = Answer(path.Substring(8), form, ref status);
		if (answer == null)
		{
			return 404;
		}
		body = JsonSerializer.SerializeToUtf8Bytes(answer);
		if (Log != null)
		{
			Log("[server] " + path.Substring(8) + " -> " + status + (answer.ContainsKey("response_text") ? " " + answer["response_code"] + " " + answer["response_text"] : ""));
		}
		return status;
	}

	Dictionary<string, object> Answer(string command, Dictionary<string, string> f, ref int status)
	{
		switch (command)
		{
			case "check_email":
				return Ok("is_available", Find(f, "email", a => a.Email) == null);
			case "check_nickname":
				return Ok("is_available", Find(f, "nickname", a => a.Nickname) == null);
			case "sign_up":
				return SignUp(f);
			case "login":
				Account user = Find(f, "nickname", a => a.Nickname);
				if (user == null || user.Password != Get(f, "password"))
				{
					return Refuse(401, "Invalid nickname or password");
				}
				user.Token = Guid.NewGuid().ToString("N");
				return Ok("user", UserJson(user, false));
			case "send_reset_password":
				// No mail leaves this machine: a known address is answered as sent.
				return Find(f, "email", a => a.Email) == null ? Refuse(404, "No user with this email") : Ok();
			case "sign_out":
				// Nothing to end for an unknown session, and a session's token stays valid until the next login replaces
				// it: the game sends its last progress along with sign_out.
				return Ok();
			case "sign_in":
				return Refuse(403, "Facebook sign-in is not available");
			case "check_code":
				return Ok("is_valid", false, "response_text", "code error");
			case "get_versions":
				return Versions();
		}
		Account account = accounts.FirstOrDefault(a => a.Id.ToString() == Get(f, "user_id"));
		if (account != null && account.Token != Get(f, "token"))
		{
			status = 401;
			return Refuse(401, "Unauthorized");
		}
		if (command == "create_event")
		{
			Events.Add(f);
			return Ok();
		}
		if (account == null)
		{
			return Refuse(404, "User not found");
		}
		switch (command)
		{
			case "handshake":
			case "is_token_valid":
				return Ok("is_valid", true);
			case "update_stats":
				account.Gems = long.Parse(f["gems"]);
				account.Difficulty = double.Parse(f["difficulty"], CultureInfo.InvariantCulture);
				account.Updated = DateTime.UtcNow;
				return Ok("ok", "ok");
			case "update_chapter_data":
				account.Levels[f["game_id"] + "/" + f["stage_id"] + "/" + f["chapter_id"]] = Level(f);
				return Ok();
			case "get_messages":
				return Ok("messages", Enumerable.Range(0, messages.Count).Where(i => !account.Read.Contains(i)).Select(i => new Dictionary<string, object> { ["message"] = messages[i] }).ToList());
			case "mark_all_messages":
				for (int i = 0; i < messages.Count; i++)
				{
					if (account.Read.Add(i))
					{
						account.Gems += (long)messages[i]["gems"];
					}
				}
				return Ok();
			case "expansion_purchased":
				// Purchases are the store's: the server cannot see a payment, so it grants nothing.
				return Refuse(402, "Purchase not verified");
		}
		return null;
	}

	Dictionary<string, object> SignUp(Dictionary<string, string> f)
	{
		string email = Get(f, "email") ?? "";
		if (string.IsNullOrEmpty(Get(f, "nickname")) || string.IsNullOrEmpty(Get(f, "password")))
		{
			return Refuse(422, "Nickname and password are required");
		}
		if (Find(f, "nickname", a => a.Nickname) != null)
		{
			return Refuse(409, "Nickname is already taken");
		}
		if (email.Length > 0 && Find(f, "email", a => a.Email) != null)
		{
			return Refuse(409, "Email is already taken");
		}
		Account account = new Account
		{
			Id = accounts.Count + 1,
			Token = Guid.NewGuid().ToString("N"),
			Nickname = f["nickname"],
			Email = email,
			Password = f["password"],
			Gender = Get(f, "gender") ?? "M",
			FirstName = Get(f, "first_name") ?? "",
			LastName = Get(f, "last_name") ?? ""
		};
		accounts.Add(account);
		return Ok("user", UserJson(account, true));
	}

	Dictionary<string, object> UserJson(Account a, bool newUser)
	{
		a.Days.Add(DateTime.UtcNow.Date);
		return new Dictionary<string, object>
		{
			["id"] = a.Id, ["token"] = a.Token, ["nickname"] = a.Nickname, ["email"] = a.Email, ["first_name"] = a.FirstName,
			["last_name"] = a.LastName, ["gender"] = a.Gender, ["country"] = null, ["is_new_user"] = newUser, ["is_demo"] = true,
			["gems"] = a.Gems, ["difficulty"] = a.Difficulty, ["active_days"] = (long)a.Days.Count,
			["created_at"] = a.Created.ToString("o"), ["updated_at"] = a.Updated.ToString("o"), ["user_levels"] = a.Levels.Values.ToList()
		};
	}

	static Dictionary<string, object> Level(Dictionary<string, string> f)
	{
		Dictionary<string, object> level = new Dictionary<string, object>();
		foreach (string key in new[] { "game_id", "stage_id", "chapter_id", "wins", "loses", "games_till_win" })
		{
			level[key] = long.Parse(f[key]);
		}
		level["difficulty"] = double.Parse(f["difficulty"], CultureInfo.InvariantCulture);
		level["duration"] = f["duration"];
		level["max_score"] = f["max_score"];
		level["max_score_timestamp"] = f["max_score_timestamp"];
		level["updated_at"] = DateTime.UtcNow.ToString("o");
		return level;
	}

	Dictionary<string, object> Versions()
	{
		Dictionary<string, object> answer = Ok("ios", AppVersion, "android", AppVersion);
		string files = "http://127.0.0.1:" + Port + "/files/";
		if (LanguageVersion != null && Files.ContainsKey("Localization.csv"))
		{
			answer["language_version"] = LanguageVersion;
			answer["language_file_url"] = files + "Localization.csv";
		}
		if (Files.ContainsKey("PowerManager.csv"))
		{
			answer["power_file_url"] = files + "PowerManager.csv";
		}
		return answer;
	}

	Account Find(Dictionary<string, string> f, string key, Func<Account, string> field)
	{
		string value = Get(f, key);
		return accounts.FirstOrDefault(a => string.Equals(field(a), value, StringComparison.OrdinalIgnoreCase));
	}

	static string Get(Dictionary<string, string> f, string key)
	{
		string value;
		return f.TryGetValue(key, out value) ? value : null;
	}

	static Dictionary<string, object> Ok(params object[] pairs)
	{
		Dictionary<string, object> answer = new Dictionary<string, object> { ["response_code"] = 200L };
		for (int i = 0; i + 1 < pairs.Length; i += 2)
		{
			answer[(string)pairs[i]] = pairs[i + 1];
		}
		return answer;
	}

	static Dictionary<string, object> Refuse(int code, string text)
	{
		return new Dictionary<string, object> { ["response_code"] = (long)code, ["response_text"] = text };
	}
}
