// Stand-in for the BepInEx mod loader: the plug-in attributes, BaseUnityPlugin with its Info and
// Logger, ManualLogSource printing "[Level: Source] message" lines, and the Chainloader's part of
// putting the plug-ins of an assembly on a GameObject. Dependencies are not checked.
using System;
using System.Collections.Generic;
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
            this.Version = new Version(Version);
        }

        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Info = new PluginInfo { Metadata = GetType().GetCustomAttribute<BepInPlugin>() };
            Logger = new ManualLogSource(Info.Metadata.Name);
        }

        public PluginInfo Info { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogInfo(object data) => Log("Info", data);
        public void LogDebug(object data) => Log("Debug", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level}: {sourceName}] {data}");
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Puts every [BepInPlugin] class of the assembly on one manager GameObject.</summary>
        public static List<BaseUnityPlugin> LoadPlugins(Assembly assembly)
        {
            var manager = new GameObject("BepInEx_Manager");
            return assembly.GetTypes()
                .Where(t => t.IsDefined(typeof(BepInPlugin)) && typeof(BaseUnityPlugin).IsAssignableFrom(t))
                .Select(t => (BaseUnityPlugin)manager.AddComponent(t))
                .ToList();
        }
    }
}
