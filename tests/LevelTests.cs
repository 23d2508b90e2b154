/*
 * Covers the second-chance offer after a fall, how the world's rooms are chosen from the saved
 * CurrentLevel, the win reward, and RandomLevelsData.Save. Saves are seeded through Run.SaveFile
 * with a zero-based CurrentLevel, which the screen shows plus one. Room lists are read from
 * WorldControl.Instance.Rooms, and every expectation here wraps them in an EmptyRoom at each end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The second chance after a loss, and the levels the world is built from.</summary>
public class LevelTests
{
    /// <summary>
    /// Removes the (Clone) suffix Unity gives to instantiated objects, so the names compare with
    /// prefab names.
    /// </summary>
    static string[] RoomNames() => WorldControl.Instance.Rooms.Select(r => r.name.Replace("(Clone)", "")).ToArray();

    [Fact]
    public void ASecondChanceRevivesTheBottleOnTheLastSavePointBehindItsFall()
    {
        // Five hops give the five landings the offer requires before the crash is set up.
        var run = new Run(Run.SaveFile(new { CurrentLevel = 5 }));
        run.Hop(5);
        // The double kick ends on the floor 1.3 s after the second tap: the offer has just opened.
        var screen = run.Do("tap", "wait 0.4", "tap", "wait 1.4");
        Assert.Contains("screen: SecondChanceScreen", screen);
        // The No thanks button is hidden when the offer opens and only appears about a second
        // later.
        Assert.DoesNotContain("NoThanksButton", screen);
        Assert.Contains("NoThanksButtonText: No thanks", run.Do("wait 1"));
        var fell = run.Bottle.transform.position.x;
        Assert.Contains("[ad] rewarded", run.Do("click SecondChanceButton"));
        screen = run.Do("wait 0.5");
        Assert.Contains("screen: none", screen);
        var x = run.Bottle.transform.position.x;
        // The revive point lies behind the fall but less than one kick's 2.3 back. The next
        // assertion places it within 0.05 of a room save point.
        Assert.InRange(fell - x, 0.1f, 2.3f);
        Assert.Contains(WorldControl.Instance.Rooms.SelectMany(r => r.savePoints), p => Mathf.Abs(p.position.x - x) < 0.05f);
        Assert.Contains("standing", run.Hop(1));
        // From the revive point, the next kick lands a normal 2.3 further on.
        Assert.Equal(x + 2.3f, run.Bottle.transform.position.x, 1);
    }

    [Fact]
    public void TheOfferEndsInGameOverWhenItRunsOutOrIsDeclined()
    {
        var run = new Run();
        run.Hop(5);
        run.Crash();
        // Left alone, the offer is showing 1.6 s after the crash and gives way to game over within
        // the next 0.4 s.
        Assert.Contains("screen: SecondChanceScreen", run.Do("wait 1.6"));
        Assert.Contains("screen: GameOverScreen", run.Do("wait 0.4"));
        run.Do("tap");
        run.Hop(5);
        run.Crash();
        // Declining goes straight to game over.
        Assert.Contains("screen: GameOverScreen", run.Do("click NoThanksButton"));
    }

    [Fact]
    public void SecondChanceNeedsReviveOnFiveLandingsUnusedAndARewardedLoaded()
    {
        var run = new Run(Run.SaveFile(new { CurrentLevel = 5 }));
        run.Hop(4);
        // Four landings are one short, so the crash skips the offer and shows the percent header.
        Assert.Contains("% COMPLETED", run.Crash());
        run.Do("tap");
        run.Hop(5);
        run.Crash();
        // The offer is taken here, so the later crash in the same level finds the revive already
        // used.
        Assert.Contains("[ad] rewarded", run.Do("click SecondChanceButton", "wait 0.5"));
        run.Hop(5);
        Assert.Contains("% COMPLETED", run.Crash());

        // With the ad fill set to none no rewarded ad is ready, so five landings still give no
        // offer.
        run = new Run(fill: "none");
        run.Hop(5);
        Assert.Contains("% COMPLETED", run.Crash());

        run = new Run();
        // reviveEnabled is a private instance field of GameSettings, switched off here through
        // reflection.
        typeof(GameSettings).GetField("reviveEnabled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(GameSettings.Instance, false);
        run.Hop(5);
        Assert.Contains("% COMPLETED", run.Crash());
    }

    [Fact]
    public void ARandomLevelIsBuiltFromItsLayoutWithCheckpointsAndColoursAndWon()
    {
        var run = new Run(Run.SaveFile(new { CurrentLevel = 2 }));
        Assert.Equal(new[] { "EmptyRoom", "RandomA", "RandomB", "FinishRoom", "EmptyRoom" }, RoomNames());
        var rooms = WorldControl.Instance.Rooms;
        // Each of the two random rooms holds exactly one Checkpoint, inactive ones included.
        Assert.All(rooms.Skip(1).Take(2), r => Assert.Single(r.GetComponentsInChildren<Checkpoint>(true)));
        // The expected colours are entry 2, the same index as CurrentLevel here, and every room
        // wall and floor must match them.
        var colors = GameManager.Instance.levelColors.configColors[2];
        Assert.All(rooms, r => Assert.Equal(colors.wallColor, r.GetComponentsInChildren<MeshRenderer>().First(m => m.name == "Wall").material.color));
        Assert.All(rooms, r => Assert.Equal(colors.floorColor, r.GetComponentsInChildren<MeshRenderer>().First(m => m.name == "Floor").material.color));
        Assert.Contains("[analytics] Complete Level-2", run.Hop(6));
        // Winning index 2 leads to index 3, shown as level 4.
        Assert.Contains("level 4,", run.Do("wait 0.5", "tap"));
    }

    [Fact]
    public void LevelsBelowTwoUseTheHandMadeRoomsAndAFinishRoomFollowsARoomWithoutFinish()
    {
        // These are the rooms expected between the EmptyRooms for each level index. Indexes 0 and
        // 1 use hand-made rooms, and 2 and 3 use random ones. Index 3 has no FinishRoom, so its
        // finish must lie in RandomC.
        var expected = new[] {
            new[] { "Room1" }, new[] { "Room2", "FinishRoom" },
            new[] { "RandomA", "RandomB", "FinishRoom" }, new[] { "RandomB", "RandomA", "RandomC" } };
        for (int level = 0; level < expected.Length; level++)
        {
            new Run(Run.SaveFile(new { CurrentLevel = level }));
            Assert.Equal(expected[level].Prepend("EmptyRoom").Append("EmptyRoom"), RoomNames());
            // Exactly one active FinishTrigger must exist, and it must sit in the room just before
            // the closing EmptyRoom.
            var finish = Object.FindObjectsOfType<FinishTrigger>().Single(f => f.gameObject.activeInHierarchy);
            Assert.Equal(WorldControl.Instance.Rooms[^2].transform, finish.transform.parent);
        }
    }

    [Fact]
    public void TheLastLevelRepeatsOnceWon()
    {
        var run = new Run(Run.SaveFile(new { CurrentLevel = 5 }));
        // Thirteen hops cross all of level index 5.
        run.Hop(13);
        var screen = run.Do("wait 0.5");
        Assert.Contains("Header: LEVEL COMPLETED!", screen);
        Assert.Contains("level 6,", run.Do("tap"));
        // The screen moves on to level 6, but the save stays at index 5, so the last level is
        // played again.
        Assert.Contains("\"CurrentLevel\":5,", run.Saved);
    }

    [Fact]
    public void TheWinRewardGrowsAtLevelsFiveThirtyAndSixtyAndTriplesForVip()
    {
        var run = new Run();
        // Each pair is a level index and its expected reward: 25 below 5, 50 from 5, 75 from 30,
        // and 100 from 60.
        foreach (var (level, reward) in new[] { (4, 25), (5, 50), (29, 50), (30, 75), (59, 75), (60, 100) })
        {
            run.Data.CurrentLevel = level;
            Assert.Equal(reward, GameManager.Instance.GemsReward);
        }
        run.Data.IsVip = true;
        // CurrentLevel is still 60 from the loop, so VIP triples 100 to 300.
        Assert.Equal(300, GameManager.Instance.GemsReward);
    }

    [Fact]
    public void SaveWritesOneLevelALineUnderTheWorkingFolder()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var before = Directory.GetCurrentDirectory();
        // Save writes relative to the working directory, so a temp folder holding Assets/Resources
        // becomes the working directory. The finally block restores the old one even if Save
        // throws.
        Directory.CreateDirectory(Path.Combine(folder, "Assets", "Resources"));
        try
        {
            Directory.SetCurrentDirectory(folder);
            RandomLevelsData.Save(new List<RandomLevel> { new RandomLevel(new[] { 2, 0 }), new RandomLevel(new[] { 1 }) });
        }
        finally { Directory.SetCurrentDirectory(before); }
        // One JSON object per line, in list order, with only the roomsIndexes field.
        Assert.Equal(new[] { "{\"roomsIndexes\":[2,0]}", "{\"roomsIndexes\":[1]}" },
            File.ReadAllLines(Path.Combine(folder, "Assets", "Resources", "RandomLevels.json")));
        Directory.Delete(folder, true);
    }
}
