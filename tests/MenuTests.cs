/*
 * Drives the main menu's settings panel, its sound and vibration switches, and VIP mode. It checks
 * the device lines Run collects and the flags written to the save. A second Run on the same Prefs
 * path checks that the switches survive a restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menu's sound, vibration, settings panel and VIP mode.</summary>
public class MenuTests
{
    [Fact]
    public void SoundAndVibrationOffSilenceTheGameAndStaySaved()
    {
        var run = new Run();
        // The settings panel starts closed, so its button text is not on screen.
        Assert.DoesNotContain("SoundButtonText", run.Do("wait 0.1"));
        // The half-second wait lets the panel finish opening before the screen is read.
        Assert.Contains("SoundButtonText: SOUND", run.Do("click SettingsButton", "wait 0.5"));
        run.Do("click SoundButton");
        Assert.Contains("\"SoundIsOn\":false", run.Saved);
        // SettingsPanel.Start hides the vibration button: its wiring's call, as a tap would make it.
        run.Find<MainMenuUI>("MainMenuScreen").OnVibroBtnClick();
        // Two hops would normally give jump sounds and a landing vibration; with both switched
        // off, neither line should appear.
        var heard = run.Hop(2);
        Assert.DoesNotContain("[sound]", heard);
        Assert.DoesNotContain("[vibration]", heard);
        Assert.Contains("\"vibroIsOn\":false", run.Saved);

        run = new Run(prefs: run.Prefs);
        heard = run.Hop(2);
        Assert.DoesNotContain("[sound]", heard);
        Assert.DoesNotContain("[vibration]", heard);
    }

    [Fact]
    public void SettingsPanelClosesAgainAndTurnsSoundBackOn()
    {
        var run = new Run();
        // The two SoundButton clicks switch sound off and back on.
        run.Do("click SettingsButton", "wait 0.5", "click SoundButton", "click SoundButton");
        // Clicking SettingsButton again closes the panel, and its button text goes.
        Assert.DoesNotContain("SoundButtonText", run.Do("click SettingsButton", "wait 0.5"));
        Assert.Contains("[sound]", run.Hop(1));
        Assert.Contains("\"SoundIsOn\":true", run.Saved);
    }

    [Fact]
    public void VipModeSwapsToTheVipCameraThatFollowsBothWays()
    {
        // VIP mode is offered here to a save with both IsVip and IsSubscriptionPaid set.
        var run = new Run(prefs: Run.SaveFile(new { IsVip = true, IsSubscriptionPaid = true }));
        Assert.Contains("VipModeOffButtonText: VIP MODE: OFF", run.Do("wait 0.1"));
        var screen = run.Do("click VipModeOffButton");
        Assert.Contains("VipModeOnButtonText: VIP MODE: ON", screen);
        Assert.DoesNotContain("VIP MODE: OFF", screen);
        var vip = run.Find<Camera>("VipCamera");
        var main = Object.FindObjectsOfType<Camera>(true).Single(c => c.name == "MainCamera");
        Assert.False(main.gameObject.activeSelf);

        run.Hop(2);
        var back = run.Bottle.transform.position;
        back.x -= 3f;
        run.Bottle.transform.position = back;
        run.Do("wait 0.1");
        // After the bottle is moved 3 back, the VIP camera is expected 1 ahead of it in x within
        // 0.1 s, so it follows backwards as well as forwards.
        Assert.Equal(run.Bottle.transform.position.x + 1f, vip.transform.position.x, 1);

        run.Crash();
        // The tap leaves game over for the menu, where the ON button switches VIP mode off and
        // brings back the main camera.
        run.Do("tap", "click VipModeOnButton");
        Assert.True(main.gameObject.activeSelf);
        Assert.False(vip.gameObject.activeSelf);
        Assert.Contains("\"VipModeEnabled\":false", run.Saved);
    }
}
