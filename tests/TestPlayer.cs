using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The start, as a user runs it, in a folder of its own: the database and the files the screens
    /// write land there, and what it prints goes to Output.
    /// </summary>
    public sealed class TestPlayer : IDisposable
    {
        readonly string previousDirectory = Environment.CurrentDirectory;
        readonly TextWriter previousConsole = Console.Out;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "gait-tests-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Output = new StringWriter();
        public Player Player;

        public TestPlayer()
        {
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            Console.SetOut(Output);
            Restart();
        }

        /// <summary>Starts the program again on the same folder.</summary>
        public void Restart()
        {
            Player = new Player(Path.Combine(Folder, "PersistentData"), Output);
        }

        public TestPlayer Run(params string[] commands)
        {
            foreach (string command in commands) Player.Execute(command);
            return this;
        }

        public static T Find<T>(string name) where T : Component
        {
            GameObject go = GameObject.Find(name);
            Assert.True(go != null, "no active object named " + name);
            return go.GetComponent<T>();
        }

        public static string[] Files(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).ToArray() : new string[0];
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            Environment.CurrentDirectory = previousDirectory;
            Console.SetOut(previousConsole);
            Directory.Delete(Folder, true);
        }
    }
}
