/*
 * Keeps the current settings, read from settings.json in the application data folder with LiteDB's
 * JSON serializer and BSON mapper. Initialize must run before Save, because it sets the file path.
 * Save writes the file and reads it back, so Current becomes a freshly read object rather than the
 * one passed in.
 */
using LiteDB;
using System;
using System.IO;

namespace NetForumBuddy
{
    public static class NetForumBuddySettingsManager
    {
        public static NetForumBuddySettings Current { get; private set; }

        private static string _filePath;
        private static readonly object Syncroot = new object();

        public static void Initialize(string applicationDataFolderPath)
        {
            lock (Syncroot)
            {
                _filePath = Path.Combine(applicationDataFolderPath, "settings.json");
                Load();
            }
        }

        private static void Load()
        {
            try
            {
                var settingsJson = File.ReadAllText(_filePath);
                var bsonDoc = JsonSerializer.Deserialize(settingsJson);
                Current = (NetForumBuddySettings)BsonMapper.Global.ToObject(typeof(NetForumBuddySettings), bsonDoc.AsDocument);
            }
            catch (Exception)
            {
                // Any read or parse failure, including a missing file, falls back to default
                // settings.
                Current = new NetForumBuddySettings();
            }
        }

        public static void Save(NetForumBuddySettings settings)
        {
            lock (Syncroot)
            {
                var doc = BsonMapper.Global.ToDocument(typeof(NetForumBuddySettings), settings);
                var json = JsonSerializer.Serialize(doc);
                File.WriteAllText(_filePath, json);
                Load();
            }
        }
    }
}
