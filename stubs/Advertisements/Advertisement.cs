// Stand-in for the Unity Ads add-on (no network: always supported and ready, a shown ad finishes).
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement {
		public static bool isSupported { get { return true; } }
		public static bool IsReady(string zoneId = null) {
			return true;
		}

		public static void Show(string zoneId = null, ShowOptions options = null) {
			Host.Later(() => { if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished); });
		}
	}
}
