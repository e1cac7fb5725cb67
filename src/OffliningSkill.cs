/*
 * Registers the Offlining skill with Jotunn and keeps the SkillType it returns, which the patches,
 * ticker and commands compare against. Register must run before any lookup, because Find matches
 * entries against Type.
 */
using Jotunn.Configs;
using Jotunn.Managers;
using Jotunn.Utils;
using Offliner.Core;
using UnityEngine;

namespace Offliner
{
    internal static class OffliningSkill
    {
        public const string Identifier = "raltelin.offliner.offlining";

        public static Skills.SkillType Type { get; private set; }

        public static void Register(string pluginDir)
        {
            var config = new SkillConfig
            {
                Identifier = Identifier,
                Name = "Offlining",
                Description = "Time spent alone on the server. Nobody knows what it's doing to you.",
                IncreaseStep = XpTuning.XpPerTick,
                Icon = LoadIcon(pluginDir),
            };
            Type = SkillManager.Instance.AddSkill(config);
        }

        private static Sprite LoadIcon(string pluginDir)
        {
            // IconPath checks beside the DLL, then in an Assets subfolder; if neither holds the
            // file, the skill registers without an icon.
            var path = IconPath.Find(pluginDir);
            if (path == null)
            {
                Plugin.Log.LogWarning($"Offlining icon '{IconPath.FileName}' not found next to the mod; the skill has no icon.");
                return null;
            }

            return AssetUtils.LoadSpriteFromFile(path);
        }

        /// <summary>
        /// Linear scan of the player's skills; returns null when the player has not gained this
        /// skill yet.
        /// </summary>
        public static Skills.Skill Find(Player player)
        {
            foreach (var skill in player.GetSkills().GetSkillList())
            {
                if (skill.m_info.m_skill == Type) return skill;
            }

            return null;
        }

        public static float EffectiveLevel(Player player)
        {
            var skill = Find(player);
            // Adds progress toward the next level: level 3 with accumulator 4 gives 3 +
            // 4/(4^1.5*0.5+0.5) = 3 + 4/4.5 ≈ 3.89.
            return skill == null ? 0f : XpTuning.EffectiveLevel(skill.m_level, skill.m_accumulator);
        }
    }
}
