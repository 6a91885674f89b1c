// Stand-in for the Facebook SDK's sign-in and sharing (no network: login succeeds, a share is written to the log).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult {
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IShareResult : IResult { }

	class Result : ILoginResult, IShareResult {
		public string Error { get { return null; } }
		public bool Cancelled { get { return false; } }
		public string RawResult { get; set; }
	}

	public static class FB {
		static FB() {
			Host.Resetting += () => IsLoggedIn = false;
		}

		public static bool IsLoggedIn { get; private set; }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
			// No FB.Init is needed first here, whereas the SDK throws when a call comes before
			// FB.Init.
			Host.Later(() => {
				IsLoggedIn = true;
				if (callback != null) {
					callback(new Result { RawResult = "{\"permissions\":\"" + string.Join(",", permissions ?? new string[0]) + "\"}" });
				}
			});
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback) {
			Debug.Log("FeedShare link=" + link + " title=" + linkName + " description=" + (linkCaption + " " + linkDescription).Trim() + " picture=" + picture);
			Host.Later(() => { if (callback != null) callback(new Result { RawResult = "{}" }); });
		}
	}
}
