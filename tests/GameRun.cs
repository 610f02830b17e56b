using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TalmeLix;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Orbital.Tests
{
    /// <summary>
    /// Runs the game as Program starts it, fed one input line a frame, from a known state.
    /// </summary>
    static class GameRun
    {
        public static OrbitalGame TheGame { get { return Program.GetGame(); } }
        public static string SavePath { get { return Path.Combine(AppContext.BaseDirectory, "Savegame.xml"); } }

        /// <summary>
        /// No save file, no music, the given state; settings change the defaults through a save
        /// file that the next start loads.
        /// </summary>
        public static void Begin(Action<DataCollector> settings = null, OrbitalGame.GameState state = OrbitalGame.GameState.MAIN_MENU)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            File.Delete(SavePath);
            SoundManager.Get().StopMusic();
            TheGame.State = OrbitalGame.GameState.MAIN_MENU;
            // The game object outlives a run here, unlike in a new process.
            typeof(OrbitalGame).GetField("InSubMenu", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TheGame, false);
            if (settings != null)
            {
                Run();
                settings(DataCollector.Get());
                DataCollector.Get().SaveData();
            }
            TheGame.State = state;
        }

        public static string Run(params string[] lines)
        {
            Console.SetIn(new StringReader(string.Concat(lines.Select(l => l + "\n"))));
            return Output(() => TheGame.Run());
        }

        public static string Output(Action action)
        {
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        /// <summary>
        /// Hands the game a chosen menu item: action and data in turn.
        /// </summary>
        public static void Choose(params string[] actionsAndDatas)
        {
            MenuItem item = new MenuItem();
            for (int i = 0; i < actionsAndDatas.Length; i += 2)
            {
                item.Actions.Add(actionsAndDatas[i]);
                item.Datas.Add(actionsAndDatas[i + 1]);
            }
            typeof(OrbitalGame).GetMethod("HandleMenuResults", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(TheGame, new object[] { item, new Microsoft.Xna.Framework.GameTime() });
        }

        /// <summary>
        /// Each key is held for one frame after a frame with nothing held.
        /// </summary>
        public static string[] Presses(params string[] keys)
        {
            return keys.SelectMany(k => new[] { "", k }).ToArray();
        }

        public static string[] Frames(int count, string line = "")
        {
            return Enumerable.Repeat(line, count).ToArray();
        }

        public static string[] Join(params string[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        /// <summary>
        /// The texts of the last frame printed.
        /// </summary>
        public static string LastScreen(string output)
        {
            return output.Substring(output.LastIndexOf("-- frame"));
        }

        public static object Private(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
