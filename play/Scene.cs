// The game's scene, as the engine would load it: every object made inactive with its serialized fields set,
// then woken in the order the scripts need (GamePlayControl, GameManager, then UIManager, which subscribes
// to both in Awake), with [RuntimeInitializeOnLoadMethod] methods run before and after the load.
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static Play.Build;

namespace Play
{
    /// <summary>
    /// Every root is built inactive, so no Awake runs until all serialized fields are set. Load
    /// then activates the roots in the order Make returns them.
    /// </summary>
    class Scene
    {
        public BottleControl Bottle;
        public GameObject Canvas;
        public Transform Prefabs;
        public Assets Assets;

        /// <summary>
        /// BeforeSceneLoad initializers run before any object exists. AfterSceneLoad ones run only
        /// after every root is active.
        /// </summary>
        public static Scene Load()
        {
            Host.RunInitializers(typeof(GameManager).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
            var scene = new Scene();
            var roots = scene.Make();
            // Roots wake in list order, so the order of the list returned by Make is the wake
            // order.
            foreach (var root in roots) root.SetActive(true);
            Host.RunInitializers(typeof(GameManager).Assembly, RuntimeInitializeLoadType.AfterSceneLoad);
            return scene;
        }

        List<GameObject> Make()
        {
            // Prefabs is made first because Assets and the screens hang their templates under it.
            Prefabs = Build.Make("Prefabs").transform;
            Assets = new Assets(Prefabs);
            var screens = Screens.All(Prefabs, Assets);

            var services = Build.Make("Services");
            services.Add<GameSettings>("noAdsEnabled", false);
            services.Add<RemoteConfig>();
            services.Add<TenjinApp>("ApiKey", "TENJIN_API_KEY");
            services.Add<AdsController>();
            services.Add<IAPManager>("iapSettings", Assets.Iap);
            services.Add<MuteController>();
            services.Add<MasterAudio>();
            services.Add<DebuggerEnabler>();

            var bottleGo = Build.Make("Bottle");
            bottleGo.tag = "Player";
            var body = bottleGo.Add<Rigidbody>();
            // The box is centred on the bottle's origin, so it reaches 0.4 above and below it.
            var box = bottleGo.Box(Vector3.zero, new Vector3(0.4f, 0.8f, 0.4f));
            Bottle = bottleGo.Add<BottleControl>("body", body, "modelRoot", Build.Make("Model", bottleGo.transform).transform,
                "box", box, "bottlesSettings", Assets.Bottles);
            bottleGo.Add<ToasterKick>("bottle", Bottle);

            var worldGo = Build.Make("World");
            // The world is given the bottle's transform as its tracked object.
            var world = World.Make(worldGo, Prefabs, bottleGo.transform);

            var gamePlayGo = Build.Make("GamePlay");
            // GamePlayControl and GameManager are built before the installer and the canvas so
            // that both can be handed to them.
            var gamePlay = gamePlayGo.Add<GamePlayControl>("bottle", Bottle, "world", world);
            var managerGo = Build.Make("GameManager");
            var manager = managerGo.Add<GameManager>("gamePlay", gamePlay, "bottle", Bottle, "world", world,
                "loudspeakerSounds", new[] { Asset<AudioClip>("loudspeaker_music"), Asset<AudioClip>("loudspeaker_voice") });
            // One wall and floor colour pair per entry, three in all.
            manager.levelColors = new LevelColorData { configColors = new[] {
                new LevelColor { wallColor = new Color(0.6f, 0.8f, 1f), floorColor = new Color(0.9f, 0.9f, 0.8f) },
                new LevelColor { wallColor = new Color(1f, 0.8f, 0.6f), floorColor = new Color(0.7f, 0.6f, 0.5f) },
                new LevelColor { wallColor = new Color(0.7f, 1f, 0.7f), floorColor = new Color(0.8f, 0.8f, 0.8f) } } };

            var contextGo = Build.Make("SceneContext");
            var context = contextGo.Add<SceneContext>();
            // The installer sits on the context's own object and has to be added to its Installers
            // list by hand.
            context.Installers.Add(contextGo.Add<ZEnjectDefaultMonoInstaller>("gameManager", manager, "gamePlayControl", gamePlay));

            Canvas = Build.Make("Canvas", ui: true);
            var ui = Canvas.transform;
            var screensRoot = Ui("ScreensRoot", ui);
            // Canvas children draw in sibling order, so both backdrops sit above ScreensRoot and
            // below HudRoot and WaitingRoot. The creation order here is the draw order.
            Button("MenuBackdrop", ui, manager.BackDropClick);
            Button("PlayBackdrop", ui, gamePlay.Backdrop_PointerDown);
            var hudRoot = Ui("HudRoot", ui);
            var waitingRoot = Ui("WaitingRoot", ui);
            Canvas.Add<UIManager>("screensRoot", screensRoot, "hudRoot", hudRoot, "waitingRoot", waitingRoot,
                "screensSettings", screens, "gamePlay", gamePlay, "gameManager", manager);
            var warning = Ui("GdprWarning", ui);
            var banner = Ui("GdprWarningBanner", warning.transform);
            banner.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, 120f);
            Text("GdprWarningText", banner.transform, "Tap here to review your privacy choices");
            // The banner starts hidden. GdprWarning gets it as both parentTransform and thisRoot.
            banner.SetActive(false);
            warning.Add<GdprWarning>("parentTransform", banner.transform, "thisRoot", banner.transform, "uiRoot", screensRoot.transform);
            Tweaks(ui, body);

            var cameras = Build.Make("Cameras");
            GameObject Camera(string name, Vector3 offset)
            {
                // Both cameras start at (0, 3, -12). CameraFollow then places each one from the
                // bottle with its own offset, measured against a 9:16 source aspect.
                var go = Build.Make(name, cameras.transform, new Vector3(0f, 3f, -12f));
                var camera = go.Add<Camera>();
                go.Add<CameraFollow>("trackingObject", bottleGo.transform, "sourceAspect", new Vector2(9f, 16f), "offset", offset, "offsetByAspect", true);
                go.Add<CameraFovAdjuster>("thisCamera", camera);
                return go;
            }
            var standard = Camera("MainCamera", new Vector3(-2f, -3f, 12f));
            var vip = Camera("VipCamera", new Vector3(-1f, -2f, 8f));
            // Only the standard camera is live at start. CameraVipMode holds both.
            vip.SetActive(false);
            cameras.Add<CameraVipMode>("standardCamera", standard, "vipCamera", vip);

            // This is the wake order. Services and context come first, then GamePlayControl and
            // GameManager, then the Canvas, whose UIManager subscribes to both in Awake and so
            // needs them already awake.
            return new List<GameObject> { services, contextGo, gamePlayGo, managerGo, Canvas, bottleGo, worldGo, cameras };
        }

        /// <summary>The debug panel: five sliders that tune the bottle, its body readout, and the buttons that open and close it.</summary>
        static void Tweaks(Transform ui, Rigidbody body)
        {
            var panel = Ui("Tweaks", ui);
            var view = Ui("TweaksView", panel.transform);
            TweakableFloat Slider(string name, float min, float max)
            {
                var go = Ui(name + "Slider", view.transform);
                return go.Add<TweakableFloat>("slider", go.Add<Slider>(), "label", Text(name + "Label", go.transform),
                    "value", Text(name + "Value", go.transform), "minValue", min, "maxValue", max, "nameParam", name);
            }
            // The tuned values of the bottle are the sliders' lowest, which a new install starts from.
            var tweaks = panel.Add<BottleTweaks>("gravity", Slider("Gravity", 25.082f, 60f), "horizontalSpeed", Slider("HorizontalSpeed", 2.615f, 10f),
                "verticalSpeed", Slider("VerticalSpeed", 11.138f, 30f), "speedFlip", Slider("SpeedFlip", 1f, 5f),
                "overshootKoeff", Slider("Overshoot", 1.6f, 4f), "bottle", body.GetComponent<BottleControl>(), "rootView", view);
            var info = Text("RigidBodyInfo", view.transform);
            info.gameObject.Add<RigidBodyInfoUI>("label", info, "body", body);
            // The open button hangs on the canvas and the close button inside the view, so hiding
            // the view also hides its own close button.
            Button("TweaksButton", ui, tweaks.Show, "TWEAKS");
            Button("TweaksCloseButton", view.transform, tweaks.Hide, "CLOSE");
        }
    }
}
