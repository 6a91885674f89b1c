// Stand-in for the Unity engine's WWW, UnityWebRequest and Ping: real HTTP (HttpClient) and real ping, finishing in the background.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	internal static class Http {
		internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		// Runs the request in the background; done gets the status line error (null on 2xx), the body and the network error if any.
		internal static void Start(string url, string method, byte[] body, Dictionary<string, string> headers, Action<int, string, byte[], Exception> done) {
			Interlocked.Increment(ref Host.pendingBackground);
			Task.Run(async () => {
				try {
					using var req = new HttpRequestMessage(new HttpMethod(method), url);
					if (body != null) req.Content = new ByteArrayContent(body);
					if (headers != null)
						foreach (var h in headers)
							if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) {
								req.Content.Headers.Remove(h.Key);
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
					using HttpResponseMessage res = await client.SendAsync(req);
					byte[] data = await res.Content.ReadAsByteArrayAsync();
					done((int)res.StatusCode, res.ReasonPhrase, data, null);
				} catch (Exception e) {
					done(0, null, new byte[0], e);
				} finally { Interlocked.Decrement(ref Host.pendingBackground); }
			});
		}
	}

	/// <summary>
	/// Dispose does nothing in this stub, unlike Unity, where it aborts a download still in
	/// progress.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable {
		volatile bool done;
		string err;
		byte[] data = new byte[0];

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			try {
				Http.Start(url, postData != null ? "POST" : "GET", postData, headers, (code, reason, body, e) => {
					data = body;
					err = e != null ? e.Message : code >= 200 && code < 300 ? null : code + " " + reason;
					done = true;
				});
			} catch (Exception e) { err = e.Message; done = true; }
		}
		public string url { get; }
		public string error => done ? err : null;
		public string text => done ? Encoding.UTF8.GetString(data) : "";
		public override bool keepWaiting => !done;
		public void Dispose() { }
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}

	public sealed class Ping {
		volatile bool done;
		int ms = -1;
		public Ping(string address) {
			ip = address;
			Interlocked.Increment(ref Host.pendingBackground);
			Task.Run(() => {
				try {
					using var p = new System.Net.NetworkInformation.Ping();
					var r = p.Send(address, 4000);
					ms = r.Status == System.Net.NetworkInformation.IPStatus.Success ? (int)r.RoundtripTime : -1;
				} catch { ms = -1; }
				done = true;
				Interlocked.Decrement(ref Host.pendingBackground);
			});
		}
		public string ip { get; }
		public bool isDone => done;
		public int time => done ? ms : -1;
	}
}

namespace UnityEngine.Experimental.Networking {
	public class DownloadHandler {
		internal byte[] bytes = new byte[0];
	}

	public class UnityWebRequest : IDisposable {
		AsyncOperation op;
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
		public long responseCode { get; private set; }
		public bool isError { get; private set; }
		public string error { get; private set; }

		public AsyncOperation Send() {
			if (op != null) return op;
			op = new AsyncOperation();
			try {
				Http.Start(url, method, null, null, (code, reason, body, e) => {
					responseCode = code;
					downloadHandler.bytes = body;
					isError = e != null;
					error = e != null ? e.Message : code >= 400 ? code + " " + reason : null;
					op.done = true;
				});
			} catch (Exception e) { isError = true; error = e.Message; op.done = true; }
			return op;
		}
		/// <summary>
		/// Dispose does nothing in this stub, unlike Unity, where it releases the request's native
		/// resources.
		/// </summary>
		public void Dispose() { }
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser { string userName { get; } bool authenticated { get; } }
}
