// Stand-in for the AppLovin MAX ads SDK: a small stand-in, not the real thing. No ad network is reached:
// loads complete on the next frame (or fail, with the setting MAX_AD_FILL=none), a shown ad prints one
// line and then sends its callbacks on the frames after, as the SDK does from its own hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the SDK's state in static sets: loaded ad units, created banners and shown banners. Each
/// load, show or init result is queued through Later onto a MaxSdkRunner object, made on first use,
/// whose Update calls the MaxSdkCallbacks raisers once the target frame count is reached; those
/// raisers fire the public events. Showing an ad removes its unit from the ready set, so the unit
/// must be loaded again before its next show. Host.Resetting clears these sets and flags along with
/// the event handlers.
/// </summary>
public abstract class MaxSdkBase
{
    public enum BannerPosition
    {
        BottomCenter
    }

    public enum ConsentDialogState
    {
        Unknown,
        Applies,
        DoesNotApply
    }

    public class SdkConfiguration
    {
        public ConsentDialogState ConsentDialogState;

        public override string ToString()
        {
            return "[SdkConfiguration ConsentDialogState: " + ConsentDialogState + "]";
        }
    }

    public struct Reward
    {
        public string Label;
        public int Amount;

        public override string ToString()
        {
            return "Reward: " + Amount + " " + Label;
        }
    }
}

public static class MaxSdkAndroid
{
    const int NoFillErrorCode = 204;
    const int NotReadyErrorCode = -1;

    static readonly HashSet<string> readyAds = new HashSet<string>();
    static readonly HashSet<string> banners = new HashSet<string>();
    static readonly HashSet<string> shownBanners = new HashSet<string>();
    static bool initialized;
    static bool hasUserConsent;
    static MaxSdkRunner runner;

    static MaxSdkAndroid()
    {
        Host.Resetting += () =>
        {
            readyAds.Clear();
            banners.Clear();
            shownBanners.Clear();
            initialized = false;
            hasUserConsent = false;
            SdkKey = null;
            runner = null;
        };
    }

    /// <summary>The consent dialog state the SDK reports (setting MAX_CONSENT_DIALOG_STATE, default DoesNotApply).</summary>
    public static MaxSdkBase.ConsentDialogState ConsentDialogState { get; set; } =
        Enum.TryParse(Environment.GetEnvironmentVariable("MAX_CONSENT_DIALOG_STATE"), true, out MaxSdkBase.ConsentDialogState state)
            ? state
            : MaxSdkBase.ConsentDialogState.DoesNotApply;

    /// <summary>"none" makes every load fail (setting MAX_AD_FILL, default "full").</summary>
    public static string AdFill { get; set; } = Environment.GetEnvironmentVariable("MAX_AD_FILL") ?? "full";

    public static string SdkKey { get; private set; }

    static bool Fills => !string.Equals(AdFill, "none", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Results arrive after a fixed number of frames here, whereas the real SDK's timing depends on
    /// the ad network's response.
    /// </summary>
    static void Later(int frames, Action action)
    {
        if (runner == null)
        {
            runner = new GameObject("MaxSdkRunner").AddComponent<MaxSdkRunner>();
        }
        runner.Add(Time.frameCount + frames, action);
    }

    public static void SetSdkKey(string sdkKey)
    {
        SdkKey = sdkKey;
    }

    public static void InitializeSdk()
    {
        var configuration = new MaxSdkBase.SdkConfiguration { ConsentDialogState = ConsentDialogState };
        Later(1, () =>
        {
            initialized = true;
            MaxSdkCallbacks.SdkInitialized(configuration);
        });
    }

    public static bool IsInitialized()
    {
        return initialized;
    }

    public static void SetHasUserConsent(bool hasConsent)
    {
        hasUserConsent = hasConsent;
    }

    public static bool HasUserConsent()
    {
        return hasUserConsent;
    }

    public static void LoadInterstitial(string adUnitId)
    {
        Load(adUnitId, MaxSdkCallbacks.InterstitialLoaded, MaxSdkCallbacks.InterstitialLoadFailed);
    }

    public static void LoadRewardedAd(string adUnitId)
    {
        Load(adUnitId, MaxSdkCallbacks.RewardedAdLoaded, MaxSdkCallbacks.RewardedAdLoadFailed);
    }

    static void Load(string adUnitId, Action<string> loaded, Action<string, int> failed)
    {
        Later(1, () =>
        {
            if (Fills)
            {
                readyAds.Add(adUnitId);
                loaded(adUnitId);
            }
            else
            {
                failed(adUnitId, NoFillErrorCode);
            }
        });
    }

    public static bool IsInterstitialReady(string adUnitId)
    {
        return readyAds.Contains(adUnitId);
    }

    public static bool IsRewardedAdReady(string adUnitId)
    {
        return readyAds.Contains(adUnitId);
    }

    public static void ShowInterstitial(string adUnitId)
    {
        if (!readyAds.Remove(adUnitId))
        {
            Later(1, () => MaxSdkCallbacks.InterstitialFailedToDisplay(adUnitId, NotReadyErrorCode));
            return;
        }
        Host.Output.WriteLine("[ad] interstitial");
        Later(1, () => MaxSdkCallbacks.InterstitialDisplayed(adUnitId));
        Later(2, () => MaxSdkCallbacks.InterstitialHidden(adUnitId));
    }

    public static void ShowRewardedAd(string adUnitId)
    {
        if (!readyAds.Remove(adUnitId))
        {
            Later(1, () => MaxSdkCallbacks.RewardedAdFailedToDisplay(adUnitId, NotReadyErrorCode));
            return;
        }
        Host.Output.WriteLine("[ad] rewarded");
        Later(1, () => MaxSdkCallbacks.RewardedAdDisplayed(adUnitId));
        // The reward is always the label "reward" with amount 1 in this stub, while the real SDK
        // passes the reward that the ad network reports.
        Later(2, () => MaxSdkCallbacks.RewardedAdReceivedReward(adUnitId, new MaxSdkBase.Reward { Label = "reward", Amount = 1 }));
        Later(3, () => MaxSdkCallbacks.RewardedAdHidden(adUnitId));
    }

    public static void CreateBanner(string adUnitId, MaxSdkBase.BannerPosition position)
    {
        banners.Add(adUnitId);
        Load(adUnitId, MaxSdkCallbacks.BannerAdLoaded, MaxSdkCallbacks.BannerAdLoadFailed);
    }

    public static void ShowBanner(string adUnitId)
    {
        if (banners.Contains(adUnitId) && shownBanners.Add(adUnitId))
        {
            Host.Output.WriteLine("[ad] banner");
        }
    }

    public static void HideBanner(string adUnitId)
    {
        shownBanners.Remove(adUnitId);
    }
}

public static class MaxSdkCallbacks
{
    static MaxSdkCallbacks()
    {
        Host.Resetting += () =>
        {
            OnSdkInitializedEvent = null;
            OnInterstitialLoadedEvent = null;
            OnInterstitialLoadFailedEvent = null;
            OnInterstitialAdFailedToDisplayEvent = null;
            OnInterstitialDisplayedEvent = null;
            OnInterstitialHiddenEvent = null;
            OnRewardedAdLoadedEvent = null;
            OnRewardedAdLoadFailedEvent = null;
            OnRewardedAdFailedToDisplayEvent = null;
            OnRewardedAdDisplayedEvent = null;
            OnRewardedAdReceivedRewardEvent = null;
            OnRewardedAdHiddenEvent = null;
            OnBannerAdLoadedEvent = null;
            OnBannerAdLoadFailedEvent = null;
        };
    }

    public static event Action<MaxSdkBase.SdkConfiguration> OnSdkInitializedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, int> OnInterstitialLoadFailedEvent;
    public static event Action<string, int> OnInterstitialAdFailedToDisplayEvent;
    public static event Action<string> OnInterstitialDisplayedEvent;
    public static event Action<string> OnInterstitialHiddenEvent;
    public static event Action<string> OnRewardedAdLoadedEvent;
    public static event Action<string, int> OnRewardedAdLoadFailedEvent;
    public static event Action<string, int> OnRewardedAdFailedToDisplayEvent;
    public static event Action<string> OnRewardedAdDisplayedEvent;
    public static event Action<string, MaxSdkBase.Reward> OnRewardedAdReceivedRewardEvent;
    public static event Action<string> OnRewardedAdHiddenEvent;
    public static event Action<string> OnBannerAdLoadedEvent;
    public static event Action<string, int> OnBannerAdLoadFailedEvent;

    internal static void SdkInitialized(MaxSdkBase.SdkConfiguration configuration) => OnSdkInitializedEvent?.Invoke(configuration);
    internal static void InterstitialLoaded(string adUnitId) => OnInterstitialLoadedEvent?.Invoke(adUnitId);
    internal static void InterstitialLoadFailed(string adUnitId, int errorCode) => OnInterstitialLoadFailedEvent?.Invoke(adUnitId, errorCode);
    internal static void InterstitialFailedToDisplay(string adUnitId, int errorCode) => OnInterstitialAdFailedToDisplayEvent?.Invoke(adUnitId, errorCode);
    internal static void InterstitialDisplayed(string adUnitId) => OnInterstitialDisplayedEvent?.Invoke(adUnitId);
    internal static void InterstitialHidden(string adUnitId) => OnInterstitialHiddenEvent?.Invoke(adUnitId);
    internal static void RewardedAdLoaded(string adUnitId) => OnRewardedAdLoadedEvent?.Invoke(adUnitId);
    internal static void RewardedAdLoadFailed(string adUnitId, int errorCode) => OnRewardedAdLoadFailedEvent?.Invoke(adUnitId, errorCode);
    internal static void RewardedAdFailedToDisplay(string adUnitId, int errorCode) => OnRewardedAdFailedToDisplayEvent?.Invoke(adUnitId, errorCode);
    internal static void RewardedAdDisplayed(string adUnitId) => OnRewardedAdDisplayedEvent?.Invoke(adUnitId);
    internal static void RewardedAdReceivedReward(string adUnitId, MaxSdkBase.Reward reward) => OnRewardedAdReceivedRewardEvent?.Invoke(adUnitId, reward);
    internal static void RewardedAdHidden(string adUnitId) => OnRewardedAdHiddenEvent?.Invoke(adUnitId);
    internal static void BannerAdLoaded(string adUnitId) => OnBannerAdLoadedEvent?.Invoke(adUnitId);
    internal static void BannerAdLoadFailed(string adUnitId, int errorCode) => OnBannerAdLoadFailedEvent?.Invoke(adUnitId, errorCode);
}

/// <summary>The SDK's hidden object: runs each queued callback in Update once its frame has come.</summary>
class MaxSdkRunner : MonoBehaviour
{
    readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

    internal void Add(int frame, Action action)
    {
        queue.Add(new KeyValuePair<int, Action>(frame, action));
    }

    void Update()
    {
        int index;
        while ((index = queue.FindIndex(item => item.Key <= Time.frameCount)) >= 0)
        {
            Action action = queue[index].Value;
            queue.RemoveAt(index);
            action();
        }
    }
}
