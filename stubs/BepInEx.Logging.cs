// A plain stand-in for the mod loader's log: each line goes to the console under the plug-in's name.
using System;

namespace BepInEx.Logging;

public sealed class ManualLogSource(string sourceName)
{
  public void LogInfo(object data) => Write("Info", data);
  public void LogWarning(object data) => Write("Warning", data);
  public void LogError(object data) => Write("Error", data);

  private void Write(string level, object data) => Console.WriteLine($"[{level,-7}:{sourceName}] {data}");
}
