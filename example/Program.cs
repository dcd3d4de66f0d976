using System;
using System.IO;

namespace Example {
    /// <summary>
    /// Starts the game: registers its scenes and prefabs, loads the first scene and plays the
    /// player's commands from standard input, one a line, printing the screen after each.
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            UnityEngine.Engine.PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "runner-game");
            var host = new Host();
            host.Start();
            Console.WriteLine(host.Screen());
            string line;
            while ((line = Console.ReadLine()) != null) {
                line = line.Trim();
                if (line.Length == 0) continue;
                Console.WriteLine("> " + line);
                if (line == "quit" || !host.Command(line)) break;
                Console.WriteLine(host.Screen());
                if (UnityEngine.Engine.QuitRequested) break;
            }
        }
    }
}
