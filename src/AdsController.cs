/*
 * Runs the Android ad flow through the MAX SDK and the consent flow that gates it. Start hooks the
 * consent dialog event and then initializes the SDK. OnSdkInitialized then does one of two things.
 * It can open the consent screen and return, leaving OnConsentDialogShown to start the ads on the
 * first answer. Otherwise it starts the enabled interstitial, rewarded and banner ads itself and
 * applies analytics consent. Each ad type loads its next ad after a show, hide or failure, and
 * interstitials are paced by a play timer and a pacing type chosen at launch or on return from a
 * long pause.
 */
using System;
using UnityEngine;
using GameAnalyticsSDK;

public class AdsController : MonoBehaviour
{
    private const string BANNER_AD_ID = "YOUR_BANNER_AD_UNIT_ID",
                         INTERSTITIAL_AD_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID",
                         REWARDED_AD_ID = "YOUR_REWARDED_AD_UNIT_ID";

    public static AdsController Instance { get; private set; }

    /// <summary>
    /// Holds the caller's reward callback from ShowRewarded until the reward event arrives;
    /// ReceiveVideoReward runs it once and clears it.
    /// </summary>
    private event Action onRewardedSuccessful;
    public event Action OnRewardedLoaded;

    /// <summary>
    /// timeElapsed counts seconds since the last shown interstitial while the timer is enabled;
    /// pauseTime is the realtimeSinceStartup value taken when the app was last paused.
    /// </summary>
    private float timeElapsed, pauseTime;

    /// <summary>
    /// Selects the pacing rule ShowInterstitial applies; only an interstitial that is actually
    /// shown sets it back to Regular.
    /// </summary>
    private enum InterstitialType { Regular, FreshBoot, UserReturn }
    private InterstitialType interstitialType;

    private bool timerEnabled = true;

    /// <summary>
    /// Asks the SDK on every read rather than caching a flag, so it reflects the SDK's current
    /// readiness.
    /// </summary>
    public bool IsRewardedLoaded => MaxSdkAndroid.IsRewardedAdReady(REWARDED_AD_ID);

    void Awake()
    {
        Instance = this;
        // A player with at least one game played gets the FreshBoot rule for the first
        // interstitial of this launch, while a first session waits the full Regular delay.
        if (GameData.Instance.GamesPlayed > 0)
            interstitialType = InterstitialType.FreshBoot;
        else
            interstitialType = InterstitialType.Regular;		
    }
    
    void Start()
    {
        // Subscribed before the SDK starts, so the answer from a consent screen opened in
        // OnSdkInitialized reaches this class.
        GdprUI.OnConsentDialogShownEvent += OnConsentDialogShown;
        InitializeSdk();
    }

    private void OnConsentDialogShown()
	{
		Debug.Log("OnConsentDialogShown");

		Debug.Log("AdvertisingConsent: " + GameData.Instance.AdvertisingConsent);
		CheckConsents();
		
		MaxSdkAndroid.SetHasUserConsent(GameData.Instance.AdvertisingConsent); // Indicate if you have received user consent.
		
		// Read before the flag is set and saved, so only the first answer starts the ads below;
		// later answers only update consent and analytics.
		bool firstAnswer = !GameData.Instance.ConsentDialogShown;
		GameData.Instance.ConsentDialogShown = true;
        GameData.Instance.Save();

		ApplyAnalyticsConsent();

		// The first answer starts the ads that OnSdkInitialized held back until the consent was
		// known.
		if (firstAnswer)
		{
			if (GameSettings.Instance.InterstitialEnabled)
				InitializeInterstitialAds();

			if (GameSettings.Instance.RewardedEnabled)
				InitializeRewardedAds();

			if (GameSettings.Instance.BannerEnabled)
				InitializeBannerAds();
		}
	}
	
	
	private void CheckConsents()
	{
		Debug.Log("CheckConsents");

		// Either refusal brings up the warning; with both consents granted nothing is shown.
		if (!GameData.Instance.AdvertisingConsent || !GameData.Instance.AnalyticsConsent)
			GdprWarning.Instance.Show();
	}
	
	private void ApplyAnalyticsConsent()
	{
		Debug.Log("AnalyticsConsent: " + GameData.Instance.AnalyticsConsent);
		
		// Event submission and Tenjin follow the consent either way, so a refusal takes effect at
		// once; Crashlytics starts only with consent.
		GameAnalytics.SetEnabledEventSubmission(GameData.Instance.AnalyticsConsent);

		//Tenjin
		TenjinApp.Instance.Connect();

		if (GameData.Instance.AnalyticsConsent)
		{
			//Crashlytics
			Fabric.Runtime.Fabric.Initialize();
		}
	}
    
    void Update()
    {
        // While StopTimer is in effect, time does not count toward AdDelay or the 10-second
        // FreshBoot wait.
        if (timerEnabled)
            timeElapsed += Time.deltaTime;
    }

    public void StartTimer()
    {
        timerEnabled = true;
    }

    public void StopTimer()
    {
        timerEnabled = false;
    }

    private void InitializeSdk()
    {
        Debug.Log("InitializeSdk");
		
		MaxSdkCallbacks.OnSdkInitializedEvent += OnSdkInitialized;

		MaxSdkAndroid.SetSdkKey("YOUR_MAX_SDK_KEY");
        MaxSdkAndroid.InitializeSdk();
    }
    
    public void InitializeInterstitialAds()
    {
        Debug.Log("InitializeInterstitialAds");
		
	    MaxSdkCallbacks.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
	    MaxSdkCallbacks.OnInterstitialLoadFailedEvent += OnInterstitialFailedEvent;
	    MaxSdkCallbacks.OnInterstitialAdFailedToDisplayEvent += InterstitialFailedToDisplayEvent;
	    MaxSdkCallbacks.OnInterstitialHiddenEvent += OnInterstitialDismissedEvent;
	    MaxSdkCallbacks.OnInterstitialDisplayedEvent += InterstitialDisplayed;

        LoadInterstitial();
    }

    private void LoadInterstitial()
    {
        Debug.Log("LoadInterstitial");
        
        MaxSdkAndroid.LoadInterstitial(INTERSTITIAL_AD_ID);
	}
	
	private void OnInterstitialLoadedEvent( string adUnitId )
	{
        // Interstitial ad is ready to be shown. MaxSdkAndroid.IsInterstitialReady(interstitialAdUnitId) will now return 'true'
        Debug.Log("OnInterstitialLoadedEvent: " + adUnitId);
    }
	
	private void OnInterstitialFailedEvent( string adUnitId, int errorCode )
	{
        // Retry loading in 3 seconds
		Debug.Log(String.Format("OnInterstitialFailedEvent: {0} {1}", adUnitId, errorCode));
        // Invoke calls LoadInterstitial by name after 3 seconds, so a failing load keeps retrying
        // at that interval until one succeeds.
        Invoke("LoadInterstitial", 3);
    }
    
	private void InterstitialFailedToDisplayEvent( string adUnitId, int errorCode )
	{
        Debug.Log(String.Format("InterstitialFailedToDisplayEvent: {0} {1}", adUnitId, errorCode));
        LoadInterstitial();
	}
	
	private void OnInterstitialDismissedEvent( string adUnitId )
	{
        Debug.Log("OnInterstitialDismissedEvent: " + adUnitId);
        LoadInterstitial();
    }
	
	private void InterstitialDisplayed( string adUnitId )
    {
		Debug.Log("InterstitialDisplayed: " + adUnitId);
		// Loading again as soon as one is displayed gives the next ShowInterstitial a ready ad;
		// the hidden and failed-to-display handlers reload the same way.
		LoadInterstitial();
	}

    public void InitializeRewardedAds()
	{
        Debug.Log("InitializeRewardedAds");
		
		// Attach callback
        MaxSdkCallbacks.OnRewardedAdLoadedEvent += OnRewardedAdLoadedEvent;
        MaxSdkCallbacks.OnRewardedAdHiddenEvent += OnRewardedAdDismissedEvent;
        MaxSdkCallbacks.OnRewardedAdLoadFailedEvent += OnRewardedAdFailedEvent;
        MaxSdkCallbacks.OnRewardedAdFailedToDisplayEvent += RewardedAdFailedToDisplayEvent;
        MaxSdkCallbacks.OnRewardedAdDisplayedEvent += RewardedAdDisplayed;
        MaxSdkCallbacks.OnRewardedAdReceivedRewardEvent += OnRewardedVideoReceivedReward;

		LoadRewardedAd();
	}

    private void LoadRewardedAd()
    {
        Debug.Log("LoadRewardedAd");
        
        // Load a rewarded ad
        MaxSdkAndroid.LoadRewardedAd(REWARDED_AD_ID); 
    }
    
    private void OnRewardedAdLoadedEvent( string adUnitId )
    {
        // Rewarded ad is ready to be shown. MaxSdkAndroid.IsRewardedAdReady(rewardedAdUnitId) will now return 'true'
        Debug.Log("OnRewardedAdLoadedEvent: " + adUnitId);

        // Raised on every successful load, including the reload after each show, so listeners can
        // react whenever a rewarded ad becomes ready.
        if (OnRewardedLoaded != null)
            OnRewardedLoaded();
    }
    
    private void OnRewardedAdDismissedEvent( string adUnitId )
    {
        // Rewarded ad is hidden. Pre-load the next ad
        Debug.Log("OnRewardedAdDismissedEvent: " + adUnitId);
        LoadRewardedAd();
    }
    
    private void OnRewardedAdFailedEvent( string adUnitId, int errorCode )
    {
        // Rewarded ad failed to load 
        // We will advertise again in 3 seconds

        Debug.Log(String.Format("OnRewardedAdFailedEvent: {0} {1}", adUnitId, errorCode));

        // Same 3-second retry by method name as for interstitials.
        Invoke("LoadRewardedAd", 3);
    }

    private void RewardedAdFailedToDisplayEvent( string adUnitId, int errorCode )
    {
        // Rewarded ad failed to display. We recommend loading the next ad
        Debug.Log(String.Format("RewardedAdFailedToDisplayEvent: {0} {1}", adUnitId, errorCode));
        LoadRewardedAd();
    }
    
    private void RewardedAdDisplayed( string adUnitId )
    {
        Debug.Log("RewardedAdDisplayed: " + adUnitId);
        LoadRewardedAd();
    }
    
    private void OnRewardedVideoReceivedReward( string arg1, MaxSdkBase.Reward arg2 )
    {
        Debug.Log(String.Format("OnRewardedVideoReceivedReward: {0} {1}", arg1, arg2));
        // The SDK's reward value is only logged; what the player receives is whatever callback
        // ShowRewarded stored.
        ReceiveVideoReward();
    }

    public void InitializeBannerAds()
    {
        Debug.Log("InitializeBannerAds");

        // Attach callback
        MaxSdkCallbacks.OnBannerAdLoadFailedEvent += BannerAdLoadFailed;
        MaxSdkCallbacks.OnBannerAdLoadedEvent += BannerAdLoaded;
        
        ShowBanner();
    }

    public void ShowBanner()
    {
        // Check if Player has NoAdsPack
        if (!GameManager.Instance.NoAds)
        {
            // Skipped entirely for NoAds players; RemoveBanner only calls HideBanner on this unit.
            MaxSdkAndroid.CreateBanner(BANNER_AD_ID, MaxSdkBase.BannerPosition.BottomCenter);
            MaxSdkAndroid.ShowBanner(BANNER_AD_ID);
        }
    }
	
	private void BannerAdLoaded( string obj )
	{
        Debug.Log("BannerAdLoaded: " + obj);
	}
    
    private void BannerAdLoadFailed( string arg1, int arg2 )
	{
        Debug.Log(String.Format("BannerAdLoadFailed: {0} {1}", arg1, arg2));
	}
	
	private void OnSdkInitialized( MaxSdkBase.SdkConfiguration sdkConfiguration )
    {
        Debug.Log("OnSdkInitialized: " + sdkConfiguration);
		
        Debug.Log("ConsentDialogShown: " + GameData.Instance.ConsentDialogShown);
        
        // With an Unknown dialog state all consent handling is skipped and the ads start with
        // whatever consent is stored.
        if (sdkConfiguration.ConsentDialogState != MaxSdkBase.ConsentDialogState.Unknown)
        {
            if (sdkConfiguration.ConsentDialogState == MaxSdkBase.ConsentDialogState.Applies)
            {
                // Both consents are preset to true before the screen opens; OnConsentDialogShown
                // reads whatever the user leaves, then starts the ads and analytics.
                if (!GameData.Instance.ConsentDialogShown)
                {
                    GameData.Instance.AdvertisingConsent = true;
                    GameData.Instance.AnalyticsConsent = true;
                    
                    // Returning here defers both the ads and ApplyAnalyticsConsent to
                    // OnConsentDialogShown; the preset consents are saved there.
                    UIManager.ShowScreen(EScreenType.GdprScreen);
                    return;
                }
            }
            else
            {
                // Where the dialog does not apply, both consents are forced to true and saved, so
                // the CheckConsents call below shows no warning.
                if (!GameData.Instance.AdvertisingConsent || !GameData.Instance.AnalyticsConsent)
                {
                    GameData.Instance.AdvertisingConsent = true;
                    GameData.Instance.AnalyticsConsent = true;
                    GameData.Instance.Save();
                }
            }

            // Reached for an already answered dialog or a region where it does not apply; a stored
            // refusal brings up the warning on this launch.
            CheckConsents();
        }
        
        if (GameSettings.Instance.InterstitialEnabled)
            InitializeInterstitialAds();

        if (GameSettings.Instance.RewardedEnabled)
            InitializeRewardedAds();

        if (GameSettings.Instance.BannerEnabled)
            InitializeBannerAds();
        
        // Runs on every launch that does not wait for the dialog, so consent stored in an earlier
        // session takes effect without it.
        ApplyAnalyticsConsent();
    }

    private void ReceiveVideoReward()
    {
        if (onRewardedSuccessful != null)
            onRewardedSuccessful();
        // Cleared after running so a later reward event without a new ShowRewarded does nothing;
        // if no reward arrives, the callback stays until the next ShowRewarded replaces it.
        onRewardedSuccessful = null;
    }
	
	public void ShowRewarded(Action onSuccessful)
	{
        Debug.Log("ShowRewarded");
		
        // When the SDK is not initialized or no ad is ready, the call returns silently and
        // onSuccessful is never invoked, so the caller gets no reward and no signal.
        if (!MaxSdkAndroid.IsInitialized() || !MaxSdkAndroid.IsRewardedAdReady(REWARDED_AD_ID))
            return;

        onRewardedSuccessful = onSuccessful;
        MaxSdkAndroid.ShowRewardedAd(REWARDED_AD_ID);
	}

    public void ShowInterstitial()
    {
        Debug.Log("ShowInterstitial");
        Debug.Log("InterstitialType: " + interstitialType);
        
        // We do not display the video ad to Player with noads
        if (!MaxSdkAndroid.IsInitialized() || !MaxSdkAndroid.IsInterstitialReady(INTERSTITIAL_AD_ID) || GameManager.Instance.NoAds)
            return;

        bool show = false;
        switch (interstitialType)
        {
            case InterstitialType.Regular:
                // For example, with AdDelay 30, a call after 25 seconds of timed play is skipped
                // and one after 31 seconds shows.
                if (timeElapsed >= RemoteConfig.Instance.AdDelay)
                    show = true;

                break;
            case InterstitialType.FreshBoot:
                // A fixed 10-second wait, with no wait at all when SessionCrashed equals 2.
                if (timeElapsed >= 10 || GameManager.Instance.SessionCrashed == 2)
                    show = true;

                break;
            case InterstitialType.UserReturn:
                show = true;
                break;
        }

        if (show)
        {
            // Timer and type change only when an ad is shown, so a skipped call keeps its type; a
            // UserReturn that found no ready ad still shows on the next call.
            timeElapsed = 0;
            MaxSdkAndroid.ShowInterstitial(INTERSTITIAL_AD_ID);
            interstitialType = InterstitialType.Regular;
        }
    }

    public void RemoveBanner()
    {
        MaxSdkAndroid.HideBanner(BANNER_AD_ID);
    }
    
    private void OnApplicationPause(bool pause)
    {
        Debug.Log("OnApplicationPause: " + pause);
        Debug.Log("pauseTime: " + pauseTime);
        Debug.Log("realtimeSinceStartup: " + Time.realtimeSinceStartup);
        
        if (!pause)
        {
            // For example, paused at 100 s and resumed at 170 s gives 70 s away, so the next
            // interstitial is forced at once. This is skipped while the launch's FreshBoot ad is
            // still pending or the setting is off.
            if (interstitialType != InterstitialType.FreshBoot && GameSettings.Instance.UserReturnIntersitital && Time.realtimeSinceStartup - pauseTime >= 60f)
            {
                interstitialType = InterstitialType.UserReturn;
                ShowInterstitial();
            }
        }
        else
            pauseTime = Time.realtimeSinceStartup;
    }
}
