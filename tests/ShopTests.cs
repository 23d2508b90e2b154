/*
 * Checks the shop's four pages and the border and shade that mark selected and locked bottles. It
 * also covers the unlock paths: gems through UnlockRandomButton, an Instagram visit, rewarded
 * views, and the VIP reminder. Small helpers find shop item views in the scene by bottle type.
 * Each test seeds gems and unlocked bottles through Run.SaveFile and reads the results back from
 * GameData and the saved JSON.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop's pages, selection and unlock paths.</summary>
public class ShopTests
{
    /// <summary>
    /// Single fails the test if no view, or more than one, shows the given type.
    /// </summary>
    static ShopBottleItemView Item(EBottleType type) =>
        Object.FindObjectsOfType<ShopBottleItemView>().Single(v => v.BottleData.bottleType == type);

    /// <summary>
    /// In these tests an item's renderer colour is black for a locked bottle and white for an
    /// unlocked one.
    /// </summary>
    static Color Shade(EBottleType type) => Item(type).GetComponentInChildren<Renderer>().material.color;

    /// <summary>
    /// An item counts as selected when it has a child Image named Border.
    /// </summary>
    static bool Bordered(EBottleType type) => Item(type).GetComponentsInChildren<Image>().Any(i => i.name == "Border");

    /// <summary>
    /// Returns the name of the only renderer under root; bottle model instances end in (Clone).
    /// </summary>
    static string Model(Component root) => root.GetComponentsInChildren<Renderer>().Single().name;

    /// <summary>
    /// Joins the unlocked types with commas in bottlesStates order, which the expected strings
    /// depend on.
    /// </summary>
    static string Unlocked(Run run) => string.Join(",", run.Data.bottlesStates.Where(b => b.isUnlocked).Select(b => b.bottleType));

    [Fact]
    public void TheShopShowsItsPagesAndATapSelectsAnUnlockedBottle()
    {
        // The save adds Bottle3 to BottleDefault, which a new player already has unlocked.
        var run = new Run(prefs: Run.SaveFile(new { Gems = 40, bottlesStates = new[] { new { bottleType = EBottleType.Bottle3, isUnlocked = true } } }));
        var screen = run.Do("click ShopButton");
        Assert.Contains("Gems: 40", screen);
        Assert.Contains("ListTitleText: BOTTLES", screen);
        var shopModel = run.Find<Transform>("CurrentBottle");
        Assert.Equal("BottleDefault(Clone)", Model(shopModel));
        Assert.True(Bordered(EBottleType.BottleDefault));
        Assert.Equal(Color.black, Shade(EBottleType.Bottle4));
        Assert.Equal(Color.white, Shade(EBottleType.Bottle3));

        // Selecting Bottle3 changes the shop model, the bottle in play, and CurrentBottle, which
        // is saved as the number 3.
        run.Do("click Bottle3", "wait 0.1");
        Assert.True(Bordered(EBottleType.Bottle3));
        Assert.False(Bordered(EBottleType.BottleDefault));
        Assert.Equal("Bottle3(Clone)", Model(shopModel));
        Assert.Equal("Bottle3(Clone)", Model(run.Bottle));
        Assert.Contains("\"CurrentBottle\":3", run.Saved);

        // Page 2 is still a bottles page; page 3 holds the ad bottles and page 4 the VIP ones. The
        // current page's dot is opaque and the others have alpha 0.35.
        Assert.Contains("ListTitleText: BOTTLES", run.Do("swipe 2"));
        Assert.Contains("ListTitleText: WATCH TO UNLOCK", run.Do("swipe 3"));
        Assert.Equal(new Color(1f, 0.6f, 0.2f), run.Find<Image>("ListTitle").color);
        Assert.Contains("ListTitleText: VIP BOTTLES", run.Do("swipe 4"));
        Assert.Equal(1f, run.Find<Image>("Dot4").color.a);
        Assert.Equal(0.35f, run.Find<Image>("Dot1").color.a);
    }

    [Fact]
    public void UnlockRandomTakes1000GemsForALockedNonInstagramBottleOfThePage()
    {
        var run = new Run(prefs: Run.SaveFile(new { Gems = 8000 }));
        // The shop badge shows while the gems cover an unlock.
        Assert.Contains("ShopBadge: !", run.Do("wait 0.1"));
        run.Do("click ShopButton", "click UnlockRandomButton");
        // One unlock costs 1000: 8000 becomes 7000 and one bottle is added.
        Assert.Equal(7000, run.Data.Gems);
        Assert.Equal(2, run.Data.bottlesStates.Count(b => b.isUnlocked));
        Assert.Contains("\"Gems\":7000", run.Saved);

        // Six more leave only the Instagram bottle locked on page 1: the seventh tap finds the button off.
        run.Do(Enumerable.Repeat("click UnlockRandomButton", 7).ToArray());
        // One buy plus six more spend 7000, leaving 1000. Bottle5 is the only lock left on page 1,
        // so the button is off.
        Assert.Equal("BottleDefault,Bottle1,Bottle2,Bottle3,Bottle4,Bottle6,Bottle7,Bottle8", Unlocked(run));
        Assert.Equal(1000, run.Data.Gems);
        Assert.False(run.Find<Button>("UnlockRandomButton").interactable);
        // Page 3 has no random-unlock button.
        Assert.DoesNotContain("UnlockRandomButtonText", run.Do("swipe 3"));

        // On page 2 the last 1000 buys one bottle from Bottle9 onward, leaving 0 gems and the
        // button off.
        var screen = run.Do("swipe 2", "click UnlockRandomButton");
        Assert.Contains("Gems: 0", screen);
        Assert.Single(run.Data.bottlesStates, b => b.isUnlocked && b.bottleType >= EBottleType.Bottle9);
        Assert.False(run.Find<Button>("UnlockRandomButton").interactable);
        // Below 1000 gems the badge is gone.
        Assert.DoesNotContain("ShopBadge", run.Do("click CloseButton"));
    }

    [Fact]
    public void ANewPlayerUnlocksByInstagramRewardedViewsAndVip()
    {
        var run = new Run();
        Assert.Equal("BottleDefault", Unlocked(run));
        Assert.Equal(EBottleType.BottleDefault, run.Data.CurrentBottle);

        // The gift button plays a rewarded ad and gives 100 gems.
        var heard = run.Do("click ShopButton", "click GiftButton", "wait 0.2");
        Assert.Contains("[ad] rewarded", heard);
        Assert.Contains("Gems: 100", heard);

        // Tapping the locked Instagram bottle opens the URL and unlocks it at once.
        Assert.Contains("[browser] opens " + Constants.INSTAGRAM_URL, run.Do("click Bottle5"));
        Assert.Equal(Color.white, Shade(EBottleType.Bottle5));
        Assert.Equal("BottleDefault,Bottle5", Unlocked(run));

        var screen = run.Do("swipe 3");
        // An untouched ad bottle shows x4 views left, and the gift button is not on page 3.
        Assert.Contains("AdsCountText: x4", screen);
        Assert.DoesNotContain("GiftButtonText", screen);
        Assert.Contains("AdsCountText: x3", run.Do("click BottleAds2", "wait 0.2"));
        run.Do("click BottleAds2", "wait 0.2", "click BottleAds2", "wait 0.2");
        Assert.Contains("AdsCountText: x1", run.Do("wait 0.1"));
        // After three views are recorded, the bottle is still locked.
        Assert.Equal(3, run.Data.GetBottleStateData(EBottleType.BottleAds2).adsShowed);
        Assert.False(run.Data.IsBottleUnlocked(EBottleType.BottleAds2));
        screen = run.Do("click BottleAds2", "wait 0.2");
        // The fourth view unlocks BottleAds2: the x1 label goes and x4 appears twice on that
        // screen.
        Assert.Equal(2, screen.Split("AdsCountText: x4").Length - 1);
        Assert.DoesNotContain("AdsCountText: x1", screen);
        Assert.Equal("BottleDefault,Bottle5,BottleAds2", Unlocked(run));

        // Tapping a premium bottle without VIP opens the VIP reminder.
        Assert.Contains("screen: VipReminderScreen", run.Do("swipe 4", "click BottlePremium1"));
    }
}
