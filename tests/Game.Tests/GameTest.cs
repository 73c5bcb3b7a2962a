using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: its own persistent data folder; the clean-up unloads the test's scenes
    /// (the engine's and the project's static state lives for the whole process, as in Unity).
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.SetPersistentDataPath(DataPath);
        }

        public virtual void Dispose()
        {
            EngineHost.UnloadScenes();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
