/*
 * Keeps one JSON file holding a version and two parts, local and server, and hands them to each
 * registered saveable. Load reads the file or starts empty parts, runs each saveable's cleanup
 * then load, and raises LoadedMultiple. Save rebuilds both parts from scratch and writes the whole
 * file, but only after Load has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SaveGame
{
    /// <summary>
    /// Loads and saves every registered part of the game state, in a local file with a local part
    /// and a part that is synced with the server.
    /// </summary>
    public class SaveGameService
    {
        /// <summary>
        /// Written into each saved file; a new game reports this as its loaded version.
        /// </summary>
        public const int Version = 21000;

        private static SaveGameService instance = new SaveGameService();
        public static SaveGameService Instance { get { return instance; } }

        public event Action LoadedMultiple = () => { };

        private readonly List<ISaveable> saveables = new List<ISaveable>();

        public bool IsLoaded { get; private set; }

        public string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "savegame.json"); }
        }

        public void Register(ISaveable saveable)
        {
            // Registration order is the order of loading and saving; a saveable registered twice
            // runs twice.
            saveables.Add(saveable);
        }

        public void Load()
        {
            JObject file = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : null;
            // A missing "local" or "server" key gives null, which SaveData turns into an empty
            // part.
            var local = new SaveData(file == null ? null : (JObject)file["local"]);
            var server = new SaveData(file == null ? null : (JObject)file["server"]);
            // A file without "version" reports 0.
            SyncManager.Instance.LoadedSaveGameVersion = file == null ? Version : (int?)file["version"] ?? 0;

            foreach (ISaveable saveable in saveables)
            {
                saveable.CleanupBeforeOnLoad();
                // A saveable that throws here ends Load with IsLoaded still false and
                // LoadedMultiple not raised.
                saveable.OnLoad(local, server);
            }

            IsLoaded = true;
            Debug.Log("SaveGameService: loaded " + (file == null ? "a new game" : FilePath) + ", version " + SyncManager.Instance.LoadedSaveGameVersion);
            LoadedMultiple();
        }

        /// <summary>
        /// A part that fails to save is logged and left out; the rest is written.
        /// </summary>
        public void Save()
        {
            // Before Load the saveables hold no loaded state, so the file is left as it is.
            if (!IsLoaded)
                return;

            // Keys that no saveable writes this time are dropped from the file.
            var local = new SaveData(null);
            var server = new SaveData(null);
            foreach (ISaveable saveable in saveables)
            {
                try
                {
                    saveable.OnSave(local, server);
                }
                catch (Exception e)
                {
                    Debug.LogError("SaveGameService: " + saveable.GetType().Name + " was not saved: " + e.Message);
                }
            }

            var file = new JObject { { "version", Version }, { "local", local.Items }, { "server", server.Items } };
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, file.ToString(Formatting.Indented));
            Debug.Log("SaveGameService: saved " + FilePath);
        }
    }
}
