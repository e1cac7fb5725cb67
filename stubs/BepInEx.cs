// Stand-in for BepInEx, the mod loader: a small working replacement with the members that Offliner calls
// and the loading of a plugin, which the start asks of it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        /// <summary>
        /// Version stays a string here; BepInEx parses it into a System.Version.
        /// </summary>
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
            this.DependencyGUID = DependencyGUID;
        }

        public string DependencyGUID { get; }
    }

    public class PluginInfo
    {
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            Logger = new ManualLogSource(metadata.Name);
        }

        public PluginInfo Info { get; }
        protected ManualLogSource Logger { get; }
    }

    public static class Paths
    {
        // The BepInEx folder beside the game's program.
        public static string BepInExRootPath => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "BepInEx")).FullName;
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        private static readonly ManualLogSource s_log = new ManualLogSource("BepInEx");

        // Loads the plugin class of an assembly onto a GameObject of its own, which awakes it.
        public static BaseUnityPlugin LoadPlugin(string assemblyPath)
        {
            // Only the first class marked BepInPlugin is loaded, and its BepInDependency
            // attributes are not checked. The BepInEx chainloader loads every plugin class and
            // orders them by their dependencies.
            var type = Assembly.LoadFrom(assemblyPath).GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
            var metadata = type.GetCustomAttribute<BepInPlugin>();
            s_log.LogInfo($"Loading [{metadata.Name} {metadata.Version}]");
            return (BaseUnityPlugin)new GameObject(metadata.GUID).AddComponent(type);
        }
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel { Fatal, Error, Warning, Message, Info, Debug }

    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void Log(LogLevel level, object data) => System.Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
    }
}
