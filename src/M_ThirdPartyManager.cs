/*
 * Acts as one persistent hub that links the game to game services, in-app purchases, screenshot
 * sharing, banner and interstitial ads and rewarded video, and turns their results into game
 * events. Awake keeps the first instance alive across scene loads and destroys later copies, and
 * Start then sets up ads, game services, purchases and sharing in that order. Purchase and restore
 * results write unlock flags into M_DataManager's dbData.isOpen and post notifications through
 * M_EventManager, so other objects can save data and refresh their UI. The banner is created only
 * when BannerInit is called, and isShowBanner records that it exists so a no-ads purchase can hide
 * it.
 */
using UnityEngine;
using SA.Common.Pattern;
using NorvelixLibrary;
using EnumList = NorvelixLibrary.EnumList;

/// <summary>
/// Must sit on a GameObject that also carries a UniShare component, because ShareInit fetches it
/// from this same object and Share uses it directly.
/// </summary>
public class M_ThirdPartyManager : MonoBehaviour
{
    //Supersonic key
    public const string SuperSonicIOS = "YOUR_SUPERSONIC_IOS_APP_KEY";
    /// <summary>
    /// Passed with uniqueUserId to initRewardedVideo in ADInit, and again in ShowRewardAd when no
    /// video is ready.
    /// </summary>
    public const string SuperSonicAndroid = "YOUR_SUPERSONIC_ANDROID_APP_KEY";

    /// <summary>
    /// Set by the first Awake and kept for the life of the app; it is null until that Awake has
    /// run, so a caller reading Instance earlier gets null.
    /// </summary>
    private static M_ThirdPartyManager instance = null;

    private UniShare shareObject;

    /// <summary>
    /// Assigned by BannerInit; the purchase and restore paths call Hide on it only when
    /// isShowBanner is true, so they don't touch it before BannerInit has created one.
    /// </summary>
    public GoogleMobileAdBanner banner;
    /// <summary>
    /// Becomes true once BannerInit has created and shown a banner.
    /// </summary>
    private bool isShowBanner = false;

    /// <summary>
    /// Sent as the user identifier on each initRewardedVideo call.
    /// </summary>
    private string uniqueUserId = "gosu";

    public static M_ThirdPartyManager Instance
    {
        get
        {
            return instance;
        }
        set
        {
            // The setter returns without storing anything, so assigning Instance has no effect and
            // only Awake changes the stored instance.
            return;
        }
    }

    /// <summary>
    /// Keeps a single manager across scenes: the first copy registers itself and survives scene
    /// loads, and any later copy, such as one in a scene that is loaded again, is destroyed at
    /// once, so its Start never runs and no SDK callback is subscribed twice.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// Runs only on the instance that survived Awake, so each SDK is initialised and each callback
    /// subscribed once per app run.
    /// </summary>
    private void Start()
    {
        ADInit();
        GameServiceInit();
        InAppInit();
        ShareInit();
    }

    #region Game Service
    private void GameServiceInit()
    {
        UM_GameServiceManager.Instance.Connect();
    }

    /// <summary>
    /// Thin wrapper for UI or game code; the board id and score go to the game service unchanged.
    /// </summary>
    public void UpdateLeaderBoard(string leaderboardID, long score)
    {
        UM_GameServiceManager.Instance.SubmitScore(leaderboardID, score);
    }

    public void UpdateAchievement(string achievementID)
    {
        UM_GameServiceManager.Instance.UnlockAchievement(achievementID);
    }

    /// <summary>
    /// Plays the shared click sound before opening the native UI, the same pattern used by each
    /// button handler in this class.
    /// </summary>
    public void ShowLeaderBoard()
    {
        M_SoundManager.Instance.click.Play();
        UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
    }

    public void ShowAchievement()
    {
        M_SoundManager.Instance.click.Play();
        UM_GameServiceManager.Instance.ShowAchievementsUI();
    }
    #endregion Game Service

    #region In App Purchase
    /// <summary>
    /// Connects the purchase client, then subscribes both result handlers: OnPurchaseFinished
    /// drives unlocks, while OnRestoreFinished only logs, because owned items are applied by
    /// AndroidRestore instead.
    /// </summary>
    private void InAppInit()
    {
        UM_InAppPurchaseManager.Client.Connect();
        UM_InAppPurchaseManager.Client.OnRestoreFinished += OnRestoreFinished;

        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
    }

    /// <summary>
    /// Starts a purchase; the outcome arrives later through OnPurchaseFlowFinishedAction, not as a
    /// return value.
    /// </summary>
    public void PurchaseItem(string itemID)
    {
        UM_InAppPurchaseManager.Client.Purchase(itemID);
    }

    /// <summary>
    /// Maps a successful product id to its reward: no_ads hides an existing banner and announces
    /// that ads are removed, while martial_N sets dbData.isOpen[N] and asks for a save. For
    /// example, martial_3 sets isOpen[3], posts DATA_SAVE_IN_MANAGER and then COMPLETE_MARTIAL_BUY.
    /// Failed results and ids that are not listed change nothing. isOpen needs at least 15 entries
    /// so that martial_14 can write index 14.
    /// </summary>
    private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
        if (result.isSuccess)
        {
            switch(result.product.id)
            {
                case "no_ads":
                    if(isShowBanner)
                    {
                        // The banner is only hidden, not destroyed, and isShowBanner keeps its
                        // value.
                        banner.Hide();
                    }
                    // BUY_NO_ADS and NO_ADS_BUTTON_INACTIVE both carry true as the event
                    // parameter, and COMPLETE_MARTIAL_BUY is posted here too, so its listeners run
                    // after every successful product in this switch.
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_NO_ADS, this, true);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, this, true);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_1":
                    // The flag is set before the save event is posted; if the save happens while
                    // that event is handled, reversing the order would leave the new unlock out of
                    // it. Each martial case below follows the same order.
                    M_DataManager.Instance.dbData.isOpen[1] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_2":
                    M_DataManager.Instance.dbData.isOpen[2] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_3":
                    M_DataManager.Instance.dbData.isOpen[3] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_4":
                    M_DataManager.Instance.dbData.isOpen[4] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_5":
                    M_DataManager.Instance.dbData.isOpen[5] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_6":
                    M_DataManager.Instance.dbData.isOpen[6] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_7":
                    M_DataManager.Instance.dbData.isOpen[7] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_8":
                    M_DataManager.Instance.dbData.isOpen[8] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_9":
                    M_DataManager.Instance.dbData.isOpen[9] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_10":
                    M_DataManager.Instance.dbData.isOpen[10] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_11":
                    M_DataManager.Instance.dbData.isOpen[11] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_12":
                    M_DataManager.Instance.dbData.isOpen[12] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_13":
                    M_DataManager.Instance.dbData.isOpen[13] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
                case "martial_14":
                    M_DataManager.Instance.dbData.isOpen[14] = true;
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
                    break;
            }
            
        }
        else
        {

        }
    }

    /// <summary>
    /// Button handler for restore: plays the click sound and re-applies owned products through
    /// AndroidRestore rather than asking the client to restore, so this path does not raise
    /// OnRestoreFinished.
    /// </summary>
    public void RestoreItem()
    {
        M_SoundManager.Instance.click.Play();
        AndroidRestore();
    }
    
    /// <summary>
    /// Checks ownership of each known product separately, so several can apply in one call. Each
    /// owned martial_N sets isOpen[N] and posts its own save and completion events, so owning three
    /// martial items posts six events. Calling it again only sets the same flags again. The answers
    /// depend on what the purchase client already knows, which relies on InAppInit having connected
    /// it.
    /// </summary>
    public void AndroidRestore()
    {
        // Unlike the purchase path, restoring no_ads posts no COMPLETE_MARTIAL_BUY.
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("no_ads"))
        {
            if (isShowBanner)
            {
                banner.Hide();
            }
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_NO_ADS, this, true);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, this, true);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_1"))
        {
            M_DataManager.Instance.dbData.isOpen[1] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_2"))
        {
            M_DataManager.Instance.dbData.isOpen[2] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_3"))
        {
            M_DataManager.Instance.dbData.isOpen[3] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_4"))
        {
            M_DataManager.Instance.dbData.isOpen[4] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_5"))
        {
            M_DataManager.Instance.dbData.isOpen[5] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_6"))
        {
            M_DataManager.Instance.dbData.isOpen[6] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_7"))
        {
            M_DataManager.Instance.dbData.isOpen[7] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_8"))
        {
            M_DataManager.Instance.dbData.isOpen[8] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_9"))
        {
            M_DataManager.Instance.dbData.isOpen[9] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_10"))
        {
            M_DataManager.Instance.dbData.isOpen[10] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_11"))
        {
            M_DataManager.Instance.dbData.isOpen[11] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_12"))
        {
            M_DataManager.Instance.dbData.isOpen[12] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_13"))
        {
            M_DataManager.Instance.dbData.isOpen[13] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
        if (UM_InAppPurchaseManager.Client.IsProductPurchased("martial_14"))
        {
            M_DataManager.Instance.dbData.isOpen[14] = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.COMPLETE_MARTIAL_BUY, this, null);
        }
 
    }
    
    /// <summary>
    /// Only logs the outcome; unlock state is not changed here.
    /// </summary>
    private void OnRestoreFinished(UM_BaseResult result)
    {
        if(result.IsSucceeded)
        {
            Debug.Log("Restore Fnished Successfully");
        }
        else
        {
            Debug.Log("Restore Fnished with error");
        }
    }
    #endregion In App Purchase

    #region Share
    /// <summary>
    /// Caches the sharing component from this GameObject; Share relies on this having run in Start,
    /// because shareObject is null before then.
    /// </summary>
    private void ShareInit()
    {
        shareObject = GetComponent<UniShare>();
    }
    
    public void Share()
    {
        M_SoundManager.Instance.click.Play();
        shareObject.TakeScreenshotAndShare();
    }
    #endregion Share

    #region AD
    /// <summary>
    /// Called from outside rather than from Start, so the banner appears only when a caller asks
    /// for it. It reads dbUser.isBuyNoAds, so user data must already be loaded for a no-ads buyer
    /// to get no banner. Each call made while ads are not bought creates and shows a new top-centre
    /// banner and replaces the banner field.
    /// </summary>
    public void BannerInit()
    {
        if(!M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            banner = GoogleMobileAd.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.BANNER);
            banner.Show();
            isShowBanner = true;
        }
    }
    
    /// <summary>
    /// Sets up both ad systems. The interstitial close handler is attached before the first load,
    /// so the reload cycle in InterstitialClosed is in place from the start, and every rewarded
    /// video handler is attached before the agent starts, so no early init callback is missed.
    /// </summary>
    private void ADInit()
    {
        //Google mobile ad init
        GoogleMobileAd.Init();
        GoogleMobileAd.OnInterstitialClosed += InterstitialClosed;
        // Preloads one interstitial so that ShowInterstitialAd has one ready.
        GoogleMobileAd.LoadInterstitialAd();

        //Supersonic init
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;

        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;

        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;

        Supersonic.Agent.start();
        Supersonic.Agent.initRewardedVideo(SuperSonicAndroid, uniqueUserId);
    }

    /// <summary>
    /// Shows the interstitial that is loaded; the next one is requested in InterstitialClosed once
    /// this one is dismissed.
    /// </summary>
    public void ShowInterstitialAd()
    {
        GoogleMobileAd.ShowInterstitialAd();
    }
    
    /// <summary>
    /// If no rewarded video is ready, runs the init again with the same key and user id before
    /// asking the agent to show a video.
    /// </summary>
    public void ShowRewardAd()
    {
        if (Supersonic.Agent.isRewardedVideoAvailable() == true)
        {
            Supersonic.Agent.showRewardedVideo();
        }
        else
        {
            Supersonic.Agent.initRewardedVideo(SuperSonicAndroid, uniqueUserId);
            Supersonic.Agent.showRewardedVideo();
        }
    }
    
    /// <summary>
    /// Keeps one interstitial queued: each close starts loading the next one.
    /// </summary>
    private void InterstitialClosed()
    {
        GoogleMobileAd.LoadInterstitialAd();
    }

    void VideoAvailabilityChangedEvent(bool available)
    {

    }

    /// <summary>
    /// The only rewarded video callback that affects the game: it posts VIDEO_REWARD with a null
    /// payload and does not read the placement argument.
    /// </summary>
    void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.VIDEO_REWARD, this, null);
    }

    void RewardedVideoAdClosedEvent()
    {

    }

    void RewardedVideoInitSuccessEvent()
    {
        Debug.Log("RewardedVideoInitSuccessEvent");
    }

    /// <summary>
    /// Logs the SDK's error code and description when rewarded video init fails.
    /// </summary>
    void RewardedVideoInitFailEvent(SupersonicError error)
    {
        Debug.Log("InterstitialLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
    }

    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("RewardedVideoAdOpenedEvent");
    }

    void VideoStartEvent()
    {
        Debug.Log("VideoStartEvent");
    }

    void VideoEndEvent()
    {
        Debug.Log("VideoEndEvent");
    }
    #endregion AD

    /// <summary>
    /// Plays the click sound, then opens an external web page through the platform's URL handler.
    /// </summary>
    public void ClickFacebook()
    {
        M_SoundManager.Instance.click.Play();
        Application.OpenURL("https://www.facebook.com/taltatix/");
    }

    /// <summary>
    /// Opens the app's store page through a market: scheme URL, which Android store apps handle.
    /// </summary>
    public void ClickRate()
    {
        M_SoundManager.Instance.click.Play();
        Application.OpenURL("market://details?id=com.percent.gosu");
    }
}
