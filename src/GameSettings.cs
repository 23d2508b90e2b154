/*
 * Exposes a set of inspector-set feature switches for ads, rewards, revive and VIP features as
 * read-only properties. The component is published through a static Instance assigned in Awake.
 * Other code, such as the game over window, reads the flags through Instance, so a read before
 * this Awake finds it null.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using BitGem.UI;

public class GameSettings : MonoBehaviour {

    [SerializeField] bool reviveEnabled = true;
    [SerializeField] bool levelOverRewardEnabled = true;
    [SerializeField] bool bannerEnabled = true;
    [SerializeField] bool interstitialEnabled = true;
    [SerializeField] bool rewardedEnabled = true;
    [SerializeField] bool vipReminderEnabled = true;
    [SerializeField] bool noAdsEnabled = true;
    [SerializeField] bool userReturnIntersitital = true;
    [SerializeField] bool vipModeEnabled = true;

    public bool ReviveEnabled => reviveEnabled;
    public bool LevelOverRewardEnabled => levelOverRewardEnabled;
    public bool BannerEnabled => bannerEnabled;
    public bool InterstitialEnabled => interstitialEnabled;
    public bool RewardedEnabled => rewardedEnabled;
    public bool VipReminderEnabled => vipReminderEnabled;
    public bool NoAdsEnabled => noAdsEnabled;
    public bool UserReturnIntersitital => userReturnIntersitital;
    public bool VipModeEnabled => vipModeEnabled;

    public static GameSettings Instance { get; private set; }

    private void Awake () {
        // A GameSettings that wakes later replaces this one as Instance.
        Instance = this;
    }
}
