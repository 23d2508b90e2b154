/*
 * Drives the game through Run, which takes device commands such as tap, wait, click, pause and
 * resume, applies them, and returns what the device printed. Each test starts a fresh Run,
 * optionally built from a save made by Run.SaveFile, from an ad fill setting or from a consent
 * state. It then checks the printed text, the saved prefs and the state of the ad, analytics and
 * crash-reporting SDKs. Interstitial timing is measured in seconds of play, and each lost game
 * adds about 1.7 s of it. LoseUntilRewardButton is shared by the reward tests.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

/// <summary>The game-over reward, interstitials and banner, consent, analytics.</summary>
public class AdsTests
{
    /// <summary>
    /// Marker text printed when an interstitial shows; tests look for it in the output of the steps
    /// that could trigger one.
    /// </summary>
    const string Interstitial = "[ad] interstitial";

    /// <summary>What the device printed while the game started (Run keeps it until the first Do).</summary>
    static string Started => Host.Output.ToString();

    /// <summary>Loses the level, restarting it, until the game-over screen shows the reward button (at most 12 tries).</summary>
    static string LoseUntilRewardButton(Run run)
    {
        var screen = run.Crash();
        // The first loss happens before the loop, so i running from 1 to 11 allows 11 more. Each
        // retry taps to restart and then crashes, and the loop checks the text of both.
        for (int i = 1; i < 12 && !screen.Contains("RewardButtonText"); i++)
            screen = run.Do("tap") + run.Crash();
        return screen;
    }

    [Fact]
    public void TheGameOverRewardButtonPlaysARewardedAdForAHundredGems()
    {
        var run = new Run();
        Assert.Contains("RewardButtonText: +100 GEMS", LoseUntilRewardButton(run));
        // Clicking only starts the rewarded ad; the short wait on the next step lets the reward
        // arrive before gems, the flying label and the hidden button are checked.
        Assert.Contains("[ad] rewarded", run.Do("click RewardButton"));
        var screen = run.Do("wait 0.1");
        Assert.Contains("Gems: 100", screen);
        Assert.Contains("FlyingGemsLabel: +100", screen);
        Assert.DoesNotContain("RewardButton", screen);
        // A new Run starts with no gems, so 100 comes from this one reward alone.
        Assert.Equal(100, run.Data.Gems);
    }

    [Fact]
    public void TheRewardButtonNeedsALoadedRewardedAd()
    {
        // With no ad fill no rewarded ad loads, so all 12 losses run and the button never appears.
        Assert.DoesNotContain("RewardButtonText", LoseUntilRewardButton(new Run(fill: "none")));
    }

    [Fact]
    public void RegularInterstitialsWaitTwentyFiveSecondsOfPlayAndTheBannerShowsAtStart()
    {
        var run = new Run();
        // Read before any Do, so it holds only what start-up printed.
        Assert.Contains("[ad] banner", Started);
        // A lost game takes about 1.7 s of play; time on the menu and game-over screens is not play.
        Assert.DoesNotContain(Interstitial, run.Crash());
        // The output of this step is not checked; it only moves the game and its clock on before
        // the next checks.
        run.Do("tap", "wait 30");
        Assert.DoesNotContain(Interstitial, run.Do("tap", "wait 20") + run.Crash());
        Assert.Contains(Interstitial, run.Do("tap", "tap", "wait 2") + run.Crash());
        Assert.DoesNotContain(Interstitial, run.Do("tap") + run.Crash());
    }

    [Fact]
    public void AReturningPlayerGetsAnInterstitialAfterTenSecondsOrTwoCrashes()
    {
        // GamesPlayed = 1 makes this a returning player. The first lost game shows nothing and the
        // second one shows the interstitial.
        var run = new Run(Run.SaveFile(new { GamesPlayed = 1 }));
        Assert.DoesNotContain(Interstitial, run.Crash());
        Assert.Contains(Interstitial, run.Do("tap") + run.Crash());
        // Once one has shown, the next waits the regular 25 s.
        Assert.DoesNotContain(Interstitial, run.Do("tap", "tap", "wait 9") + run.Crash());

        run = new Run(Run.SaveFile(new { GamesPlayed = 1 }));
        // The 9 s wait plus about 1.7 s of play in the crash passes the 10 s a returning player
        // waits.
        Assert.Contains(Interstitial, run.Do("tap", "wait 9") + run.Crash());
    }

    [Fact]
    public void ComingBackAfterAMinuteInTheBackgroundShowsAnInterstitialAtOnce()
    {
        var run = new Run();
        Assert.DoesNotContain(Interstitial, run.Do("pause", "wait 59", "resume"));
        // 59 s away stays under a minute and shows nothing, while 61 s shows the interstitial in
        // the output of resume itself.
        Assert.Contains(Interstitial, run.Do("pause", "wait 61", "resume"));

        // A returning player's first wait is not cut short.
        run = new Run(Run.SaveFile(new { GamesPlayed = 1 }));
        Assert.DoesNotContain(Interstitial, run.Do("pause", "wait 61", "resume"));
    }

    [Fact]
    public void NoAdsOrVipShowNeitherBannerNorInterstitials()
    {
        // Each save is checked in its own Run. The 25 s wait would be enough for an interstitial
        // if ads were on.
        foreach (var save in new object[] { new { NoAds = true }, new { IsVip = true } })
        {
            var run = new Run(Run.SaveFile(save));
            Assert.DoesNotContain("[ad] banner", Started);
            Assert.DoesNotContain(Interstitial, run.Do("tap", "wait 25") + run.Crash());
        }
    }

    [Fact]
    public void TheFifthGameOfASessionShowsTheVipReminderInsteadOfAnInterstitial()
    {
        string FifthGame(Run run)
        {
            // Four lost games, each expected to reach the game-over screen, then the fifth with 25
            // s of play so that an interstitial would be due.
            for (int i = 0; i < 4; i++) Assert.Contains("screen: GameOverScreen", run.Crash() + run.Do("tap"));
            return run.Do("tap", "wait 25") + run.Crash();
        }
        var screen = FifthGame(new Run(Run.SaveFile(new { GamesPlayed = 1 })));
        Assert.Contains("screen: VipReminderScreen", screen);
        Assert.DoesNotContain(Interstitial, screen);
        // A new player and a VIP returning player both still get the plain game-over screen on the
        // fifth game.
        Assert.Contains("screen: GameOverScreen", FifthGame(new Run()));
        Assert.Contains("screen: GameOverScreen", FifthGame(new Run(Run.SaveFile(new { GamesPlayed = 1, IsVip = true }))));
    }

    [Fact]
    public void WhereConsentAppliesTheGdprScreenAsksOnceAndAcceptingBothClosesIt()
    {
        var run = new Run(consent: MaxSdkBase.ConsentDialogState.Applies);
        // The short wait lets start-up finish before the first screen is read.
        var screen = run.Do("wait 0.1");
        Assert.Contains("WelcomeText: Welcome to Game!", screen);
        // Until the answer no ad loads and no analytics, attribution or crash reporting starts.
        Assert.DoesNotContain("[ad] banner", screen);
        Assert.False(AdsController.Instance.IsRewardedLoaded);
        Assert.False(GameAnalytics.EventSubmissionEnabled || Fabric.Runtime.Fabric.IsInitialized);
        Assert.Contains("DescriptionText", run.Do("click WelcomeNextButton"));
        screen = run.Do("click DescriptionNextButton");
        Assert.Contains("AnalyticsToggle: on", screen);
        Assert.Contains("AdvertisingToggle: on", screen);
        screen = run.Do("click ApplyButton");
        Assert.Contains("screen: MainMenuScreen", screen);
        Assert.DoesNotContain("GdprWarningText", screen);
        // Contains matches a substring, so the three keys must appear in this order and side by
        // side in the saved JSON.
        Assert.Contains("\"ConsentDialogShown\":true,\"AnalyticsConsent\":true,\"AdvertisingConsent\":true", run.Saved);
        Assert.True(MaxSdkAndroid.HasUserConsent());
        Assert.Contains("[ad] banner", screen);
        run.Do("wait 0.1");
        // Only after consent and a further short wait do the rewarded ad and crash reporting come
        // up.
        Assert.True(AdsController.Instance.IsRewardedLoaded && Fabric.Runtime.Fabric.IsInitialized);
    }

    [Fact]
    public void ARefusedConsentWarnsThenShowsABannerThatReopensTheChoices()
    {
        var run = new Run(consent: MaxSdkBase.ConsentDialogState.Applies);
        // Both toggles start on, so one click on each turns both off before applying.
        run.Do("click WelcomeNextButton", "click DescriptionNextButton", "click AnalyticsToggle", "click AdvertisingToggle");
        var screen = run.Do("click ApplyButton");
        Assert.Contains("screen: GdprScreen", screen);
        Assert.Contains("WarningText", screen);
        // Applying with both off stays on the GDPR screen with a warning; IgnoreButton keeps the
        // refusal and moves on to the menu.
        screen = run.Do("click IgnoreButton");
        Assert.Contains("screen: MainMenuScreen", screen);
        Assert.Contains("GdprWarningText", screen);
        Assert.Contains("\"ConsentDialogShown\":true,\"AnalyticsConsent\":false,\"AdvertisingConsent\":false", run.Saved);
        Assert.False(MaxSdkAndroid.HasUserConsent());
        // The refusal holds at once: this session's level events are not sent.
        Assert.DoesNotContain("[analytics]", run.Do("tap"));
        screen = run.Do("click GdprWarningBanner");
        Assert.Contains("AnalyticsToggle: off", screen);
        Assert.DoesNotContain("WelcomeText", screen);

        // A new launch from the same prefs skips the dialog because it was already shown, and the
        // warning banner remains.
        screen = new Run(run.Prefs, MaxSdkBase.ConsentDialogState.Applies).Do("wait 0.1");
        Assert.Contains("screen: MainMenuScreen", screen);
        Assert.Contains("GdprWarningText", screen);
    }

    [Fact]
    public void WhereConsentDoesNotApplyBothConsentsAreGiven()
    {
        // No consent state is passed, so consent does not apply, and the saved refusals are
        // overwritten with true.
        var run = new Run(Run.SaveFile(new { AnalyticsConsent = false, AdvertisingConsent = false }));
        var screen = run.Do("wait 0.1");
        Assert.Contains("screen: MainMenuScreen", screen);
        Assert.DoesNotContain("GdprWarningText", screen);
        Assert.Contains("\"AnalyticsConsent\":true,\"AdvertisingConsent\":true", run.Saved);
    }

    [Fact]
    public void LevelEventsAreSentOnlyWhileSubmissionIsEnabled()
    {
        var run = new Run(Run.SaveFile(new { CurrentLevel = 1 }));
        Assert.Contains("[analytics] Start Level-1", run.Do("tap"));

        // The save records the dialog as shown with advertising consent only, and with consent
        // applying no level event is sent or recorded.
        run = new Run(Run.SaveFile(new { ConsentDialogShown = true, AdvertisingConsent = true }), MaxSdkBase.ConsentDialogState.Applies);
        Assert.DoesNotContain("[analytics]", run.Do("tap") + run.Crash());
        Assert.Empty(GameAnalytics.Events);
    }
}
