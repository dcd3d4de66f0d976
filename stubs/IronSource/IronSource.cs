// Stand-in for the IronSource ads SDK (IronSource, IronSourceEvents and their helper types): a plain ad
// service that plays no ads. After init, rewarded videos, interstitials and the offerwall are available,
// and a show raises the SDK callbacks at once in the order a watched ad raises them. Offerwall credits are
// the ones the host or a test passes to IronSourceStandIn.AddOfferwallCredits.
using System;
using System.Collections.Generic;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string OFFERWALL = "offerwall";
}

public class IronSourcePlacement
{
    private readonly string placementName;

    public IronSourcePlacement(string placementName)
    {
        this.placementName = placementName;
    }

    public string getPlacementName()
    {
        return placementName;
    }
}

public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getErrorCode()
    {
        return code;
    }

    public int getCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onInterstitialAdRewardedEvent;

    public static event Action onOfferwallClosedEvent;
    public static event Action onOfferwallOpenedEvent;
    public static event Action<IronSourceError> onOfferwallShowFailedEvent;
    public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
    public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;
    public static event Action<bool> onOfferwallAvailableEvent;

    internal static void RewardedVideoOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RewardedVideoClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoStarted() { onRewardedVideoAdStartedEvent?.Invoke(); }
    internal static void RewardedVideoEnded() { onRewardedVideoAdEndedEvent?.Invoke(); }
    internal static void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RewardedVideoRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    internal static void RewardedVideoShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialLoadFailed(IronSourceError error) { onInterstitialAdLoadFailedEvent?.Invoke(error); }
    internal static void InterstitialShowSucceeded() { onInterstitialAdShowSucceededEvent?.Invoke(); }
    internal static void InterstitialShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
    internal static void InterstitialOpened() { onInterstitialAdOpenedEvent?.Invoke(); }
    internal static void InterstitialClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void OfferwallOpened() { onOfferwallOpenedEvent?.Invoke(); }
    internal static void OfferwallClosed() { onOfferwallClosedEvent?.Invoke(); }
    internal static void OfferwallShowFailed(IronSourceError error) { onOfferwallShowFailedEvent?.Invoke(error); }
    internal static void OfferwallCredited(Dictionary<string, object> credits) { onOfferwallAdCreditedEvent?.Invoke(credits); }
    internal static void GetOfferwallCreditsFailed(IronSourceError error) { onGetOfferwallCreditsFailedEvent?.Invoke(error); }
    internal static void OfferwallAvailable(bool available) { onOfferwallAvailableEvent?.Invoke(available); }
}

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    private bool initialized;
    private bool interstitialReady;
    private string userId = string.Empty;

    public string getAdvertiserId()
    {
        return "00000000-0000-0000-0000-000000000000";
    }

    public void setUserId(string id)
    {
        userId = id;
    }

    /// <summary>
    /// In this stub appKey and adUnits are ignored, every unit becomes available at once, and both
    /// availability events fire inside this call; the real SDK initialises only the listed units
    /// and reports availability later through its callbacks.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        initialized = true;
        interstitialReady = true;
        IronSourceEvents.RewardedVideoAvailabilityChanged(true);
        IronSourceEvents.OfferwallAvailable(true);
    }

    /// <summary>
    /// An empty body in this stub; the real SDK's method logs whether its integration is set up
    /// correctly.
    /// </summary>
    public void validateIntegration()
    {
    }

    /// <summary>
    /// Ignored in this stub; the real SDK passes the pause state on to its native layer, as apps
    /// are told to do on pause and resume.
    /// </summary>
    public void onApplicationPause(bool isPaused)
    {
    }

    public bool isRewardedVideoAvailable()
    {
        return initialized;
    }

    /// <summary>Plays the video through: opened, started, ended, rewarded with this placement, closed.</summary>
    public void showRewardedVideo(string placementName)
    {
        // In this stub every callback fires synchronously before the call returns and no video is
        // shown; the real SDK raises them later, as the ad plays and closes.
        if (!initialized)
        {
            IronSourceEvents.RewardedVideoShowFailed(new IronSourceError(509, "No ads to show"));
            return;
        }
        IronSourceEvents.RewardedVideoOpened();
        IronSourceEvents.RewardedVideoStarted();
        IronSourceEvents.RewardedVideoEnded();
        IronSourceEvents.RewardedVideoRewarded(new IronSourcePlacement(placementName));
        IronSourceEvents.RewardedVideoClosed();
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public void loadInterstitial()
    {
        if (!initialized)
        {
            IronSourceEvents.InterstitialLoadFailed(new IronSourceError(508, "Init not called"));
            return;
        }
        // Ready at once in this stub; the real SDK loads over the network and raises the ready or
        // failed event later.
        interstitialReady = true;
        IronSourceEvents.InterstitialReady();
    }

    /// <summary>Shows the loaded interstitial: opened, show succeeded, closed; the next one must be loaded.</summary>
    public void showInterstitial()
    {
        if (!interstitialReady)
        {
            IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "No ads to show"));
            return;
        }
        interstitialReady = false;
        IronSourceEvents.InterstitialOpened();
        IronSourceEvents.InterstitialShowSucceeded();
        IronSourceEvents.InterstitialClosed();
    }

    public bool isOfferwallAvailable()
    {
        return initialized;
    }

    public void showOfferwall()
    {
        if (!initialized)
        {
            IronSourceEvents.OfferwallShowFailed(new IronSourceError(509, "No ads to show"));
            return;
        }
        IronSourceEvents.OfferwallOpened();
        IronSourceEvents.OfferwallClosed();
    }

    /// <summary>
    /// Reports each credit passed in since the last call, then a zero credit that closes the batch.
    /// </summary>
    public void getOfferwallCredits()
    {
        if (!initialized)
        {
            IronSourceEvents.GetOfferwallCreditsFailed(new IronSourceError(508, "Init not called"));
            return;
        }
        var credits = new List<int>(IronSourceStandIn.pendingCredits);
        IronSourceStandIn.pendingCredits.Clear();
        credits.Add(0);
        foreach (int credit in credits)
        {
            IronSourceStandIn.totalCredits += credit;
            IronSourceEvents.OfferwallCredited(new Dictionary<string, object> { { "credits", credit }, { "totalCredits", IronSourceStandIn.totalCredits } });
        }
    }
}

/// <summary>The stand-in's own host API: what the offerwall's offers pay out.</summary>
public static class IronSourceStandIn
{
    internal static readonly List<int> pendingCredits = new List<int>();
    internal static int totalCredits;

    /// <summary>Credits earned on the offerwall; the next getOfferwallCredits reports them.</summary>
    public static void AddOfferwallCredits(int credits)
    {
        pendingCredits.Add(credits);
    }
}
