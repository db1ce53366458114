// Stands in for Android's Android.Content: contexts, intents and SharedPreferences kept as XML files.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearWhenTaskReset = 0x80000,
        NewTask = 0x10000000
    }

    public class Context
    {
        public const string DownloadService = "download";

        private static readonly DownloadManager downloadManager = new DownloadManager();

        public Context ApplicationContext => Application.Context;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            var data = System.Environment.GetEnvironmentVariable("ANDROID_DATA") ?? Path.Combine(Path.GetTempPath(), "android", "data");
            return new SharedPreferences(Path.Combine(data, "shared_prefs", name + ".xml"));
        }

        public object GetSystemService(string name)
        {
            // Any name but DownloadService gives null here. Android returns its other system
            // services for those names.
            return name == DownloadService ? downloadManager : null;
        }

        public void StartActivity(Intent intent)
        {
            // The intent is only printed, so ActivityNotFoundException is never thrown. Android
            // throws it when no activity handles the intent.
            Console.WriteLine("intent: " + intent.Action + " " + intent.Data + " " + intent.Type);
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string _file;
        private readonly XElement _map;

        public SharedPreferences(string file)
        {
            _file = file;
            _map = File.Exists(file) ? XElement.Load(file) : new XElement("map");
        }

        public string GetString(string key, string defValue)
        {
            return (string)Entry(key) ?? defValue;
        }

        public ISharedPreferencesEditor Edit() => this;

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            // GetString sees changes at once, before Commit. An Android editor keeps them apart
            // until commit or apply.
            Entry(key)?.Remove();
            _map.Add(new XElement("string", new XAttribute("name", key), value));
            return this;
        }

        public bool Commit()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            _map.Save(_file);
            return true;
        }

        private XElement Entry(string key) => _map.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == key);
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        public Intent SetDataAndType(Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags) => this;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}
