using System;

/// <summary>
/// An advert provider that Game loads and shows adverts through.
/// </summary>
public interface IAdNetwork {

	float timeout { get; set; }

	event Action<IAdNetwork, string> OnAdOpened;
	event Action<IAdNetwork, string> OnAdClosed;
	event Action<IAdNetwork> OnAdReady;
	event Action<IAdNetwork> OnAdTimedOut;

	bool Initialize(params object[] parms);
	void SetTimeout(float timeout);
	bool IsSupported();
	bool IsReady(string zone = null);
	void LoadAd(string zone = null);
	void ShowAd(string zone = null);
}
