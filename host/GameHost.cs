// The engine's part: starts the game at build index 0, runs frames on a simulated clock and feeds the commands
// a player would give (clicks, taps, keys, the app going to the background).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Drives a game instance for scripted play. It builds the scenes, advances frames on a fixed
    /// clock and turns text commands into the engine calls that a player's input would cause.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// Thirty frames a second. Every command that touches the game advances at least one frame,
        /// so its effects show before the next line.
        /// </summary>
        public const float FrameTime = 1f / 30;
        /// <summary>
        /// Set only by the quit command, and Program stops reading input once it is true.
        /// </summary>
        public bool Quit { get; private set; }

        /// <summary>Starts a fresh process's worth of game with the save kept in saveFolder.</summary>
        public GameHost(string saveFolder, int? seed = null)
        {
            Engine.DataPath = saveFolder;
            // The reset comes before Scenes.Register, which fills the engine's scene and resource
            // tables.
            Engine.Reset(typeof(TutorialManager).Assembly);
            // With a seed, Unity's random sequence repeats from run to run, so a command script
            // sees the same choices.
            if (seed != null) UnityEngine.Random.InitState(seed.Value);
            string data = AppContext.BaseDirectory;
            // Resources, and the Data folder read by Scenes.Register, are looked up beside the
            // built program.
            Engine.ResourceFolder = Path.Combine(data, "Resources");
            Scenes.Register(data);
            // Build index 0 is this loading scene, which Register has just registered.
            Engine.LoadNow("LoadingFromMenuToGame");
        }

        public void Wait(float seconds)
        {
            // Seconds are rounded to whole frames with a floor of one: wait 0.5 runs 15 frames,
            // and wait 0.01 rounds to 0 but still runs 1. The loop stops early once the game asks
            // to quit.
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Frame(FrameTime);
        }

        /// <summary>The active object on screen of that name, or of that path's end ("EggCard2/Button"); listeners first.</summary>
        public static GameObject Find(string name) =>
            Seen().Where(g => PathOf(g).EndsWith("/" + name)).OrderBy(g => g.GetComponent<UIEventListener>() == null).FirstOrDefault();

        /// <summary>The active objects that the UI camera puts on the screen: the interface's root is the screen's
        /// centre and a unit is a pixel, so what the game slides further than half the screen away is off it.</summary>
        static System.Collections.Generic.IEnumerable<GameObject> Seen() => Engine.SceneObjects().Where(g => g.activeInHierarchy
            && Math.Abs(g.transform.position.x) <= Screen.width / 2f && Math.Abs(g.transform.position.y) <= Screen.height / 2f);

        /// <summary>
        /// Builds a path such as /EggCard2/Button from the root. Find matches "/" plus its argument
        /// at the end, so Button matches that path but not /PlayButton, and objects with a
        /// UIEventListener sort first.
        /// </summary>
        static string PathOf(GameObject g) => (g.transform.parent == null ? "" : PathOf(g.transform.parent.gameObject)) + "/" + g.name;

        /// <summary>Runs one command line; returns false when the line is not a command.</summary>
        public bool Execute(string line)
        {
            // Splits into the command word and the rest, at most two parts, so arguments may hold
            // spaces.
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # count as handled and cost no frame.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "click":
                    var g = Find(arg);
                    // A missing target is reported but still advances a frame, so the timing of a
                    // script stays the same.
                    if (g == null) { Console.WriteLine("> nothing on screen named " + arg); Wait(FrameTime); return true; }
                    Engine.Click(g);
                    Wait(FrameTime);
                    return true;
                case "drag":
                    var dragArgs = arg.Split(' ');
                    // The first word names an object with a UIDragScrollView, and the second is
                    // how far the strip moves along x. For example, "drag CardPrefab -300" shifts
                    // the strip 300 units left while the object is held.
                    var held = Find(dragArgs[0]);
                    var strip = held?.GetComponent<UIDragScrollView>()?.scrollView;
                    if (strip == null) { Console.WriteLine("> nothing on screen to drag named " + arg); Wait(FrameTime); return true; }
                    held.SendMessage("OnPress", true);
                    // The press is held for 0.1 s, three frames, before the strip moves and the
                    // press ends.
                    Wait(0.1f);
                    strip.transform.localPosition += new Vector3(float.Parse(dragArgs[1], CultureInfo.InvariantCulture), 0, 0);
                    held.SendMessage("OnPress", false);
                    Wait(FrameTime);
                    return true;
                case "tap":
                    // x and y are screen pixels, and only a touch in its Began phase is set.
                    var xy = arg.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    Input.SetTouch(new Touch { position = new Vector2(xy[0], xy[1]), phase = TouchPhase.Began });
                    Wait(FrameTime);
                    return true;
                case "key":
                    // The key name is matched case-insensitively, so "escape" gives
                    // KeyCode.Escape; an unknown name throws.
                    Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    Wait(FrameTime);
                    return true;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    return true;
                case "pause":
                case "resume":
                    // Both words go to the engine's pause callback, true for pause and false for
                    // resume.
                    Engine.ApplicationPause(parts[0] == "pause");
                    Wait(FrameTime);
                    return true;
                case "show":
                    Console.WriteLine(Show());
                    Wait(FrameTime);
                    return true;
                case "quit":
                    // Quit advances no frame.
                    Quit = true;
                    return true;
            }
            // The line is not a command, so Program prints the command list.
            return false;
        }

        /// <summary>The scene, every active label's text and every clickable object's name.</summary>
        public static string Show()
        {
            // Only active objects within the screen bounds are listed, so panels slid off screen
            // don't appear.
            var objs = Seen().ToList();
            // Disabled labels and empty texts are skipped, and line breaks in a text are shown as
            // " | ".
            var labels = objs.SelectMany(g => g.GetComponents<UILabel>()).Where(l => l.enabled && !string.IsNullOrEmpty(l.text));
            // An object is clickable if it has a UIEventListener or a script the engine reports as
            // handling OnClick or OnPress. Each name is listed once.
            var clickable = objs.Where(g => g.GetComponent<UIEventListener>() != null || g.GetComponents<MonoBehaviour>().Any(m => Engine.Handles(m, "OnClick") || Engine.Handles(m, "OnPress")));
            return "scene: " + Application.loadedLevelName + " (time " + Time.time.ToString("F1", CultureInfo.InvariantCulture) + ")\n" +
                string.Concat(labels.Select(l => "  label " + l.name + ": " + l.text.Replace("\n", " | ") + "\n")) +
                "  clickable: " + string.Join(", ", clickable.Select(c => c.name).Distinct()) + "\n" +
                string.Concat(objs.Select(g => g.GetComponent<EggCardHandler>()).Where(c => c != null && c.HeatBar.gameObject.activeInHierarchy)
                    .Select(c => string.Format(CultureInfo.InvariantCulture, "  card {0}: heat bar {1:P0}\n", c.name, c.HeatBar.fillAmount))) +
                Fight() +
                "  audio: volume " + AudioListener.volume + ", music " + Music();
        }

        /// <summary>In a fight: the banner, the eggs (where a tap reaches them on screen) and their health bars.</summary>
        static string Fight()
        {
            var gm = Singleton<GameManager>.Instance;
            // Outside a fight there is no user egg or no main camera, and the fight part is left
            // out.
            if (gm == null || gm.EggObjectUser == null || Camera.main == null) return "";
            var text = Singleton<FightTextController>.Instance?.FightTextSprite;
            // The banner is shown by its sprite's name, and only while that sprite is enabled and
            // set.
            string banner = text != null && text.enabled && text.sprite2D != null ? "  banner: " + text.sprite2D.name + "\n" : "";
            if (EggSuperPowerController.PowerActive)
                banner += "  super power: " + EggSuperPowerController.LastPowerType + " of the " + (EggSuperPowerController.LastPowerWasUser ? "player" : "opponent") + "\n";
            string Egg(string who, EggController e)
            {
                if (e == null) return "";
                // The egg's world position is turned into screen pixels, the same units that the
                // tap command takes.
                var s = Camera.main.WorldToScreenPoint(e.transform.position);
                return string.Format(CultureInfo.InvariantCulture, "  {0} egg: screen ({1:F0}, {2:F0}), health {3:F0}/{4:F0}\n", who, s.x, s.y, e.Health, e.MaxHealth);
            }
            // Health bars are shown as whole percentages of their fill, along with the round count
            // and the seconds left in the round.
            var bars = Singleton<MatchCountShowHandler>.Instance;
            return banner + Egg("player", gm.EggControllerUser) + Egg("opponent", gm.EggControllerOpponent) +
                string.Format(CultureInfo.InvariantCulture, "  bars: player {0:P0}, opponent {1:P0}, round {2}, time left {3:F0}\n",
                    bars.PlayerHealthBar.getFillRate(), bars.OpponentHealthBar.getFillRate(), Singleton<MatchManager>.Instance.RoundCount,
                    GameManager.TimeReaminingForEndOfRound);
        }

        static string Music()
        {
            // Reports the music manager's AudioSource clip by name and whether it is playing. No
            // manager, source or clip gives "none".
            var music = Singleton<MusicManager>.Instance?.GetComponent<AudioSource>();
            return music == null || music.clip == null ? "none" : music.clip.name + (music.isPlaying ? " playing" : " stopped");
        }
    }
}
