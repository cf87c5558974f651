// Stand-in for the game's servers: static CDN files, the account routes (accounts kept in memory) and /ip/show.
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Extensions.FileProviders;

public static class StandInServer
{
	// A login kind: its route prefix, the account fields it fills, the query names it reads and its error codes.
	private record Kind(string prefix, string idField, string idParam, string nameField, string nameParam, int used, int notBound);

	// Plain JSON text: quotes as \" and non-ASCII names as they are.
	private static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	private static readonly Kind[] kinds =
	{
		new Kind("google", "gid", "gid", "gmail", "gmail", -10, -6),
		new Kind("fb", "fbid", "fbid", "fbname", "fbname", -11, -8),
		new Kind("gc", "gamecenterid", "id", "gamecentername", "name", -13, -12),
	};

	public static WebApplication Build(string cdnRoot, string url)
	{
		WebApplicationBuilder builder = WebApplication.CreateBuilder();
		builder.WebHost.UseUrls(url);
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		WebApplication app = builder.Build();

		app.UseStaticFiles(new StaticFileOptions
		{
			FileProvider = new PhysicalFileProvider(Path.GetFullPath(cdnRoot)),
			ServeUnknownFileTypes = true,
			DefaultContentType = "text/plain",
		});

		app.MapGet("/ip/show", (HttpContext c) => c.Connection.RemoteIpAddress != null && System.Net.IPAddress.IsLoopback(c.Connection.RemoteIpAddress) ? "ok" : "no");

		// Per instance: device id -> uid, uid -> account fields, devices marked old.
		Dictionary<string, string> deviceUid = new Dictionary<string, string>();
		Dictionary<string, Dictionary<string, string>> accounts = new Dictionary<string, Dictionary<string, string>>();
		HashSet<string> oldDevices = new HashSet<string>();
		int nextUid = 10000;

		Dictionary<string, string> newAccount(string device)
		{
			string uid = (++nextUid).ToString();
			accounts[uid] = new Dictionary<string, string>
			{
				["uid"] = uid, ["gmail"] = "", ["gid"] = "", ["fbid"] = "", ["fbname"] = "", ["gamecenterid"] = "", ["gamecentername"] = "",
			};
			deviceUid[device] = uid;
			return accounts[uid];
		}
		Dictionary<string, string> deviceAccount(string device)
		{
			return deviceUid.TryGetValue(device, out string uid) ? accounts[uid] : newAccount(device);
		}
		Dictionary<string, string> boundTo(string field, string id)
		{
			return string.IsNullOrEmpty(id) ? null : accounts.Values.FirstOrDefault(a => a[field] == id);
		}
		string loginInfo(Dictionary<string, string> account, string device)
		{
			Dictionary<string, string> info = new Dictionary<string, string>(account);
			info["olddevice"] = oldDevices.Contains(device) ? "1" : "0";
			return JsonSerializer.Serialize(info, json);
		}
		// Every account route needs the device id; the store is locked while a route runs.
		void route(string name, Func<HttpRequest, string, IResult> handler)
		{
			app.MapGet("/account/" + name, (HttpRequest r) =>
			{
				string device = r.Query["deviceid"].ToString();
				if (string.IsNullOrEmpty(device))
				{
					return answer("error", "-1");
				}
				lock (accounts)
				{
					return handler(r, device);
				}
			});
		}

		route("devicelogin", (r, device) => answer("ok", loginInfo(deviceAccount(device), device)));
		route("new", (r, device) => answer("ok", newAccount(device)["uid"]));
		route("olddevice", (r, device) =>
		{
			oldDevices.Add(device);
			return answer("ok", "0");
		});
		foreach (Kind k in kinds)
		{
			route(k.prefix + "login", (r, device) =>
			{
				Dictionary<string, string> account = boundTo(k.idField, r.Query[k.idParam].ToString());
				if (account == null)
				{
					return answer("error", k.notBound.ToString());
				}
				// The device is now on the account it logged in to.
				deviceUid[device] = account["uid"];
				return answer("ok", loginInfo(account, device));
			});
			route(k.prefix + "bind", (r, device) =>
			{
				Dictionary<string, string> account = deviceAccount(device);
				string id = r.Query[k.idParam].ToString();
				Dictionary<string, string> holder = boundTo(k.idField, id);
				if (holder != null && holder != account)
				{
					return answer("error", k.used.ToString());
				}
				account[k.idField] = id;
				account[k.nameField] = r.Query[k.nameParam].ToString();
				return answer("ok", "0");
			});
			route(k.prefix + "unbind", (r, device) =>
			{
				Dictionary<string, string> account = deviceAccount(device);
				account[k.idField] = "";
				account[k.nameField] = "";
				return answer("ok", "0");
			});
			route("check" + k.prefix + "bind", (r, device) => answer("ok", boundTo(k.idField, r.Query[k.idParam].ToString()) != null ? "0" : "1"));
		}
		return app;
	}

	// {"result":...,"info":...}; info is always a string (a login's info is JSON text).
	private static IResult answer(string result, string info)
	{
		return Results.Text(JsonSerializer.Serialize(new Dictionary<string, string> { ["result"] = result, ["info"] = info }, json), "application/json");
	}
}
