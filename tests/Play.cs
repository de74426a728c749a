using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A game started by the host on its own save folder, as `dotnet run --project host` would.</summary>
    public sealed class Play
    {
        public readonly string Save;
        public GameHost Host { get; private set; }

        public Play(string save = null, bool tutorialDone = false)
        {
            Save = save ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Save);
            if (tutorialDone && !File.Exists(Path.Combine(Save, "PlayerPrefs.json")))
                File.WriteAllText(Path.Combine(Save, "PlayerPrefs.json"), "{\"TutorialDone\":1}");
            Host = new GameHost(Save, seed: 1);
        }

        /// <summary>Quits and starts again on the same save.</summary>
        public Play Restart()
        {
            Engine.Flush();
            return new Play(Save);
        }

        public Play Do(params string[] commands)
        {
            foreach (var c in commands) Host.Execute(c);
            return this;
        }

        /// <summary>A returning player in the menu, past the login choice; setup runs once the managers have started.</summary>
        public static Play Menu(Action setup = null)
        {
            var play = new Play(tutorialDone: true).Do("wait 1");
            setup?.Invoke();
            return play.Do("wait 5", "click LoginGuest", "wait 2");
        }

        /// <summary>From the menu's play button to a race's fighters: the strip opens on the Chicken and is flicked one race at a time.</summary>
        public Play Race(string race)
        {
            Do("click PlayButton", "wait 2");
            for (int i = 0; i < (int)Enum.Parse<RaceTypes>(race); i++) Do($"drag {(RaceTypes)i}Card -100", "wait 1");
            return Do($"click {race}Card", "wait 1");
        }

        /// <summary>From the menu's play button to a running round with a race's first fighter.</summary>
        public Play Fight(string race = "Chicken") =>
            Race(race).Do("click EggCard0/Button", "wait 1", "click FightButton", "wait 4").Ready();

        /// <summary>Waits for the round to run with no super power on (the AI fires its full bar first).</summary>
        public Play Ready()
        {
            while (!GameManager.GameInProgress || EggSuperPowerController.PowerActive
                || GameManager.Instance.EggControllerOpponent.SuperPowerController.PowerImmunityOn) Do("wait 0.1");
            return this;
        }

        public static void Crack(EggController egg) =>
            egg.healthReduce(new EggController.HealthReductionMessage(1000, egg.transform.position));

        public string Scene => Application.loadedLevelName;
        public static T One<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Single();
    }
}
