// Test helper: every test starts from a reset host with the start's scenes registered and an empty save.
using System;
using System.IO;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of the tests: a reset engine, the start's scenes, an empty save in a folder of the test run.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Save folder of this test run (the game keeps its path from the first save access).
        /// </summary>
        protected static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        protected GameTest()
        {
            Host.EchoLog = false;
            Host.Reset();
            Host.PersistentDataPath(SaveFolder);
            if (Directory.Exists(SaveFolder))
            {
                Directory.Delete(SaveFolder, true);
            }
            ForgetSave();
            Scenes.Register();
        }

        public void Dispose()
        {
            Host.Reset();
        }

        /// <summary>
        /// Makes the game read its save again from disk, as after a restart.
        /// </summary>
        protected static void ForgetSave()
        {
            Type oSaveLoad = typeof(LantaRa.SaveLoad);
            oSaveLoad.GetField("m_hData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            oSaveLoad.GetField("m_bLoaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }

        /// <summary>
        /// Log lines that are errors or exceptions.
        /// </summary>
        protected static string Errors()
        {
            return string.Join("\n", System.Linq.Enumerable.Where(Host.Log, s => s.StartsWith("[Error]") || s.StartsWith("[Exception]")));
        }
    }
}
