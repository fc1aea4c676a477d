/*
 * A BepInEx plugin registers three settings and adds a Harmony postfix to Hud.UpdateCrosshair that
 * puts TextMeshPro rich-text tags in front of the hover-name text. These tags make the text draw
 * in the font of the game's "sign" prefab. The first time the postfix runs in a scene, it reads
 * that font from the prefab, registers it with TextMeshPro and picks an outline material that
 * shares its atlas. The tag string is cached and rebuilt only when the size, bold or material
 * changes. A missing font or any exception sets a static flag, and after that the postfix does
 * nothing.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace PotatoRunes.Legacy
{
    [BepInPlugin(Id, "Potato Runes", Version)]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Id = "potato.runes";
        public const string Version = "1.0.1";

        /// <summary>
        /// These are shared with HoverFont. Awake binds them before it applies the patch, so the
        /// postfix never reads them before they are set.
        /// </summary>
        internal static ManualLogSource Log;
        internal static ConfigEntry<bool> Enabled;
        internal static ConfigEntry<bool> Bold;
        internal static ConfigEntry<float> TextSize;
        private Harmony harmony;

        private void Awake()
        {
            Log = Logger;

            Enabled = Config.Bind("1 - Font", "Runic hover text", true,
                "Draw the text that shows when you look at something in the font the game uses on signs.");
            // Tag turns this value into a percent, so 1.15 becomes "<size=115%>".
            TextSize = Config.Bind("1 - Font", "Text size", 1.15f, new ConfigDescription(
                "Size of the hover text compared with the game's own. Raise it if the runic letters are hard to read.",
                new AcceptableValueRange<float>(0.8f, 1.6f)));
            Bold = Config.Bind("1 - Font", "Bold", false, "Draw the runic hover text thicker.");

            harmony = new Harmony(Id);
            try
            {
                // Only the patch in HoverFont is applied. If it fails, the error is logged and the
                // plugin stays loaded with the hover text left as the game draws it.
                harmony.CreateClassProcessor(typeof(HoverFont)).Patch();
            }
            catch (Exception ex)
            {
                Log.LogError("Runic hover text is disabled: " + ex.GetBaseException().Message);
            }
        }

        private void OnDestroy()
        {
            // Removes every patch made under this plugin's Id.
            harmony?.UnpatchSelf();
        }
    }

    [HarmonyPatch(typeof(Hud), "UpdateCrosshair")]
    internal static class HoverFont
    {
        /// <summary>
        /// Once set, nothing resets this, so one failure turns the postfix off for good.
        /// </summary>
        private static bool failed;
        private static bool sameFont;

        // The font the game's signs are made of, its material, and the tag to wrap the
        // hover text in.
        private static TMP_FontAsset signFont;
        private static Material signMaterial;
        private static string tag;
        /// <summary>
        /// Holds the settings key that the cached tag was built from.
        /// </summary>
        private static string tagFor;

        /// <summary>
        /// A very low priority makes this postfix run after postfixes with higher priority, so it
        /// adds its prefix to any text they have already changed.
        /// </summary>
        [HarmonyPriority(Priority.VeryLow)]
        private static void Postfix(Hud __instance)
        {
            if (failed || !Plugin.Enabled.Value) { return; }
            try
            {
                Apply(__instance);
            }
            catch (Exception ex)
            {
                Plugin.Log.LogError("Runic hover text is disabled: " + ex.GetBaseException().Message);
                failed = true;
            }
        }

        private static void Apply(Hud hud)
        {
            TextMeshProUGUI name = hud.m_hoverName;
            // The prefab lookup in FindSignFont needs ZNetScene, so the postfix waits until it
            // exists.
            if (!name || !ZNetScene.instance) { return; }

            if (!signFont)
            {
                if (!FindSignFont())
                {
                    failed = true;
                    return;
                }
                // This is checked once, when the font is first found. If the fonts match, every
                // later call returns early.
                sameFont = signFont == name.font;
                if (sameFont) { Plugin.Log.LogInfo("The hover text already uses the sign's font (" + signFont.name + "), so nothing changes."); }
            }
            if (sameFont) { return; }

            string text = name.text;
            if (string.IsNullOrEmpty(text)) { return; }

            string prefix = Tag();
            // The text can keep its prefix from an earlier frame, and this check stops the same
            // prefix from being added again.
            if (text.StartsWith(prefix, StringComparison.Ordinal)) { return; }
            name.text = prefix + text;
        }

        // The <font> tag (with the sign's material where it fits the font's atlas), a <size>
        // and, if asked for, <b>, put in front of each hover text.
        private static string Tag()
        {
            // For example, 1.15 × 100 = 115.
            int size = Mathf.RoundToInt(Plugin.TextSize.Value * 100f);
            bool bold = Plugin.Bold.Value;
            // A material whose texture is not this font's atlas is left out, and the tag then has
            // no material attribute.
            Material material = signMaterial && signFont.atlasTexture && signMaterial.mainTexture == signFont.atlasTexture
                ? signMaterial : null;
            // For example, size 115, not bold and no material gives the key "115|False|0".
            string key = size + "|" + bold + "|" + (material ? material.GetInstanceID() : 0);
            if (tag != null && key == tagFor) { return tag; }

            string materialAttribute = "";
            if (material)
            {
                // Register the material under the hash of a name of our own, so the tag can name it.
                string name = "PotatoRunes" + material.GetInstanceID();
                // TextMeshPro finds a material="…" tag by the hash of its name, so registering the
                // material under this hash lets the tag find it.
                int hash = TMP_TextUtilities.GetHashCode(name);
                if (!MaterialReferenceManager.TryGetMaterial(hash, out _))
                {
                    MaterialReferenceManager.AddFontMaterial(hash, material);
                }
                materialAttribute = " material=\"" + name + "\"";
            }

            // For example: <font="F" material="PotatoRunes123"><size=115%><b>. No closing tags are
            // added, so the opening tags apply to the whole hover text.
            tag = "<font=\"" + signFont.name + "\"" + materialAttribute + "><size=" + size + "%>"
                + (bold ? "<b>" : "");
            tagFor = key;
            return tag;
        }

        // The font the game's own sign uses, with a material of its atlas (an outline one
        // where there is one).
        private static bool FindSignFont()
        {
            GameObject prefab = ZNetScene.instance.GetPrefab("sign");
            Sign sign = prefab ? prefab.GetComponent<Sign>() : null;
            // If the prefab, its Sign component, its text widget or its font is missing, the
            // caller marks the patch as failed.
            if (!sign || !sign.m_textWidget || !sign.m_textWidget.font)
            {
                Plugin.Log.LogWarning("Couldn't find the game's sign or its font, so the hover text keeps the game's own.");
                return false;
            }
            signFont = sign.m_textWidget.font;

            // Register the font asset under its hash unless it already is.
            if (!MaterialReferenceManager.TryGetFontAsset(signFont.hashCode, out _))
            {
                // If registering fails, only a warning is logged. The font can still be found
                // through the request handler below.
                try { MaterialReferenceManager.AddFontAsset(signFont); }
                catch (Exception ex) { Plugin.Log.LogWarning("Registering the sign's font: " + ex.GetBaseException().Message); }
            }

            // Answer requests for a font by this font's name with the sign's font asset.
            TMP_Text.OnFontAssetRequest += (hash, name) => name == signFont.name ? signFont : null;

            // Searches every loaded material for ones drawn from the same texture as the font's
            // default material.
            List<Material> materials = Resources.FindObjectsOfTypeAll<Material>()
                .Where(m => m && m.mainTexture == signFont.material.mainTexture).ToList();
            // An exact "<font> - Outline" name is preferred, then any name containing "Outline" in
            // any case. If neither is found, the result is null and Tag uses the font's own
            // material.
            Material material = materials.FirstOrDefault(m => m.name == signFont.name + " - Outline")
                ?? materials.FirstOrDefault(m => m.name.IndexOf("Outline", StringComparison.OrdinalIgnoreCase) >= 0);
            signMaterial = material;

            Plugin.Log.LogInfo("Hover text font: " + signFont.name + ", look: "
                + (signMaterial ? signMaterial.name : signFont.material.name) + ".");
            return true;
        }
    }
}
