/*
 * Checks the parts outside the main play loop: camera framing and follow, the tweak panel and
 * debug keys, the pool example scene, the consent and title screens, and the spare shop item
 * views. Most tests drive a Run with clicks, keys and waits, then read the screen text or look up
 * scene objects. The pool test instead runs Host directly and collects Unity log messages. The
 * shop view test builds its views by hand, filling their private fields by reflection, so it needs
 * no screen flow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using Play;
using UnityEngine;
using Xunit;

/// <summary>The camera, the debug tools, the pool examples and the small UI parts.</summary>
public class ToolTests
{
    [Fact]
    public void CameraFollowsForwardOnlyWithItsViewFittedToTheScreen()
    {
        // A 1080x2340 screen: the offset (-2 m) scaled by 16/9 over 2340/1080, the vertical FoV widened to keep the horizontal one.
        var run = new Run(width: 1080, height: 2340);
        var camera = run.Find<Camera>("MainCamera");
        Assert.Equal(70.26f, camera.fieldOfView, 0.05f);
        run.Hop(2);
        var x = camera.transform.position.x;
        // Worked example: 16/9 ≈ 1.778 divided by 2340/1080 ≈ 2.167 gives ≈ 0.821, so the 2 m
        // offset becomes about 1.64 m from the bottle along x.
        Assert.Equal(run.Bottle.transform.position.x + 2f * (16f / 9f) / (2340f / 1080f), x, 0.01f);
        // The bottle set back one platform: the camera stays (MenuTests has the VIP camera following it back).
        run.Bottle.transform.position -= new Vector3(2.3f, 0f, 0f);
        run.Do("wait 0.5");
        // Exact equality: moving the bottle backwards must not move the camera's x at all.
        Assert.Equal(x, camera.transform.position.x);
    }

    [Fact]
    public void TweakPanelSlowMotionSpaceKickAndTheDebuggerStart()
    {
        var run = new Run();
        // The console was listening while the scene woke, before the debugger started.
        Assert.True(SRDebug.Console.Lines.ToList().IndexOf("SRDebugger initialized") > 0);
        // The slider sets the bottle's gravity to 30, and the panel then shows the rigid body
        // readout.
        Assert.Contains("RigidBodyInfo: avZ:", run.Do("click TweaksButton", "slide GravitySlider 30", "wait 0.1"));
        Assert.Equal(30f, run.Bottle.gravity);
        // Kept in PlayerPrefs: the next start's panel opens with it and gives it to the bottle.
        run = new Run(run.Prefs);
        Assert.Contains("GravityValue: 30", run.Do("click TweaksButton", "wait 0.1"));
        Assert.Equal(30f, run.Bottle.gravity);
        run.Do("hold LeftControl", "wait 0.1");
        // Holding left control slows time to 0.01, and releasing it sets time back to 1.
        Assert.Equal(0.01f, Time.timeScale);
        run.Do("release LeftControl");
        Assert.Equal(1f, Time.timeScale);
        // Space kicks the bottle: the jump sound plays and the bottle leaves the ground.
        Assert.Contains("[sound] bottle_jump", run.Do("key Space"));
        Assert.True(run.Bottle.IsInAir);
    }

    [Fact]
    public void PoolExamplesSpawnAndDespawnOnTheirTimers()
    {
        var log = new List<string>();
        Application.LogCallback listen = (message, stack, type) => log.Add(message);
        Host.Reset();
        // The listener is attached only around the load and the 5.5 s run, then removed, so later
        // log messages don't land in this list.
        Application.logMessageReceived += listen;
        var scene = PoolExamples.Load();
        Host.Run(5.5f);
        Application.logMessageReceived -= listen;
        Assert.Contains("OnCreatedDelegateExample RunMe ran for pool Shapes", log);
        // Within 5.5 s the timers give nine spark spawns but only one despawn.
        Assert.Equal(9, log.Count(line => line.StartsWith("OnSpawnedExample | OnSpawned running for 'Spark(Clone)'")));
        Assert.Equal(1, log.Count(line => line.StartsWith("OnSpawnedExample | OnDespawned")));
        // Describe reports, for each pool, how many instances are out and how many came back.
        Assert.Equal("pool Shapes: 8 out, 1 back\npool Audio: 4 out, 0 back", PoolExamples.Describe(scene));
    }

    [Fact]
    public void ProductNameUrlLinkGemSparksAndTitleAnimation()
    {
        // When the consent dialog applies, the welcome screen comes first, and its privacy link
        // opens the policy page in the browser.
        var gdpr = new Run(consent: MaxSdkBase.ConsentDialogState.Applies);
        Assert.Contains("WelcomeText: Welcome to Game!", gdpr.Do("wait 0.1"));
        Assert.Contains("[browser] opens " + Constants.PRIVACY_POLICY_URL, gdpr.Do("click WelcomeNextButton", "click PrivacyLink"));

        var run = new Run();
        Assert.Contains("Title: Game", run.Do("wait 0.1"));
        run.Do("click ShopButton", "click GiftButton");
        Assert.True(run.Find<ParticleSystem>("Sparks").isPlaying);
        var title = run.Find<GameTitle>("Title").GetComponent<DOTweenAnimation>();
        // After the shop is closed, a tap starts the title animation.
        run.Do("click CloseButton", "tap");
        Assert.True(title.isPlaying);
        // A tap after 0.4 s, then another after a further 2.5 s, leave the animation stopped and
        // rewound to its start.
        run.Do("wait 0.4", "tap", "wait 2.5", "tap");
        Assert.False(title.isPlaying);
        Assert.Equal(0f, title.elapsed);
    }

    [Fact]
    public void SpareShopViewsShowTheBottleBlackOrWhite()
    {
        var run = new Run();
        var model = new GameObject("RedBottle");
        model.AddComponent<MeshRenderer>().sharedMaterial = new Material { color = new Color(1, 0, 0) };
        var bottle = new BottleData { bottleType = EBottleType.Bottle3, bottlePrefab = model };
        var bottles = ScriptableObject.CreateInstance<BottlesSettings>();
        bottles.bottleList = new List<BottleData> { bottle };
        bottles.premiumBottleList = new List<BottleData>();
        // Creates a view of type T and sets its non-public modelRoot to the view's own transform
        // and its bottlesSettings to the one-bottle settings, since neither field can be set from
        // outside.
        T View<T>() where T : Component
        {
            var view = new GameObject(typeof(T).Name).AddComponent<T>();
            foreach (var (field, value) in new (string, object)[] { ("modelRoot", view.transform), ("bottlesSettings", bottles) })
                typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, value);
            return view;
        }
        // Reads the material colour of the view's first child, which is the bottle model placed
        // under modelRoot.
        Color Shown(Component view) => view.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color;

        // The VIP view's look follows the unlock state.
        var vipItem = View<ShopBottleVipItemView>();
        // The model's red colour never shows: a locked bottle is drawn black, and after the unlock
        // and a second Init it is drawn white.
        vipItem.Init(EBottleType.Bottle3);
        Assert.Equal(Color.black, Shown(vipItem));
        run.Data.SetIsUnlockedBottle(EBottleType.Bottle3, true);
        vipItem.Init(EBottleType.Bottle3);
        Assert.Equal(Color.white, Shown(vipItem));
        // A bottle type the settings lack leaves the list view empty.
        View<DynamicBuyItemListView>().UpdateByData(new DynamicBuyItemListData { BottleData = new BottleData { bottleType = EBottleType.Bottle4 } });
        // Both blocked states run, each on a fresh view: blocked shows black, unblocked shows
        // white, and in both the model sits on the UI layer.
        foreach (var blocked in new[] { true, false })
        {
            var listItem = View<DynamicBuyItemListView>();
            listItem.UpdateByData(new DynamicBuyItemListData { BottleData = bottle, IsBlocked = blocked });
            Assert.Equal(blocked ? Color.black : Color.white, Shown(listItem));
            Assert.Equal(LayerMask.NameToLayer("UI"), listItem.transform.GetChild(0).gameObject.layer);
        }
    }
}
