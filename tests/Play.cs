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
            Save = save ?? Path.Combine(Path.GetTempPath(), "eggfight-test-" + Guid.NewGuid().ToString("N"));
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

        public string Scene => Application.loadedLevelName;
        public static T One<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Single();
    }
}
