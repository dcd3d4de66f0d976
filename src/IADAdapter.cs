using System;
using UnityEngine;

/// <summary>
/// Base of the ad network adapters. It is a MonoBehaviour so an adapter gets the application pause
/// and destroy messages. Consumers listen on the public delegates; an adapter reports through the
/// protected OnVideoAd* methods and invokes the interstitial and currency delegates itself.
/// </summary>
public abstract class IADAdapter : MonoBehaviour
{
	public eAdNetwork adNetwork;

	public Action<eAdReward> OnVideoFinished;

	public Action OnVideoCancelled;

	public Action OnInterstitialEnded = delegate { };

	public Action<int> OnVirtualCurrencyEarned = delegate { };

	public abstract void Init();

	public abstract bool IsFullscreenAdAvailable();

	/// <summary>
	/// Rewarded videos are available only from the adapter's own network.
	/// </summary>
	public bool IsFullscreenAdAvailable(eAdNetwork network)
	{
		return network == adNetwork && IsFullscreenAdAvailable();
	}

	public abstract bool ShowFullscreenAd(string placement);

	public abstract bool CacheFullscreenAd(string param);

	public abstract bool CacheFullscreenAd();

	public abstract void CacheVideoAd();

	public abstract bool IsVideoAdAvailable();

	public abstract void ShowVideoAd();

	public abstract bool IsOfferwallAvailable();

	public abstract void ShowOfferwall();

	protected void OnVideoAdStart()
	{
	}

	protected void OnVideoAdFinished(eAdReward reward)
	{
		if (OnVideoFinished != null)
		{
			OnVideoFinished(reward);
		}
	}

	protected void OnVideoAdCancelled()
	{
		if (OnVideoCancelled != null)
		{
			OnVideoCancelled();
		}
	}
}
