namespace PotatoRunes;

/// <summary>
/// Saved by name in the config file, so renaming a member resets that setting.
/// </summary>
internal enum StatusNames { Hidden, Shown, Runic } // the icon names beside the minimap: hidden, the game's, or in the runic font
