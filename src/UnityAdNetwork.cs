/*
 * Adapts the static Unity Ads API to the IAdNetwork interface. LoadAd hands
 * ThreadedDelegate.ExecuteUpdateLoop a check that raises OnAdReady once the zone is ready, or
 * OnAdTimedOut once more than timeout seconds of real time have passed. ShowAd raises OnAdOpened,
 * shows the ad, and raises OnAdClosed with the result's name.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdNetwork : IAdNetwork
{
	public float timeout { get; set; }

	/// <summary>
	/// Each event starts with an empty delegate, so raising it needs no null check.
	/// </summary>
	public event Action<IAdNetwork, string> OnAdOpened = delegate
	{
	};

	public event Action<IAdNetwork, string> OnAdClosed = delegate
	{
	};

	public event Action<IAdNetwork> OnAdReady = delegate
	{
	};

	public event Action<IAdNetwork> OnAdTimedOut = delegate
	{
	};

	public bool Initialize(params object[] parms)
	{
		return true;
	}

	public void SetTimeout(float timeout)
	{
		this.timeout = timeout;
	}

	public bool IsSupported()
	{
		return Advertisement.isSupported;
	}

	public bool IsReady(string zone = null)
	{
		return Advertisement.IsReady(zone);
	}

	public void LoadAd(string zone = null)
	{
		float startTime = Time.realtimeSinceStartup;
		ThreadedDelegate.ExecuteUpdateLoop(() => {
			if (IsReady(zone)) {
				this.OnAdReady(this);
				return false;
			}
			if (Time.realtimeSinceStartup - startTime > timeout) {
				this.OnAdTimedOut(this);
				return false;
			}
			return true;
		});
	}

	public void ShowAd(string zone = null)
	{
		this.OnAdOpened(this, zone);
		Advertisement.Show(zone, new ShowOptions
		{
			resultCallback = delegate(ShowResult result)
			{
				this.OnAdClosed(this, result.ToString());
			}
		});
	}
}
