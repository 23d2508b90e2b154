// The start: loads the scene and lets a person play by typing one action a line (tap, click NAME,
// slide NAME VALUE, swipe PAGE, key/hold/release KEY, wait SECONDS, pause, resume). After each line it
// runs the frames the line takes and prints what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    public class Game
    {
        readonly Scene scene;

        Game(Scene scene) { this.scene = scene; }

        public BottleControl Bottle => scene.Bottle;
        public Transform Prefabs => scene.Prefabs;

        /// <summary>A fresh start of the game: the scene loads and its first frames run.</summary>
        public static Game Start()
        {
            Host.Reset();
            var game = new Game(Scene.Load());
            Host.Run(0.1f);
            return game;
        }

        public static void Main(string[] args)
        {
            var game = args.Length > 0 && args[0] == "pools" ? null : Start();
            if (game == null) PoolExamples.Run();
            else
            {
                Console.WriteLine(game.Screen());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Console.WriteLine("> " + line);
                    game.Do(line);
                    Console.WriteLine(game.Screen());
                }
            }
        }

        /// <summary>One action of the player, then the frames it takes.</summary>
        public void Do(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words.Length > 0 ? words[0] : "")
                {
                    case "tap": Tap(); break;
                    case "click": Click(words[1]); break;
                    case "slide": Find<Slider>(words[1]).value = float.Parse(words[2], CultureInfo.InvariantCulture); break;
                    case "swipe": Find<EnhancedScroller>("Scroller").JumpToDataIndex(int.Parse(words[1]) - 1); break;
                    case "key": Host.Press(Key(words[1])); Host.Frame(); Host.Release(Key(words[1])); break;
                    case "hold": Host.Press(Key(words[1])); break;
                    case "release": Host.Release(Key(words[1])); break;
                    case "wait":
                        var seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
                        if (Host.Paused) Host.AdvanceRealtime(seconds);
                        else Host.Run(seconds);
                        return;
                    case "pause": Host.Pause(true); return;
                    case "resume": Host.Pause(false); break;
                    default: throw new ArgumentException("unknown action");
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is InvalidOperationException)
            {
                Host.Output.WriteLine($"cannot do '{line}': {e.Message}");
                return;
            }
            if (!Host.Paused) Host.Frame();
        }

        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>A tap on the open screen: its own handler, else the menu's backdrop, else the play backdrop.</summary>
        void Tap()
        {
            var top = UIManager.Instance.TopScreen;
            if (top is IPointerClickHandler handler) handler.OnPointerClick(new PointerEventData());
            else Click(top is MainMenuUI ? "MenuBackdrop" : "PlayBackdrop");
        }

        static bool Visible(Component c) => c.gameObject.activeInHierarchy && c.transform.lossyScale.x != 0f;

        T Find<T>(string name) where T : Component =>
            scene.Canvas.GetComponentsInChildren<T>().FirstOrDefault(c => Visible(c) && (c.name == name || c.name == name + "(Clone)"))
            ?? throw new ArgumentException($"no {name} on the screen");

        /// <summary>A tap on a named element: the nearest click handler at or above it gets it.</summary>
        void Click(string name)
        {
            foreach (var t in scene.Canvas.GetComponentsInChildren<Transform>().Where(t => Visible(t) && (t.name == name || t.name == name + "(Clone)")))
                for (var at = t; at != null; at = at.parent)
                    if (at.GetComponents<MonoBehaviour>().OfType<IPointerClickHandler>().FirstOrDefault() is IPointerClickHandler handler)
                    {
                        handler.OnPointerClick(new PointerEventData());
                        return;
                    }
            throw new ArgumentException($"no {name} to tap on the screen");
        }

        /// <summary>What the player sees: the top screen, its texts and toggles, the level and the bottle.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            text.AppendLine("screen: " + (UIManager.Instance.TopScreen?.ScreenType.ToString() ?? "none"));
            foreach (var c in scene.Canvas.GetComponentsInChildren<Component>().Where(Visible))
            {
                if (c is Text t && t.text != "")
                    text.AppendLine($"  {t.name}: {(t.text.Length > 80 ? t.text.Substring(0, 77) + "..." : t.text)}");
                if (c is Toggle toggle)
                    text.AppendLine($"  {toggle.name}: {(toggle.isOn ? "on" : "off")}");
                if (c is Image icon && icon.sprite != null)
                    text.AppendLine($"  {icon.name}: {icon.sprite.name.Substring(icon.sprite.name.LastIndexOf('_') + 1)}");
                if (c is Image bar && bar.GetComponentInParent<LevelProgressUI>() != null)
                    text.AppendLine($"  {bar.name}: {bar.fillAmount * 100f:F0}%");
                if (c is ShopBottleItemView item)
                    text.AppendLine($"  {item.BottleData.bottleType}{ItemMarks(item)}");
            }
            var p = Bottle.transform.position;
            text.Append($"level {GameData.Instance.CurrentLevel + 1}, {Model(Part(Bottle, "Model"))} at ({p.x:F2}, {p.y:F2}) {(Bottle.IsInAir ? "in the air" : "standing")}");
            return text.ToString();
        }

        static GameObject Part(Component c, string name) =>
            c.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

        /// <summary>The bottle copy a model root holds.</summary>
        static string Model(GameObject root) =>
            root.GetComponentsInChildren<Renderer>(true).Select(r => r.name.Replace("(Clone)", "")).LastOrDefault() ?? "bottle";

        /// <summary>What a shop bottle shows: a black silhouette, its border, its Instagram or VIP icon.</summary>
        static string ItemMarks(ShopBottleItemView item)
        {
            var marks = new[] {
                (Part(item, "Model").GetComponentInChildren<Renderer>(true)?.sharedMaterial.color.Equals(Color.black) == true, "locked"),
                (Part(item, "Border").activeSelf, "selected"), (Part(item, "Insta").activeSelf, "Instagram"), (Part(item, "VipIcon").activeSelf, "VIP") }
                .Where(m => m.Item1).Select(m => m.Item2).ToArray();
            return marks.Length > 0 ? ": " + string.Join(", ", marks) : "";
        }
    }
}
