// Stand-in for the Unity Ads add-on (no network: always supported and ready, a shown ad finishes).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement {
		static readonly List<Action> later = new List<Action>();

		static Advertisement() {
			Host.Updating += () => {
				var due = later.ToArray();
				later.Clear();
				foreach (var a in due) {
					a();
				}
			};
			Host.Resetting += later.Clear;
		}

		public static bool isSupported { get { return true; } }
		public static bool IsReady(string zoneId = null) {
			return true;
		}

		public static void Show(string zoneId = null, ShowOptions options = null) {
			later.Add(() => { if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished); });
		}
	}
}
