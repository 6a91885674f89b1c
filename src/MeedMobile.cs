/*
 * Sends a launch event once per run of this component. Start waits for network reachability, then
 * polls Game.playerData every two seconds until an advertising id appears or the deadline passes.
 * It then fills launchUrl and sends a GET request, logging success or the error; with no id it
 * gives up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Experimental.Networking;

public class MeedMobile : MonoBehaviour
{
	public string launchUrl = "https://launch-tracker.example/api/meedmobile/launch?&platform={0}&id={1}&version={2}";

	private IEnumerator Start()
	{
		while (Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield return Yielders.Seconds(1f);
		}
		string url = launchUrl;
		PlayerGameData playerData = null;
		// The 20-second deadline counts from here, after the reachability wait, not from startup.
		float timeout = Time.time + 20f;
		Logger.Log("MeedMobile: Waiting for player data");
		while ((playerData == null || string.IsNullOrEmpty(playerData.advertisingId)) && Time.time < timeout)
		{
			yield return Yielders.Seconds(2f);
			playerData = Game.playerData;
		}
		Logger.Log("MeedMobile: Got playerdata");
		if (playerData == null || string.IsNullOrEmpty(playerData.advertisingId))
		{
			Logger.Log("MeedMobile: Timed out or playerdata.advertisingId is null. Failed.");
			yield break;
		}
		// launchUrl must keep placeholder {0} for platform, {1} for advertising id and {2} for
		// version, in that order.
		url = string.Format(url, playerData.platform, playerData.advertisingId, Game.Instance.versionNumber);
		Logger.Log(string.Format("MeedMobile: Sending request to url {0}", url));
		using (UnityWebRequest request = UnityWebRequest.Get(url))
		{
			yield return request.Send();
			if (request.isError)
			{
				Logger.Log("MeedMobile: Launch event failed");
				Logger.LogError(request.error);
			}
			else
			{
				Logger.Log("MeedMobile: Launch event sent");
			}
		}
	}
}
