/*
 * Keeps one process-wide settings object and stores it as JSON through LiteDB's mapper. Initialize
 * must run before Current or Save is used: Current stays null until the first load, and the file
 * path is only set there.
 */
using LiteDB;
using System;
using System.IO;

namespace AutoHotKey {
    public class NetForumBuddySettings {
        public bool UppercaseKeywords { get; set; }
        public bool SuppressNoLock { get; set; }
        public bool DenseFormatting { get; set; }
        public bool SuppressNewVersionNotification { get; set; }
    }

    public static class NetForumBuddySettingsManager {
        private static readonly object Syncroot = new object();
        public static NetForumBuddySettings Current { get; private set; }
        private static string _filePath;

        public static void Initialize(string applicationDataFolderPath) {
            lock (Syncroot) {
                _filePath = Path.Combine(applicationDataFolderPath, "settings.json");
                Load();
            }
        }

        /// <summary>
        /// Any failure, such as a missing file or unreadable JSON, falls back to defaults with
        /// every flag false. Load takes no lock itself and is only called from inside the locked
        /// methods.
        /// </summary>
        private static void Load() {
            try {
                var doc = JsonSerializer.Deserialize(File.ReadAllText(_filePath));
                Current = (NetForumBuddySettings) BsonMapper.Global.ToObject(typeof(NetForumBuddySettings), doc.AsDocument);
            }
            catch (Exception) {
                Current = new NetForumBuddySettings();
            }
        }

        public static void Save(NetForumBuddySettings settings) {
            lock (Syncroot) {
                var doc = BsonMapper.Global.ToDocument(typeof(NetForumBuddySettings), settings);
                var json = JsonSerializer.Serialize(doc);
                File.WriteAllText(_filePath, json);
                // Reloading makes Current match what was actually written and read back.
                Load();
            }
        }
    }
}
