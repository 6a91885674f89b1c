// Stand-in for the game's online services (users, leaderboards, image upload, launch tracker, remote flags).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GameServer {

	public class User {
		public string Name { get; set; }
		public string DeviceId { get; set; }
	}

	public class ScorePost {
		public string Name { get; set; }
		public string Ship { get; set; }
		public long Score { get; set; }
		public DateTime Time { get; set; }
	}

	public class State {
		public List<User> Users { get; set; } = new List<User>();
		public List<ScorePost> Scores { get; set; } = new List<ScorePost>();
	}

	public class Server {

		public string BaseUrl { get; private set; }
		public List<string> LaunchEvents { get; private set; } = new List<string>();

		private readonly string dataDir;
		private readonly string stateFile;
		private readonly object gate = new object();
		private State state = new State();
		private readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
		private int imageCounter;
		private HttpListener listener;

		public Server(int port, string dataDir = null, string stateFile = null) {
			BaseUrl = "http://127.0.0.1:" + port + "/";
			this.dataDir = Path.GetFullPath(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
			this.stateFile = stateFile;
		}

		public static int FreePort() {
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Start() {
			if (stateFile != null && File.Exists(stateFile)) {
				state = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile)) ?? new State();
			}
			listener = new HttpListener();
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			Task.Run(Loop);
		}

		public void Stop() {
			try { listener?.Close(); } catch (Exception) {}
		}

		private async Task Loop() {
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Serve(ctx));
			}
		}

		private void Serve(HttpListenerContext ctx) {
			try {
				Handle(ctx);
			} catch (Exception e) {
				try { Reply(ctx, 500, e.Message); } catch (Exception) {}
			}
		}

		private void Handle(HttpListenerContext ctx) {
			var req = ctx.Request;
			string path = req.Url.AbsolutePath;
			byte[] body;
			using (var ms = new MemoryStream()) {
				req.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			NameValueCollection form = req.HttpMethod == "POST" && !path.StartsWith("/images")
				? HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)) : new NameValueCollection();
			Func<string, string> arg = k => form[k] ?? req.QueryString[k] ?? "";
			bool weekly = arg("weekly") == "1" || arg("weekly") == "true";

			if (req.HttpMethod == "POST") {
				switch (path) {
					case "/users/register": Reply(ctx, Register(arg("name"), arg("deviceId"))); return;
					case "/users/authenticate": Reply(ctx, Authenticate(arg("name"), arg("deviceId"))); return;
					case "/scores": Reply(ctx, PostScore(arg("name"), arg("ship"), arg("score"))); return;
					case "/images": Reply(ctx, PostImage(arg("name"), body)); return;
				}
				Reply(ctx, 404, "not found");
				return;
			}
			if (req.HttpMethod != "GET") {
				Reply(ctx, 405, "method not allowed");
				return;
			}
			switch (path) {
				case "/users/exists":
					lock (gate) Reply(ctx, 200, Find(arg("name")) != null ? "true" : "false");
					return;
				case "/scores":
					int offset, count;
					int.TryParse(arg("offset"), out offset);
					if (!int.TryParse(arg("count"), out count)) count = int.MaxValue;
					var rows = Board(arg("ship"), weekly).Skip(Math.Max(0, offset)).Take(Math.Max(0, count));
					Reply(ctx, 200, string.Join("\n", rows.Select(r => r.Name + "," + r.Score)));
					return;
				case "/rank":
					var board = Board(arg("ship"), weekly);
					Reply(ctx, 200, board.FindIndex(r => Same(r.Name, arg("name"))).ToString());
					return;
				case "/api/meedmobile/launch":
					if (arg("id") == "") { Reply(ctx, 400, "missing id"); return; }
					lock (gate) LaunchEvents.Add(arg("platform") + "," + arg("id") + "," + arg("version"));
					Reply(ctx, 200, "OK");
					return;
			}
			if (path.StartsWith("/images/")) {
				byte[] png;
				lock (gate) images.TryGetValue(path.Substring("/images/".Length), out png);
				if (png == null) Reply(ctx, 404, "no such image");
				else Reply(ctx, 200, png, "image/png");
				return;
			}
			string file = Path.GetFullPath(Path.Combine(dataDir, Uri.UnescapeDataString(path).TrimStart('/')));
			if (file.StartsWith(dataDir + Path.DirectorySeparatorChar) && File.Exists(file)) {
				Reply(ctx, 200, File.ReadAllBytes(file), "text/plain; charset=utf-8");
			} else {
				Reply(ctx, 404, "not found");
			}
		}

		// A refused registration or sign-in answers "false", as users/exists does.
		private (int, string) Register(string name, string deviceId) {
			if (name == "" || deviceId == "") return (400, "name and deviceId required");
			lock (gate) {
				if (Find(name) != null) return (200, "false");
				state.Users.Add(new User { Name = name, DeviceId = deviceId });
				Save();
			}
			return (200, "true");
		}

		private (int, string) Authenticate(string name, string deviceId) {
			lock (gate) {
				var user = Find(name);
				return (200, user != null && user.DeviceId == deviceId ? "true" : "false");
			}
		}

		private (int, string) PostScore(string name, string ship, string score) {
			long value;
			if (!long.TryParse(score, out value)) return (400, "bad score");
			lock (gate) {
				var user = Find(name);
				if (user == null) return (404, "no such user");
				state.Scores.Add(new ScorePost { Name = user.Name, Ship = ship, Score = value, Time = DateTime.UtcNow });
				Save();
			}
			return (200, "OK");
		}

		private (int, string) PostImage(string name, byte[] png) {
			if (png.Length == 0) return (400, "empty image");
			string clean = new string(name.Select(c => char.IsAsciiLetterOrDigit(c) || c == '-' || c == '_' ? c : '_').ToArray());
			string file;
			lock (gate) {
				file = (clean == "" ? "image" : clean) + "_" + (++imageCounter) + ".png";
				images[file] = png;
			}
			return (200, BaseUrl + "images/" + file);
		}

		// One row per user: the best post for the ship (earliest on ties), best first.
		private List<ScorePost> Board(string ship, bool weekly) {
			DateTime since = weekly ? DateTime.UtcNow.AddDays(-7) : DateTime.MinValue;
			lock (gate) {
				return state.Scores.Where(p => p.Ship == ship && p.Time >= since)
					.GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
					.Select(g => g.OrderByDescending(p => p.Score).ThenBy(p => p.Time).First())
					.OrderByDescending(p => p.Score).ThenBy(p => p.Time).ToList();
			}
		}

		private User Find(string name) {
			return state.Users.FirstOrDefault(u => Same(u.Name, name));
		}

		private static bool Same(string a, string b) {
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		private void Save() {
			if (stateFile != null) File.WriteAllText(stateFile, JsonSerializer.Serialize(state));
		}

		private static void Reply(HttpListenerContext ctx, (int, string) result) {
			Reply(ctx, result.Item1, result.Item2);
		}

		private static void Reply(HttpListenerContext ctx, int status, string text) {
			Reply(ctx, status, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8");
		}

		private static void Reply(HttpListenerContext ctx, int status, byte[] bytes, string type) {
			var res = ctx.Response;
			res.StatusCode = status;
			res.ContentType = type;
			res.ContentLength64 = bytes.Length;
			res.OutputStream.Write(bytes, 0, bytes.Length);
			res.Close();
		}

		public static void Main(string[] args) {
			int port = 8080;
			string data = null, stateFile = null;
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--data") data = args[++i];
				else if (args[i] == "--state") stateFile = args[++i];
			}
			var server = new Server(port, data, stateFile);
			server.Start();
			Console.WriteLine("listening on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
