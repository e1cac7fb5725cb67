/*
 * Looks up the draugr prefab by PrefabName through ZNetScene on every access and derives its idle
 * sound and Visual child from it, returning null at the first missing step. Warnings share one key
 * set, so each key logs once per session however often a getter fails.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Offliner.Effects
{
    // Nulls propagate and each missing piece logs once, so a renamed prefab
    // degrades to "no effect" instead of killing the plugin.
    internal static class DraugrAssets
    {
        /// <summary>
        /// Public and mutable; getters read it on each access, but a key already warned about stays
        /// silent after a change.
        /// </summary>
        public static string PrefabName = "Draugr";

        private static readonly HashSet<string> Warned = new HashSet<string>();

        public static GameObject Prefab
        {
            get
            {
                // Before ZNetScene exists this returns null silently, so early calls neither warn
                // nor use up the warning key.
                if (ZNetScene.instance == null) return null;
                var prefab = ZNetScene.instance.GetPrefab(PrefabName);
                if (prefab == null)
                {
                    WarnOnce("prefab", $"Prefab '{PrefabName}' not found; draugr effects disabled.");
                }

                return prefab;
            }
        }

        public static EffectList IdleSound
        {
            get
            {
                var prefab = Prefab;
                if (prefab == null) return null;

                var ai = prefab.GetComponent<BaseAI>();
                if (ai == null || ai.m_idleSound == null || ai.m_idleSound.m_effectPrefabs.Length == 0)
                {
                    WarnOnce("idle", $"'{PrefabName}' has no idle sound; groans disabled.");
                    return null;
                }

                return ai.m_idleSound;
            }
        }

        public static GameObject Visual
        {
            get
            {
                var prefab = Prefab;
                var visual = prefab != null ? prefab.transform.Find("Visual") : null;
                // A missing prefab gives no warning here because the Prefab getter has already
                // logged it.
                if (prefab != null && visual == null)
                {
                    WarnOnce("visual", $"'{PrefabName}' has no visual; draugr form disabled.");
                }

                return visual != null ? visual.gameObject : null;
            }
        }

        public static void InfoOnce(string key, string message)
        {
            // The info: prefix keeps info keys apart from warning keys, so InfoOnce("idle") and
            // WarnOnce("idle") each log once.
            if (Warned.Add("info:" + key)) Plugin.Log.LogInfo(message);
        }

        public static void WarnOnce(string key, string message)
        {
            if (Warned.Add(key)) Plugin.Log.LogWarning(message);
        }
    }
}
