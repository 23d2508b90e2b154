/*
 * Checks that play reaches the save file and is read back on a later start, that a malformed or
 * older save is handled, and that a fetched remote ad delay replaces the default. Passing an
 * earlier Run's Prefs path to a new Run reloads that file, because Run clears the GameData
 * singleton first.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The save read back on the next start, and the remote config.</summary>
public class DataTests
{
    [Fact]
    public void WhatWasPlayedIsReadBackOnTheNextStart()
    {
        var run = new Run();
        run.Hop(6);
        // After the six hops reach the finish, the wait lets the win screen settle and the tap
        // moves on. In the shop, the first click on Bottle5 unlocks it and the second selects it.
        run.Do("wait 0.5", "tap", "click ShopButton", "click Bottle5", "click Bottle5", "click CloseButton");

        // Reusing run.Prefs makes this Run load what the first one wrote: 25 gems from the win,
        // level 2, and Bottle5 chosen.
        run = new Run(prefs: run.Prefs);
        var screen = run.Do("wait 0.1");
        Assert.Contains("Gems: 25", screen);
        Assert.Contains("level 2,", screen);
        Assert.Equal(EBottleType.Bottle5, run.Data.CurrentBottle);
        Assert.True(run.Data.IsBottleUnlocked(EBottleType.Bottle5));
        Assert.Equal("Bottle5(Clone)", run.Bottle.GetComponentsInChildren<UnityEngine.Renderer>().Single().name);
    }

    [Fact]
    public void ABrokenSaveGivesFreshData()
    {
        // The JSON breaks off inside the CurrentLevel array, so the whole save is expected to be
        // dropped, including the 500 gems.
        var run = new Run(prefs: Run.SaveFile("{\"Gems\": 500, \"CurrentLevel\": ["));
        var screen = run.Do("wait 0.1");
        Assert.Contains("Gems: 0", screen);
        Assert.Contains("level 1,", screen);
        Assert.Equal(new[] { EBottleType.BottleDefault }, run.Data.bottlesStates.Where(b => b.isUnlocked).Select(b => b.bottleType));
    }

    [Fact]
    public void AnOlderSaveGetsEntriesForNewBottlesAndKeepsItsOwn()
    {
        var run = new Run(prefs: Run.SaveFile(new
        {
            Gems = 300,
            bottlesStates = new object[] { new { bottleType = EBottleType.Bottle3, isUnlocked = true }, new { bottleType = EBottleType.BottleAds1, adsShowed = 2 } },
        }));
        Assert.Contains("Gems: 300", run.Do("wait 0.1"));
        // The old save names two bottle types; 24 distinct types afterwards means the missing
        // entries were added without duplicates.
        Assert.Equal(24, run.Data.bottlesStates.Select(b => b.bottleType).Distinct().Count());
        Assert.Equal(new[] { EBottleType.BottleDefault, EBottleType.Bottle3 },
            run.Data.bottlesStates.Where(b => b.isUnlocked).Select(b => b.bottleType).OrderBy(t => t));
        // Swipe 3 shows the ad bottles; x2 is the 4 views needed minus the 2 this save recorded
        // for BottleAds1.
        Assert.Contains("AdsCountText: x2", run.Do("click ShopButton", "swipe 3"));
    }

    [Fact]
    public void AdDelayIs25UntilAFetchedValueIsActivated()
    {
        new Run();
        // A Run with no config file leaves the default of 25.
        Assert.Equal(25, RemoteConfig.Instance.AdDelay);

        var config = Path.GetTempFileName();
        File.WriteAllText(config, "{\"int_ad_delay\": 3}");
        new Run(remoteConfig: config);
        var clock = Stopwatch.StartNew();
        while (RemoteConfig.Instance.AdDelay != 3 && clock.ElapsedMilliseconds < 2000) System.Threading.Thread.Sleep(10);
        Assert.Equal(3, RemoteConfig.Instance.AdDelay);
    }
}
