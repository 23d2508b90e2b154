/*
 * Drives the game's store flows through Run by clicking buttons and waiting, then checks the
 * screen text, run.Data and the JSON in run.Saved. Most tests first try a product while the store
 * has nothing paid, then mark it paid with StoreStandIn.MarkPaid and repeat the same clicks, so
 * one test shows both the refused and the granted path. VipSave gives the resume test a ready-made
 * VIP save to start from.
 */
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The no-ads purchase, restore, and the VIP subscription.</summary>
public class StoreTests
{
    /// <summary>
    /// Builds a save for a VIP player who has the premium bottle unlocked and selected; only the
    /// subscription-paid flag changes, so the resume cases start from the same state.
    /// </summary>
    static string VipSave(bool paid) => Run.SaveFile(new
    {
        IsVip = true,
        IsSubscriptionPaid = paid,
        CurrentBottle = EBottleType.BottlePremium2,
        bottlesStates = new[] { new { bottleType = EBottleType.BottlePremium2, isUnlocked = true } },
    });

    [Fact]
    public void NoAdsPurchaseTurnsAdsOffOnlyWhenPaid()
    {
        var run = new Run();
        Assert.Contains("WaitingText: PLEASE WAIT...", run.Do("click NoAdsButton"));
        // The store's reply comes after a delay, so the 0.6 s wait is needed before the failure
        // line shows and the wait text clears.
        var screen = run.Do("wait 0.6");
        Assert.Contains("[store] remove_ads: purchase failed", screen);
        Assert.DoesNotContain("PLEASE WAIT", screen);
        Assert.Contains("NoAdsButtonText: NO ADS", screen);
        Assert.False(GameManager.Instance.NoAds);

        StoreStandIn.MarkPaid("remove_ads");
        screen = run.Do("click NoAdsButton", "wait 0.6");
        Assert.Contains("[store] remove_ads: paid", screen);
        Assert.DoesNotContain("PLEASE WAIT", screen);
        Assert.DoesNotContain("NO ADS", screen);
        // The grant must reach the save as well as the screen.
        Assert.Contains("\"NoAds\":true", run.Saved);
    }

    [Fact]
    public void RestoreGrantsOnlyWhatTheStoreSaysIsOwned()
    {
        var run = new Run();
        run.Do("click SettingsButton", "wait 0.5", "click RestoreButton");
        Assert.False(run.Data.NoAds || run.Data.IsVip);

        StoreStandIn.MarkPaid("remove_ads");
        StoreStandIn.MarkPaid("vip_access");
        // The second restore, with both products now paid, grants both at once with no purchase
        // flow, so the screen is read without waiting.
        var screen = run.Do("click RestoreButton");
        Assert.DoesNotContain("NO ADS", screen);
        Assert.Contains("VipCheckmark: VIP ✓", screen);
        Assert.Contains("\"NoAds\":true", run.Saved);
        Assert.Contains("\"IsVip\":true", run.Saved);
    }

    [Fact]
    public void VipReminderSellsTheTrialAndVipUnlocksThePremiumBottles()
    {
        var run = new Run();
        var screen = run.Do("click VipButton");
        Assert.Contains("TrialText: 3 DAY FREE TRIAL, THEN $5.99 PER WEEK", screen);
        Assert.Contains("[browser] opens " + Constants.PRIVACY_POLICY_URL, run.Do("click PrivacyButton"));
        Assert.Contains("[browser] opens " + Constants.SUBSCRIPTION_TERMS_URL, run.Do("click TermsButton"));
        // While nothing is paid, starting the trial leaves the player on the VIP reminder screen.
        Assert.Contains("screen: VipReminderScreen", run.Do("click StartForFreeButton", "wait 0.6"));

        StoreStandIn.MarkPaid("vip_access");
        screen = run.Do("click StartForFreeButton", "wait 0.6");
        Assert.Contains("screen: MainMenuScreen", screen);
        Assert.Contains("VipCheckmark: VIP ✓", screen);
        Assert.Contains("VipModeOffButtonText: VIP MODE: OFF", screen);
        Assert.DoesNotContain("NO ADS", screen);
        // Once VIP is granted, the premium bottle counts as unlocked.
        Assert.True(run.Data.IsBottleUnlocked(EBottleType.BottlePremium2));
        Assert.Contains("\"IsSubscriptionPaid\":true", run.Saved);
    }

    [Fact]
    public void ALapsedSubscriptionEndsVipOnResume()
    {
        // First case: the save says unpaid, but the store reports vip_access as paid, so resuming
        // keeps VIP.
        var run = new Run(prefs: VipSave(paid: false));
        StoreStandIn.MarkPaid("vip_access");
        run.Do("pause", "resume");
        Assert.True(run.Data.IsVip);

        // Second case: the save is unpaid and nothing is marked paid, so resuming ends VIP, brings
        // back the ads button, locks the premium bottle and falls back to the default bottle.
        run = new Run(prefs: VipSave(paid: false));
        var screen = run.Do("pause", "resume");
        Assert.Contains("VipButtonText: VIP", screen);
        Assert.Contains("NoAdsButtonText: NO ADS", screen);
        Assert.False(run.Data.IsBottleUnlocked(EBottleType.BottlePremium2));
        Assert.Equal(EBottleType.BottleDefault, run.Data.CurrentBottle);
        Assert.Contains("\"IsVip\":false", run.Saved);

        // Third case: a save with the subscription paid keeps VIP, the premium bottle and its
        // selection through a resume.
        run = new Run(prefs: VipSave(paid: true));
        screen = run.Do("pause", "resume");
        Assert.DoesNotContain("NO ADS", screen);
        Assert.True(run.Data.IsBottleUnlocked(EBottleType.BottlePremium2));
        Assert.Equal(EBottleType.BottlePremium2, run.Data.CurrentBottle);
    }
}
