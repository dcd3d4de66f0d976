/*
 * Connects the game's ad-adapter interface to the IronSource SDK for three ad units: rewarded
 * video (the "fullscreen" methods), interstitials (the "video" methods) and an offerwall. Init
 * subscribes private handlers to the SDK's static events and starts the SDK, and OnDestroy removes
 * those same handlers. Each show call mutes the game's audio, and the matching close, end or
 * failure handler restores it. For rewarded video, the chosen placement name is kept until an end
 * or rewarded callback maps it to a reward. Offerwall credits are added to saved player data as
 * they arrive and totalled per offerwall session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdAdapterIronSource : IADAdapter
{
	private string appkey = "YOUR_IRONSOURCE_APP_KEY";

	/// <summary>
	/// Set after an interstitial fails to show, so the next request reloads even if the SDK reports
	/// one ready; cleared when that reload becomes ready.
	/// </summary>
	private bool forceinterstitial;

	private string uniqueUserId = string.Empty;

	/// <summary>
	/// Candy credited since the offerwall was last opened; reset in ShowOfferwall and reported once
	/// a batch ends.
	/// </summary>
	private int recievedCandy;

	/// <summary>
	/// Stays true from a rewarded show until an end or rewarded callback grants the reward, so the
	/// close handler can tell a finished view from an abandoned one.
	/// </summary>
	private bool isRewardedCancelled = true;

	/// <summary>
	/// Placement of the rewarded video in progress; empty means no reward is pending, which also
	/// keeps a second reward callback for the same view from granting again.
	/// </summary>
	private string lastPlacement = string.Empty;

	public override void Init()
	{
		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
		IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
		IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
		IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
		IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
		IronSourceEvents.onInterstitialAdRewardedEvent += InterstitialAdRewardedEvent;
		IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
		IronSourceEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
		IronSourceEvents.onOfferwallShowFailedEvent += OfferwallShowFailedEvent;
		IronSourceEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
		IronSourceEvents.onGetOfferwallCreditsFailedEvent += GetOfferwallCreditsFailedEvent;
		IronSourceEvents.onOfferwallAvailableEvent += OfferwallAvailableEvent;
		// The user id is set before init, so the SDK has it when it starts.
		uniqueUserId = IronSource.Agent.getAdvertiserId();
		IronSource.Agent.setUserId(uniqueUserId);
		IronSource.Agent.init(appkey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.OFFERWALL);
		IronSource.Agent.validateIntegration();
		// adNetwork is not declared here; the value marks which network this adapter serves.
		adNetwork = eAdNetwork.SuperSonic;
	}

	private void OnApplicationPause(bool isPaused)
	{
		IronSource.Agent.onApplicationPause(isPaused);
	}

	/// <summary>
	/// Removes exactly the handlers Init added; both lists must change together or a handler stays
	/// attached after this object is gone.
	/// </summary>
	private void OnDestroy()
	{
		IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
		IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
		IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
		IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
		IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
		IronSourceEvents.onInterstitialAdRewardedEvent -= InterstitialAdRewardedEvent;
		IronSourceEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
		IronSourceEvents.onOfferwallOpenedEvent -= OfferwallOpenedEvent;
		IronSourceEvents.onOfferwallShowFailedEvent -= OfferwallShowFailedEvent;
		IronSourceEvents.onOfferwallAdCreditedEvent -= OfferwallAdCreditedEvent;
		IronSourceEvents.onGetOfferwallCreditsFailedEvent -= GetOfferwallCreditsFailedEvent;
		IronSourceEvents.onOfferwallAvailableEvent -= OfferwallAvailableEvent;
	}

	public override bool IsFullscreenAdAvailable()
	{
		return IronSource.Agent.isRewardedVideoAvailable();
	}

	public override bool ShowFullscreenAd(string placement)
	{
		// Game audio is silenced while the ad plays; the rewarded close, end, rewarded and
		// show-failed handlers turn it back on.
		TurnVolume(true);
		// Re-armed on every show so an earlier finished view cannot hide a cancel of this one.
		isRewardedCancelled = true;
		lastPlacement = placement;
		IronSource.Agent.showRewardedVideo(placement);
		return true;
	}

	/// <summary>
	/// Does nothing for a named placement and reports no cache.
	/// </summary>
	public override bool CacheFullscreenAd(string param)
	{
		return false;
	}

	/// <summary>
	/// Starts an interstitial load but still returns false.
	/// </summary>
	public override bool CacheFullscreenAd()
	{
		CacheVideoAd();
		return false;
	}

	/// <summary>
	/// Loads only when nothing is ready, unless a failed show forced a reload.
	/// </summary>
	private void RequestInterstitial()
	{
		if (!IronSource.Agent.isInterstitialReady() || forceinterstitial)
		{
			IronSource.Agent.loadInterstitial();
		}
	}

	public override void CacheVideoAd()
	{
		RequestInterstitial();
	}

	public override bool IsVideoAdAvailable()
	{
		return IronSource.Agent.isInterstitialReady();
	}

	public override void ShowVideoAd()
	{
		// When nothing is loaded this logs and starts a load, and the show call below runs either
		// way.
		if (!IronSource.Agent.isInterstitialReady())
		{
			Logger.Log("IronSourceEvent: interstitial not loaded");
			RequestInterstitial();
		}
		TurnVolume(true);
		IronSource.Agent.showInterstitial();
	}

	public override bool IsOfferwallAvailable()
	{
		return IronSource.Agent.isOfferwallAvailable();
	}

	public override void ShowOfferwall()
	{
		// Starts a fresh tally for this offerwall session.
		recievedCandy = 0;
		TurnVolume(true);
		IronSource.Agent.showOfferwall();
	}

	private void RewardedVideoAdOpenedEvent()
	{
		Logger.Log("IronSourceEvent: rewarded video opened");
	}

	private void RewardedVideoAdClosedEvent()
	{
		Logger.Log("IronSourceEvent: rewarded video closed");
		// Still true only if neither the end nor the rewarded handler ran for this view, so the
		// view counts as cancelled.
		if (isRewardedCancelled)
		{
			TurnVolume();
			OnVideoAdCancelled();
		}
	}

	private void RewardedVideoAvailabilityChangedEvent(bool available)
	{
		Logger.Log("IronSourceEvent: rewarded video availability changed to: " + available);
	}

	private void RewardedVideoAdStartedEvent()
	{
		OnVideoAdStart();
		Logger.Log("IronSourceEvent: rewarded video start");
	}

	/// <summary>
	/// The SDK may raise this and the rewarded event for one view; whichever first finds
	/// lastPlacement set grants the reward and clears it, and the other one then does nothing.
	/// </summary>
	private void RewardedVideoAdEndedEvent()
	{
		Logger.Log("IronSourceEvent: Rewarded Video End Event");
		if (lastPlacement != string.Empty)
		{
			isRewardedCancelled = false;
			TurnVolume();
			eAdReward reward = eAdReward.none;
			Logger.Log("IronSourceEvent: Rewarded Video End Event, lastPlacement: " + lastPlacement);
			// Maps placement names to rewards; "ProbaRewarded" and any unlisted name both give
			// eAdReward.none, e.g. "FreeCandy" gives freecandy.
			if (lastPlacement.Equals("ProbaRewarded"))
			{
				reward = eAdReward.none;
			}
			else if (lastPlacement.Equals("ReviveRewarded"))
			{
				reward = eAdReward.revive;
			}
			else if (lastPlacement.Equals("GiftRewarded"))
			{
				reward = eAdReward.randomgift;
			}
			else if (lastPlacement.Equals("FreeCandy"))
			{
				reward = eAdReward.freecandy;
			}
			else if (lastPlacement.Equals("CustomizationItemReward"))
			{
				reward = eAdReward.customizationitem;
			}
			else if (lastPlacement.Equals("CoinPickupDoubler"))
			{
				reward = eAdReward.coinpickupdoubler;
			}
			OnVideoAdFinished(reward);
			lastPlacement = string.Empty;
		}
	}

	private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
	{
		Logger.Log("IronSourceEvent: Rewarded video event, placement: " + placement.getPlacementName());
		// Same mapping and guard as the end handler, so a reward is granted once per show
		// whichever callback comes first.
		if (lastPlacement != string.Empty)
		{
			isRewardedCancelled = false;
			TurnVolume();
			eAdReward reward = eAdReward.none;
			Logger.Log("IronSourceEvent: Rewarded video event, lastPlacement: " + lastPlacement);
			if (lastPlacement.Equals("ProbaRewarded"))
			{
				reward = eAdReward.none;
			}
			else if (lastPlacement.Equals("ReviveRewarded"))
			{
				reward = eAdReward.revive;
			}
			else if (lastPlacement.Equals("GiftRewarded"))
			{
				reward = eAdReward.randomgift;
			}
			else if (lastPlacement.Equals("FreeCandy"))
			{
				reward = eAdReward.freecandy;
			}
			else if (lastPlacement.Equals("CustomizationItemReward"))
			{
				reward = eAdReward.customizationitem;
			}
			else if (lastPlacement.Equals("CoinPickupDoubler"))
			{
				reward = eAdReward.coinpickupdoubler;
			}
			OnVideoAdFinished(reward);
			lastPlacement = string.Empty;
		}
	}

	/// <summary>
	/// A failed show is reported as a cancel after audio is restored.
	/// </summary>
	private void RewardedVideoAdShowFailedEvent(IronSourceError error)
	{
		TurnVolume();
		Logger.Log("IronSourceEvent: Rewarded video show fail, desc: " + error.getDescription() + ", error code: " + error.getErrorCode());
		OnVideoAdCancelled();
	}

	private void InterstitialAdLoadFailedEvent(IronSourceError error)
	{
		Logger.Log("IronSourceEvent: InterstitialAdLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
	}

	private void InterstitialAdShowSucceededEvent()
	{
		Logger.Log("IronSourceEvent: InterstitialAdShowSucceededEvent");
	}

	private void InterstitialAdShowFailedEvent(IronSourceError error)
	{
		TurnVolume();
		Logger.Log("IronSourceEvent: InterstitialAdShowFailedEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
		// Forces RequestInterstitial to reload even if the SDK still reports an interstitial
		// ready.
		forceinterstitial = true;
		RequestInterstitial();
		// The game is told the interstitial ended even though none was shown.
		OnInterstitialEnded();
	}

	private void InterstitialAdClickedEvent()
	{
		Logger.Log("IronSourceEvent: InterstitialAdClickedEvent");
	}

	private void InterstitialAdClosedEvent()
	{
		TurnVolume();
		Logger.Log("IronSourceEvent: InterstitialAdClosedEvent");
		// Requests the next interstitial right away so one is ready for the next ShowVideoAd.
		RequestInterstitial();
		OnInterstitialEnded();
	}

	private void InterstitialAdReadyEvent()
	{
		Logger.Log("IronSourceEvent: InterstitialReadyEvent");
		// Counts only loads that were forced by a failed show; normal loads leave the counter
		// alone.
		if (forceinterstitial)
		{
			PluginManager.interstitialCounter++;
			forceinterstitial = false;
		}
	}

	private void InterstitialAdOpenedEvent()
	{
		Logger.Log("IronSourceEvent: InterstitialAdOpenedEvent");
	}

	private void InterstitialAdRewardedEvent()
	{
		Logger.Log("IronSourceEvent: InterstitialAdRewardedEvent");
	}

	private void OfferwallAvailableEvent(bool canShowOfferwall)
	{
	}

	private void OfferwallOpenedEvent()
	{
		Logger.Log("IronSourceEvent: Offerwall opened");
	}

	private void OfferwallShowFailedEvent(IronSourceError error)
	{
		TurnVolume();
		Logger.Log("IronSourceEvent: OfferwallShowFailedEvent: " + error.getErrorCode() + ", " + error.getDescription());
	}

	private void OfferwallAdCreditedEvent(Dictionary<string, object> credits)
	{
		// Reads both keys directly, so they must be present in every credits dictionary.
		Logger.Log("IronSourceEvent: OfferwallAdCreditedEvent, current credits = " + credits["credits"] + "totalCredits = " + credits["totalCredits"]);
		bool batchEnded = false;
		foreach (KeyValuePair<string, object> credit in credits)
		{
			Logger.Log("IronSourceEvent: Offerwall key: " + credit.Key + ", value: " + credit.Value);
			if (credit.Key == "credits")
			{
				Logger.Log("IronSourceEvent: Offerwall value add int: " + Convert.ToInt32(credit.Value));
				// Each credited amount is added to the saved total and saved at once, before the
				// batch is known to have ended.
				SaveManager.Instance.GetPlayerData().totalCandies += Convert.ToInt32(credit.Value);
				recievedCandy += Convert.ToInt32(credit.Value);
				SaveManager.Instance.Save();
				// A zero "credits" value marks the end of the batch; e.g. events of 5 then 0 add 5
				// candies and report 5 on the second.
				if (Convert.ToInt32(credit.Value) == 0)
				{
					batchEnded = true;
				}
			}
		}
		if (batchEnded)
		{
			// Reports the session total kept in recievedCandy, not just this event's amount.
			OnVirtualCurrencyEarned(recievedCandy);
		}
	}

	private void GetOfferwallCreditsFailedEvent(IronSourceError error)
	{
		Logger.Log("IronSourceEvent: GetOfferwallCreditsFailedEvent: " + error.getErrorCode() + ", " + error.getDescription());
	}

	private void OfferwallClosedEvent()
	{
		TurnVolume();
		Logger.Log("IronSourceEvent: OfferwallClosedEvent");
		// Asks the SDK for pending credits, which come back through OfferwallAdCreditedEvent or
		// GetOfferwallCreditsFailedEvent.
		IronSource.Agent.getOfferwallCredits();
	}

	/// <summary>
	/// With no argument this restores full volume (1), and passing true mutes (0); the setting
	/// applies to all game audio.
	/// </summary>
	private void TurnVolume(bool off = false)
	{
		AudioListener.volume = ((!off) ? 1f : 0f);
	}
}
