// A plain stand-in for the mod loader's config file: "[section]" and "key = value" lines, really read and written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration;

public sealed class ConfigFile
{
  private readonly Dictionary<(string Section, string Key), ConfigEntryBase> entries = [];
  private readonly Dictionary<(string Section, string Key), string> read = []; // as the file had them

  public ConfigFile(string path)
  {
    ConfigFilePath = path;
    if (!File.Exists(path)) return;
    string section = "";
    foreach (string raw in File.ReadAllLines(path))
    {
      string line = raw.Trim();
      int eq = line.IndexOf('=');
      if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
      else if (!line.StartsWith('#') && eq > 0) read[(section, line[..eq].Trim())] = line[(eq + 1)..].Trim();
    }
  }

  public string ConfigFilePath { get; }

  public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
    Bind(section, key, defaultValue, new ConfigDescription(description));

  // A key bound before returns the same entry; a new one takes the file's value, if readable, and is saved at once.
  public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
  {
    if (entries.TryGetValue((section, key), out ConfigEntryBase? bound)) return (ConfigEntry<T>)bound;
    ConfigEntry<T> entry = new(this, defaultValue, description);
    entries[(section, key)] = entry;
    if (read.TryGetValue((section, key), out string? text)) entry.SetSerializedValue(text);
    Save();
    return entry;
  }

  // Keys the file had and nothing bound are written back as they were.
  public void Save()
  {
    List<string> lines = [];
    foreach (var section in entries.Keys.Union(read.Keys).GroupBy(k => k.Section))
    {
      lines.Add($"[{section.Key}]");
      foreach (var k in section)
      {
        if (!entries.TryGetValue(k, out ConfigEntryBase? entry)) { lines.Add($"{k.Key} = {read[k]}"); continue; }
        // Only the description is written above each key here. BepInEx also writes a header and
        // comment lines for the setting's type, default value and acceptable values.
        lines.Add($"## {entry.Description.Description}");
        lines.Add($"{k.Key} = {entry.GetSerializedValue()}");
      }
      lines.Add("");
    }
    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath))!);
    File.WriteAllLines(ConfigFilePath, lines);
  }
}

public abstract class ConfigEntryBase(ConfigFile file, ConfigDescription description)
{
  public ConfigFile ConfigFile { get; } = file;
  public ConfigDescription Description { get; } = description;
  public abstract string GetSerializedValue();
  public abstract void SetSerializedValue(string text);
}

public sealed class ConfigEntry<T>(ConfigFile file, T defaultValue, ConfigDescription description) : ConfigEntryBase(file, description)
{
  private T current = Clamp(description, defaultValue!);

  public event EventHandler? SettingChanged;

  // Kept within the acceptable values; a change is saved, then announced.
  public T Value
  {
    get => current;
    set
    {
      T clamped = Clamp(Description, value!);
      if (EqualityComparer<T>.Default.Equals(clamped, current)) return;
      current = clamped;
      ConfigFile.Save();
      SettingChanged?.Invoke(this, EventArgs.Empty);
    }
  }

  public override string GetSerializedValue() => current switch
  {
    Color c => ColorUtility.ToHtmlStringRGBA(c),
    bool b => b ? "true" : "false",
    _ => Convert.ToString(current, CultureInfo.InvariantCulture)!,
  };

  // An unreadable value keeps the one the entry has.
  public override void SetSerializedValue(string text)
  {
    try
    {
      object parsed = typeof(T) == typeof(Color) ? ParseColor(text)
        : typeof(T).IsEnum ? Enum.Parse(typeof(T), text, true)
        : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
      current = Clamp(Description, parsed);
    }
    catch (Exception) { }
  }

  private static T Clamp(ConfigDescription description, object value) => (T)(description.AcceptableValues?.Clamp(value) ?? value);

  private static Color ParseColor(string hex)
  {
    // Only eight hex digits (RRGGBBAA) are read here, and shorter text throws, so the entry keeps
    // its value. BepInEx parses colours with Unity's HTML colour parser, which also accepts six
    // digits.
    float Channel(int i) => Convert.ToInt32(hex.Substring(i * 2, 2), 16) / 255f;
    return new Color(Channel(0), Channel(1), Channel(2), Channel(3));
  }
}

public sealed class ConfigDescription(string description, AcceptableValueBase? acceptableValues = null)
{
  public string Description { get; } = description;
  public AcceptableValueBase? AcceptableValues { get; } = acceptableValues;
}

public abstract class AcceptableValueBase
{
  public abstract object Clamp(object value);
}

/// <summary>
/// There is no check here that the minimum is below the maximum. BepInEx throws on such a range.
/// </summary>
public sealed class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase where T : IComparable
{
  public override object Clamp(object value) =>
    minValue.CompareTo(value) > 0 ? minValue : maxValue.CompareTo(value) < 0 ? maxValue : value;
}
