// Stand-in for the game's web server (ralnonia.example) and the geolocation service (geoplugin.net): answers by the
// path's file name whatever the host (the game reaches it through HTTP_PROXY), keeps what it is told in memory.
using System.Collections.Concurrent;
using System.Text.Json;

public class ServerStandIn : IDisposable
{
	public const string Categories = "Favorites,My Photos,Coloring,Completed,Animals,Fruits", Locked = "5-1";
	static readonly string[] AdApps = { "dotpuzzle", "pixelzoo", "mandala", "coloringbook" };

	public WebApplication App { get; private set; }
	public string DataFolder { get; private set; }
	public string Url => App.Urls.First();                                        // the bound address (port 0 gives a free one)
	public ConcurrentDictionary<int, Dictionary<string, string>> Devices = new(); // registered id -> its register form
	public ConcurrentDictionary<int, string> Stats = new();                       // id -> last stats string (set_data)
	public ConcurrentQueue<(int Id, string Text)> Feedback = new();
	public ConcurrentDictionary<(int Id, int Type), bool> Viewed = new();         // notice types viewed by an id
	public List<(int Type, string Message)> Notices = new() {                     // waiting for every id until viewed
		(1, "New animals and fruits to colour every week! See them at https://ralnonia.example/colorbynumber and enjoy."),
		(2, "Thank you for writing to us: the picture you reported now loads again.") };
	int lastId;

	public static void Main(string[] args) => Create(args, null, false).App.Run();

	/// <summary>Builds and starts the server on url (e.g. "http://127.0.0.1:0"); dataFolder null = stubs/Server/data.</summary>
	public static ServerStandIn Start(string url, string dataFolder = null)
	{
		ServerStandIn s = Create(new[] { "--urls", url }, dataFolder, true);
		s.App.StartAsync().GetAwaiter().GetResult();
		return s;
	}

	public void Dispose()
	{
		App.StopAsync().GetAwaiter().GetResult();
		((IDisposable)App).Dispose();
	}

	static ServerStandIn Create(string[] args, string dataFolder, bool quiet)
	{
		WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
		if (quiet)
			builder.Logging.ClearProviders();
		ServerStandIn s = new ServerStandIn { App = builder.Build() };
		s.DataFolder = Path.GetFullPath(dataFolder ?? builder.Configuration["data"] ?? FindData());
		s.App.Run(s.Handle);
		return s;
	}

	static string FindData()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			foreach (string p in new[] { d.FullName, Path.Combine(d.FullName, "stubs", "Server") })
				if (File.Exists(Path.Combine(p, "Server.csproj")))
					return Path.Combine(p, "data");
		return "data";
	}

	async Task Handle(HttpContext c)
	{
		string path = c.Request.Path.Value ?? "";
		IFormCollection f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
		string F(string key) => f?[key].ToString() ?? "";
		int id = int.TryParse(F("id"), out int n) ? n : 0;
		string appId = F("appId").Length > 0 ? F("appId") : "colorbynumber";

		object answer;
		switch (Path.GetFileName(path))
		{
			case "json.gp":
				// A fixed place for every caller; geoPlugin looks up the address of the request
				// instead.
				answer = new { geoplugin_request = "127.0.0.1", geoplugin_status = 200, geoplugin_city = "Cork", geoplugin_region = "Munster",
					geoplugin_regionCode = "M", geoplugin_regionName = "Munster", geoplugin_countryCode = "IE", geoplugin_countryName = "Ireland",
					geoplugin_continentCode = "EU", geoplugin_continentName = "Europe", geoplugin_timezone = "Europe/Dublin", geoplugin_currencyCode = "EUR" };
				break;
			case "register.php":
				// A device that registered before (same deviceId and appId) keeps its id; its form is the new one.
				id = Devices.FirstOrDefault(d => F("deviceId").Length > 0 && d.Value.GetValueOrDefault("deviceId") == F("deviceId")
					&& d.Value.GetValueOrDefault("appId") == F("appId")).Key;
				if (id == 0)
					id = Interlocked.Increment(ref lastId);
				Devices[id] = f?.ToDictionary(p => p.Key, p => p.Value.ToString()) ?? new();
				answer = new { id, categories = Categories, locked = Locked };
				break;
			case "check_updates.php":
				string pictures = Path.Combine(DataFolder, "projects", appId, "pictures");
				answer = Directory.Exists(pictures) ? Directory.GetFiles(pictures, "*.jpg").Select(Path.GetFileName).Order().ToArray() : new string[0];
				break;
			case "get_notification.php":
				answer = Notices.Where(m => !Viewed.ContainsKey((id, m.Type))).Select(m => new { type = m.Type, message = m.Message });
				break;
			case "view_notification.php":
				Viewed[(id, int.TryParse(F("type"), out int type) ? type : 0)] = true;
				answer = "done";
				break;
			case "send_feedback.php":
				Feedback.Enqueue((id, F("feedback")));
				answer = "done";
				break;
			case "set_data.php":
				Stats[id] = F("stats");
				answer = "done";
				break;
			case "get_data.php":
				// Ranked by completed pictures: the fifth '#' part of the stats string lists them.
				answer = Devices.Keys.Union(Stats.Keys).Select(i => (Id: i, Points: Stats.TryGetValue(i, out string st) && st.Split('#') is { Length: > 4 } parts
						? parts[4].Split(',', StringSplitOptions.RemoveEmptyEntries).Length : 0))
					.OrderByDescending(p => p.Points).ThenBy(p => p.Id).Select((p, k) => {
						Dictionary<string, string> d = Devices.GetValueOrDefault(p.Id) ?? new();
						string[] address = d.GetValueOrDefault("address", "").Split(',');
						return new { position = k + 1, id = p.Id, countryCode = address.Length > 3 ? address[3] : "",
							name = d.GetValueOrDefault("deviceName", "") is { Length: > 0 } name ? name : "Player " + p.Id, points = p.Points };
					});
				break;
			case "delete_info.php":
				Devices.TryRemove(id, out _);
				Stats.TryRemove(id, out _);
				foreach ((int Id, int Type) key in Viewed.Keys.Where(k => k.Id == id))
					Viewed.TryRemove(key, out _);
				answer = "done";
				break;
			case "check_ads.php":
				answer = new object[] { new { unity = 1, admob = 1, facebook = 0, unityAdAppleId = "3456789", unityAdAndroidId = "3456788",
					admobAppId = "ca-app-pub-3940256099942544~3347511713",
					admobIosRewardedId = "ca-app-pub-3940256099942544/1712485313", admobIosInterstitialId = "ca-app-pub-3940256099942544/4411468910",
					admobAndroidRewardedId = "ca-app-pub-3940256099942544/5224354917", admobAndroidInterstitialId = "ca-app-pub-3940256099942544/1033173712",
					facebookIosInterstitialId = "1001234567890123_2001234567890123", facebookAndroidInterstitialId = "1001234567890123_2001234567890124" } }
					.Concat(AdApps.Select((a, i) => new { id = (i + 1).ToString(), appId = a, url = "https://play.google.com/store/apps/details?id=com.ralnonia." + a }));
				break;
			default:
				// Pictures and ad images: /projects/<app>/pictures/<c>-<p>.jpg, /projects/<app>/ad.png.
				string file = Path.Combine(DataFolder, path.TrimStart('/'));
				if (HttpMethods.IsGet(c.Request.Method) && path.StartsWith("/projects/") && File.Exists(file))
				{
					c.Response.ContentType = file.EndsWith(".png") ? "image/png" : file.EndsWith(".jpg") ? "image/jpeg" : "application/octet-stream";
					await c.Response.SendFileAsync(file);
				}
				else
					c.Response.StatusCode = 404;
				return;
		}
		if (answer is string text)
			await c.Response.WriteAsync(text);
		else
			await c.Response.WriteAsJsonAsync(answer, answer.GetType(), JsonSerializerOptions.Default);
	}
}
