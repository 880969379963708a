// Stand-ins for the ad, share and cross-promotion plug-ins (GoogleMobileAd, Supersonic, UniShare,
// Percent.CrossMarketingManager). Each logs what was asked; a rewarded video counts as watched to
// the end.
using System;
using UnityEngine;

public enum GADBannerSize
{
    BANNER,
}

public class GoogleMobileAdBanner
{
    public void Show()
    {
        Debug.Log("Ad: banner shown");
    }

    public void Hide()
    {
        Debug.Log("Ad: banner hidden");
    }
}

public static class GoogleMobileAd
{
    public static event Action OnInterstitialClosed;

    internal static void ResetStandIn()
    {
        OnInterstitialClosed = null;
    }

    public static void Init()
    {
    }

    public static void LoadInterstitialAd()
    {
    }

    /// <summary>
    /// Fires the close event at once; the real plug-in shows a full-screen ad and reports the close
    /// only when the user dismisses it.
    /// </summary>
    public static void ShowInterstitialAd()
    {
        Debug.Log("Ad: interstitial shown");
        OnInterstitialClosed?.Invoke();
    }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        return new GoogleMobileAdBanner();
    }
}

public class SupersonicPlacement
{
}

public class SupersonicError
{
    private readonly int code;
    private readonly string description;

    public SupersonicError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode() { return code; }
    public string getDescription() { return description; }
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onVideoStartEvent;
    public static event Action onVideoEndEvent;

    internal static void ResetStandIn()
    {
        onRewardedVideoInitSuccessEvent = null;
        onRewardedVideoInitFailEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onVideoAvailabilityChangedEvent = null;
        onVideoStartEvent = null;
        onVideoEndEvent = null;
    }

    internal static void InitSucceeded()
    {
        onRewardedVideoInitSuccessEvent?.Invoke();
        onVideoAvailabilityChangedEvent?.Invoke(true);
    }

    // A video played to its end.
    internal static void VideoShown()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onVideoStartEvent?.Invoke();
        onVideoEndEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(new SupersonicPlacement());
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class Supersonic
{
    private static readonly Supersonic agent = new Supersonic();
    private bool isInitialized;

    public static Supersonic Agent { get { return agent; } }

    public void start()
    {
    }

    public void initRewardedVideo(string appKey, string userId)
    {
        isInitialized = true;
        SupersonicEvents.InitSucceeded();
    }

    public bool isRewardedVideoAvailable()
    {
        return isInitialized;
    }

    /// <summary>
    /// Raises the whole watched-to-the-end sequence at once, reward included; the real SDK plays an
    /// ad first and raises these events as it goes.
    /// </summary>
    public void showRewardedVideo()
    {
        Debug.Log("Ad: rewarded video shown");
        SupersonicEvents.VideoShown();
    }
}

public class UniShare : MonoBehaviour
{
    /// <summary>
    /// Only logs: no screenshot is taken and no share sheet opens.
    /// </summary>
    public void TakeScreenshotAndShare()
    {
        Debug.Log("Share: screenshot shared");
    }
}

namespace Percent
{
    public class CrossMarketingManager
    {
        private static readonly CrossMarketingManager instance = new CrossMarketingManager();

        public static bool DidShowed { get; private set; }
        public static CrossMarketingManager Instance { get { return instance; } }

        public void show()
        {
            DidShowed = true;
            Debug.Log("CrossMarketing: shown");
        }
    }
}
