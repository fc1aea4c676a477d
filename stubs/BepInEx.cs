// A plain stand-in for the BepInEx mod loader: the plug-in attribute, its base class and the config folder.
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

[System.AttributeUsage(System.AttributeTargets.Class)]
public sealed class BepInPlugin(string GUID, string Name, string Version) : System.Attribute
{
  public string GUID { get; } = GUID;
  public string Name { get; } = Name;
  public string Version { get; } = Version;
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
  protected BaseUnityPlugin()
  {
    BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>()!;
    Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
    Logger = new ManualLogSource(info.Name);
  }

  public ConfigFile Config { get; }
  protected ManualLogSource Logger { get; }
}

public static class Paths
{
  public static string ConfigPath { get; set; } = "config"; // the loader sets it before loading any plug-in
}
