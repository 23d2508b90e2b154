/*
 * Runs the end-of-level window. When shown, it reads win or loss from the gameplay window, counts
 * the game for the session and shows the result header and gem reward. It may also offer a
 * rewarded-ad button, then shows either the VIP reminder screen or an interstitial ad. A click
 * anywhere on the window goes to the next level after a win or restarts the level after a loss.
 * The gem total label follows GameData's change event, which is subscribed once in OnAwake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class GameOverUI : WindowUI, IPointerClickHandler {
    [SerializeField] private Animator fadeAnimator = null;
    [SerializeField] private Button btnReward = null;
    [SerializeField] private Text txtHeader = null;
    [SerializeField] private Text diamondsValueText = null;

    [SerializeField] private Text gemsLabel = null;
    [SerializeField] private FlyingsGems flyingGems = null;
    [SerializeField] private RectTransform flyingGemsTarget = null;

    public bool WinStatus;

    public static GameOverUI Instance { get; private set; }

    protected override void OnAwake () {
        Instance = this;
        btnReward.onClick.AddListener (OnRewardCollect);
        GameData.Instance.OnChangeGems += OnChangeGems;
    }

    void OnChangeGems (int gems) {
        diamondsValueText.text = GameData.Instance.Gems.ToString ();
    }

    void OnRewardCollect () {
        // Gems are granted only in the rewarded-ad callback, after which the button is hidden so
        // it is not offered again in this showing.
        AdsController.Instance.ShowRewarded (() => {
            GameData.Instance.AddGems (100);
            HideRewardButton ();
            flyingGems.Show ();
        });
    }

    void CloseAndProceedToMainMenu () {
        Hide ();
    }

    protected override void OnShowBegin () {
        flyingGems.Hide ();

        WinStatus = UIManager.Instance.GamePlay.IsWon;
        GameManager.Instance.SessionGamesPlayed++;

        // With int arguments, Random.Range(0, 4) returns 0 to 3 and only 0 qualifies, so the
        // button is offered in about one showing in four. It also requires a loaded rewarded ad.
        bool needRewardButton = GameSettings.Instance.LevelOverRewardEnabled && UnityEngine.Random.Range (0, 4) == 0;
        btnReward.gameObject.SetActive (needRewardButton && AdsController.Instance.IsRewardedLoaded);

        diamondsValueText.text = GameData.Instance.Gems.ToString ();

        gemsLabel.gameObject.SetActive (WinStatus);
        gemsLabel.text = "+" + GameManager.Instance.GemsReward.ToString ();

        if (WinStatus) {
            fadeAnimator.SetTrigger ("Fade");
            txtHeader.text = "LEVEL COMPLETED!";
        } else {
            if (GameManager.Instance.NeedRevive) {
                fadeAnimator.SetTrigger ("Idle");
            } else {
                fadeAnimator.SetTrigger ("Fade");
            }
            var progressNormalized = GamePlayControl.Instance.ProgressControl.CurrentProgressNormalized;
            // Truncates the value, so a progress of 0.789 shows as 78%.
            int percent = (int) (progressNormalized * 100f);
            txtHeader.text = percent + "% COMPLETED";
        }

        // The reminder appears only on the fifth game of a session, never on first boot and never
        // for VIP users. When it appears, it takes the place of the interstitial.
        if (GameSettings.Instance.VipReminderEnabled && !GameManager.Instance.FirstBoot && GameManager.Instance.SessionGamesPlayed == 5 && !GameData.Instance.IsVip) {
            UIManager.ShowScreen (EScreenType.VipReminderScreen);
        } else {
            AdsController.Instance.ShowInterstitial ();
        }
    }

    public void HideRewardButton () {
        btnReward.gameObject.SetActive (false);
    }

    private void RequestStoreReview () {
    }

    #region IPointerClickHandler implementation

    public void OnPointerClick (PointerEventData eventData) {
        if (WinStatus) {
            GameManager.Instance.LevelNext ();
        } else {
            GameManager.Instance.LevelRestart ();
        }

        RequestStoreReview ();
    }
    #endregion

}
