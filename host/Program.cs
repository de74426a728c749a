// The engine's part: `dotnet run --project host` starts the game and reads commands, one a line, from standard input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The save folder comes from GAME_SAVE_DIR, else .game in the user's home folder, and
            // is created if missing.
            string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
            if (string.IsNullOrEmpty(save)) save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game");
            Directory.CreateDirectory(save);
            Console.WriteLine("save folder: " + save);
            var host = new GameHost(save);
            // One frame runs before input is read, so the first scene's start-up code has run.
            host.Wait(GameHost.FrameTime);
            string line;
            // Reading stops on the quit command, on the game asking to quit, or at the end of
            // input, and each line is echoed first.
            while (!host.Quit && !Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line.Trim());
                if (!host.Execute(line)) Console.WriteLine("commands: click NAME, tap X Y, key Escape, wait SECONDS, pause, resume, show, quit");
            }
            // Flush runs before exit, also when input just ends.
            Engine.Flush();
            return 0;
        }
    }
}
