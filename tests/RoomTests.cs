using UnityEngine;
using Xunit;

/// <summary>The room objects, met where the bottle reaches them in each room.</summary>
public class RoomTests
{
    [Fact]
    public void Room1LightsSoundsAndAnimatesWhatTheBottleTouches()
    {
        var run = new Run();
        var lamp = run.Find<Light>("Lamp");
        var microwave = run.Find<MeshRenderer>("Microwave");
        Assert.Contains("[sound] light_on", run.Hop(1));
        Assert.True(lamp.enabled);
        run.Hop(1);
        Assert.Equal("microwave_on", microwave.sharedMaterial.name);
        var heard = run.Hop(1);
        Assert.Equal("microwave_off", microwave.sharedMaterial.name);
        Assert.Contains("[sound] chime", heard);
        Assert.Equal(new[] { "onCollide", "onLeave" }, run.Find<Animator>("Chime").triggers);
        Assert.Matches("\\[sound\\] loudspeaker_(music|voice)", heard);
        // A restart rebuilds the room dark; back at the loudspeaker within 10 s it animates but stays silent.
        run.Crash();
        run.Do("tap");
        Assert.False(lamp.enabled);
        Assert.DoesNotContain("loudspeaker_", run.Hop(3));
        Assert.Equal(new[] { "Loudspeaker" }, run.Find<Animator>("Loudspeaker").triggers);
        var candies = run.Find<ParticleSystem>("Candies");
        run.Hop(1);
        Assert.Contains("[sound] drum", run.Hop(1));
        Assert.True(candies.isPlaying);
        Assert.Equal(new[] { "onCollide" }, run.Find<Animator>("Drum").triggers);
        run.Do("wait 4");
        Assert.False(candies.isPlaying);
    }

    [Fact]
    public void Room2ToasterSkateboardAndShelfCarryTheBottle()
    {
        var run = new Run(Run.SaveFile(new { CurrentLevel = 1 }));
        run.Crash();
        Assert.Contains("[sound] crate_thud", run.Do("tap"));
        var toast = run.Find<Rigidbody>("Toast1");
        var start = run.Bottle.transform.position.x;
        // One tap: the toaster's trigger kicks the bottle on to the next platform and launches the toasts.
        var heard = run.Do("tap", "wait 1");
        // Rising toasts still pass through things: they collide only once they fall.
        Assert.True(toast.velocity.y > 0f);
        Assert.Equal(LayerMask.NameToLayer("IgnoreCollision"), toast.gameObject.layer);
        heard += run.Do("wait 1");
        Assert.Equal(2, heard.Split("bottle_jump").Length - 1);
        Assert.Equal(start + 2 * 2.3f, run.Bottle.transform.position.x, 0.1f);
        Assert.False(toast.isKinematic);
        Assert.True(toast.transform.localPosition.y > 1f);
        Assert.Contains("[sound] skateboard_rolling", run.Hop(1));
        run.Do("wait 2.5");
        Assert.Equal(start + 3 * 2.3f + 2f, run.Bottle.transform.position.x, 0.1f);
        run.Hop(1);
        var shelf = run.Find<Transform>("ShelfBoard");
        var y = shelf.position.y;
        run.Do("wait 0.5");
        Assert.NotEqual(y, shelf.position.y);
        Assert.NotEqual(shelf.position.x, run.Find<Transform>("Vase").position.x);
        Assert.NotEqual(Vector2.zero, run.Find<MeshRenderer>("TV").sharedMaterial.mainTextureOffset);
        // On to the next level: the old room goes, its toasts back in place.
        run.Hop(3);
        run.Do("tap");
        Assert.True(toast.isKinematic);
        Assert.Equal(0.3f, toast.transform.localPosition.y, 0.01f);
        Assert.Equal(0f, toast.velocity.y);
    }

    [Fact]
    public void RandomRoomFanCheckpointAndPremiumBottleSparkles()
    {
        var run = new Run(Run.SaveFile(new { CurrentLevel = 2, CurrentBottle = EBottleType.BottlePremium1,
            bottlesStates = new[] { new { bottleType = EBottleType.BottlePremium1, isUnlocked = true } } }));
        var sparkles = run.Find<ParticleSystem>("Sparkles");
        run.Do("tap");
        Assert.True(sparkles.isPlaying);
        run.Do("wait 1.2");
        Assert.False(sparkles.isPlaying);
        var checkpoint = WorldControl.Instance.Rooms[2].GetComponentInChildren<Checkpoint>().GetComponent<Animator>();
        Assert.Empty(checkpoint.triggers);
        run.Hop(3);
        Assert.Equal(new[] { "Use" }, checkpoint.triggers);
        // The desk fan past the fan stand blows the bottle 0.2 m further than a kick takes it.
        var x = run.Bottle.transform.position.x;
        run.Hop(1);
        Assert.Equal(x + 2.5f, run.Bottle.transform.position.x, 0.05f);
    }
}
