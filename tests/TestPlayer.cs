using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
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

        /// <summary>Stores a patient, selects her and starts a session: the review screen follows.</summary>
        public void StartSession()
        {
            IDbConnection dbconn = dbconnection.openConection();
            new PatientDAO(dbconn).addPatient(new Patient("Ana", "14/02/1990", 2, "knee", 165, 60, "", true));
            dbconn.Close();
            Run("click bPatients", "click ButtonSelectUser1", "click bSiguiente");
        }

        /// <summary>Records example/walk.csv, a walk towards the camera, or another recording of
        /// that many seconds; returns the exercise screen's controller.</summary>
        public MarchController Record(string file = null, double seconds = 4)
        {
            Run("kinect " + (file ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "walk.csv")), "click bStartTest");
            MarchController march = Find<MarchController>("MarchController");
            Run("click bStart", "wait " + (seconds + 0.5).ToString(System.Globalization.CultureInfo.InvariantCulture), "click bStop");
            return march;
        }

        public static object Scalar(string sql)
        {
            IDbConnection dbconn = dbconnection.openConection();
            IDbCommand dbcmd = dbconn.CreateCommand();
            dbcmd.CommandText = sql;
            object value = dbcmd.ExecuteScalar();
            dbconn.Close();
            return value;
        }

        /// <summary>How many handles on the database file the action leaves open; what earlier
        /// code left for the collector is collected first.</summary>
        public static int OpenAfter(Action action)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            action();
            return Directory.GetFileSystemEntries("/proc/self/fd").Count(fd => ReadLink(fd).EndsWith("/gait.db"));
        }

        static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            int length = readlink(path, buffer, buffer.Length);
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : "";
        }

        [DllImport("libc")]
        static extern int readlink(string path, byte[] buffer, int size);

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
