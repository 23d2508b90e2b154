/*
 * Follows one level from the menu through taps, landings, a win and a loss. It checks the screen
 * text and the device lines Run collects, as well as scene objects. Every Run here starts from a
 * fresh save, so play begins at level 1 with no gems.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A level from the menu to its end.</summary>
public class FlowTests
{
    [Fact]
    public void StartShowsTheMenuOverTheBuiltLevel()
    {
        var run = new Run();
        var screen = run.Do("wait 0.1");
        Assert.Contains("screen: MainMenuScreen", screen);
        Assert.Contains("Gems: 0", screen);
        Assert.Contains("NoAdsButtonText: NO ADS", screen);
        Assert.Contains("VipButtonText: VIP", screen);
        Assert.DoesNotContain("VipMode", screen);
        Assert.Equal(3, WorldControl.Instance.Rooms.Count);
        // The bottle starts at the spawn point of room index 1, because index 0 is the opening
        // EmptyRoom.
        Assert.Equal(WorldControl.Instance.Rooms[1].SpawnPointPos.x, run.Bottle.transform.position.x, 2);
        Assert.Equal(1.4f, run.Bottle.transform.position.y, 2);
        Assert.False(run.Find<GameTitle>("Title").GetComponent<DG.Tweening.DOTweenAnimation>().isPlaying);
    }

    [Fact]
    public void TapsKickTheBottleFromPlatformToPlatform()
    {
        var run = new Run();
        var startX = run.Bottle.transform.position.x;
        // LevelFrom and LevelTo show the current level and the next one, counted from 1.
        var screen = run.Do("tap");
        Assert.Contains("LevelFrom: 1", screen);
        Assert.Contains("LevelTo: 2", screen);
        Assert.True(run.Bottle.IsInAir);
        screen = run.Do("wait 1.2");
        Assert.Contains("[vibration]", screen);
        Assert.False(run.Bottle.IsInAir);
        // One kick carries the bottle 2.3 along x, the platform spacing the other tests also rely
        // on.
        Assert.Equal(startX + 2.3f, run.Bottle.transform.position.x, 1);
        Assert.Equal(1, run.Bottle.TotalLanded);
        // After a single landing, the progress bar has filled beyond a tenth.
        Assert.True(run.Find<Image>("Bar").fillAmount > 0.1f);
        // At most two kicks before a landing.
        var heard = run.Do("tap", "tap", "tap", "wait 0.1");
        // Splitting on bottle_jump gives one more piece than there are jump sounds, so Length - 1
        // counts them: three taps are expected to give two.
        Assert.Equal(2, heard.Split("bottle_jump").Length - 1);
    }

    [Fact]
    public void ReachingTheFinishWinsAndTheNextTapGoesToTheNextLevel()
    {
        var run = new Run();
        var heard = run.Hop(6);
        // Analytics counts levels from 0, so the first level reports as Level-0.
        Assert.Contains("[analytics] Complete Level-0", heard);
        Assert.Contains("[sound] level_done", heard);
        Assert.True(run.Find<ParticleSystem>("Confetti").isPlaying);
        var screen = run.Do("wait 0.5");
        Assert.Contains("Header: LEVEL COMPLETED!", screen);
        Assert.Contains("Reward: +25", screen);
        Assert.Equal(25, run.Data.Gems);
        screen = run.Do("tap");
        Assert.Contains("screen: MainMenuScreen", screen);
        Assert.Contains("level 2,", screen);
        // The save keeps the zero-based index: CurrentLevel 1 is shown as level 2.
        Assert.Contains("\"CurrentLevel\":1,", run.Saved);
        // A late second kick carries the bottle through the finish and on to the floor: still a win.
        run = new Run();
        run.Hop(5);
        // Five hops stop one platform short. The second tap, 0.15 s after the first, adds the late
        // kick.
        screen = run.Do("tap", "wait 0.15", "tap", "wait 3");
        Assert.DoesNotContain("level_lose", screen);
        Assert.Contains("Header: LEVEL COMPLETED!", screen);
        Assert.Equal(25, run.Data.Gems);
    }

    [Fact]
    public void TheGroundFloorLosesTheLevelAndATapRestartsIt()
    {
        var run = new Run();
        // With no landings yet, no second chance is offered, so the loss screen comes straight
        // after the fall.
        var heard = run.Crash();
        Assert.Contains("[analytics] Fail Level-0", heard);
        Assert.Contains("[sound] level_lose", heard);
        // The loss header shows a whole-number percentage of the level done.
        Assert.Matches("Header: \\d+% COMPLETED", heard);
        Assert.Contains("screen: GameOverScreen", heard);
        var screen = run.Do("tap");
        Assert.Contains("screen: MainMenuScreen", screen);
        Assert.Contains("level 1,", screen);
        // The restart puts the bottle back on the same spawn point it started from.
        Assert.Equal(WorldControl.Instance.Rooms[1].SpawnPointPos.x, run.Bottle.transform.position.x, 2);
    }
}
