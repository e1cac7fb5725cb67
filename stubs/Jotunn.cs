// Stand-in for Jotunn, the Valheim modding library: a small working replacement with the members that
// Offliner calls. Commands go into the game console; custom skills become known to every player's Skills.
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx.Logging;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
        internal static readonly ManualLogSource Log = new ManualLogSource("Jotunn");
    }
}

namespace Jotunn.Configs
{
    public class SkillConfig
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public float IncreaseStep { get; set; } = 1f;
        public Sprite Icon { get; set; }
    }
}

namespace Jotunn.Entities
{
    public abstract class ConsoleCommand
    {
        public abstract string Name { get; }
        public abstract string Help { get; }
        public virtual bool IsCheat => false;
        public abstract void Run(string[] args);
    }
}

namespace Jotunn.Managers
{
    public class CommandManager
    {
        public static CommandManager Instance { get; } = new CommandManager();

        public void AddConsoleCommand(ConsoleCommand command)
        {
            global::Console.AddCommand(command.Name, command.IsCheat, command.Run);
            Main.Log.LogInfo("Added console command " + command.Name);
        }
    }

    public class SkillManager
    {
        private static readonly Dictionary<Skills.SkillType, Skills.SkillDef> s_skills = new Dictionary<Skills.SkillType, Skills.SkillDef>();

        public static SkillManager Instance { get; } = new SkillManager();

        // The skill's type is a hash of its identifier, the same on every run.
        public Skills.SkillType AddSkill(SkillConfig config)
        {
            if (s_skills.Count == 0)
            {
                new Harmony(Main.ModGuid).Patch(AccessTools.Method(typeof(Skills), "GetSkillDef"),
                    postfix: new HarmonyMethod(typeof(SkillManager), nameof(GetSkillDefPostfix)));
            }
            int hash = 5381;
            foreach (char c in config.Identifier)
            {
                hash = unchecked(hash * 33) ^ c;
            }
            var type = (Skills.SkillType)hash;
            s_skills[type] = new Skills.SkillDef
            {
                m_skill = type, m_description = config.Description, m_increaseStep = config.IncreaseStep, m_icon = config.Icon,
            };
            Main.Log.LogInfo($"Added skill {config.Name} ({config.Identifier}), icon {(config.Icon != null ? config.Icon.name : "none")}");
            return type;
        }

        private static void GetSkillDefPostfix(Skills.SkillType type, ref Skills.SkillDef __result)
        {
            if (__result == null)
            {
                s_skills.TryGetValue(type, out __result);
            }
        }
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { NotEnforced, VersionCheckOnly, EveryoneMustHaveMod }

    public enum VersionStrictness { None, Major, Minor, Patch }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness versionStrictness)
        {
            EnforceModOnClients = enforceModOnClients;
            VersionStrictness = versionStrictness;
        }

        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness VersionStrictness { get; }
    }

    public static class AssetUtils
    {
        private static readonly byte[] s_pngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        // A sprite named after the file when it holds a PNG image, else null.
        public static Sprite LoadSpriteFromFile(string spritePath)
        {
            if (!File.Exists(spritePath))
            {
                return null;
            }
            // Only the PNG signature is checked, and the sprite carries no image. Jotunn decodes
            // the file into a texture for the sprite, and JPG files load there as well.
            var bytes = File.ReadAllBytes(spritePath);
            if (bytes.Length < s_pngSignature.Length || !bytes.AsSpan(0, s_pngSignature.Length).SequenceEqual(s_pngSignature))
            {
                return null;
            }
            return new Sprite { name = Path.GetFileNameWithoutExtension(spritePath) };
        }
    }
}
