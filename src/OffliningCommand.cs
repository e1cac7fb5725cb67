/*
 * Sets the local player's Offlining skill to an exact level, adding the skill first if it is
 * missing.
 */
using System.Globalization;
using Offliner.Core;
using UnityEngine;

namespace Offliner
{
    internal class OffliningCommand : CheatCommand
    {
        public override string Name => "offlining";
        public override string Help => "offlining <0-100> - set your Offlining level (testing)";

        protected override void RunCheat(string[] args)
        {
            // Invariant culture makes "12.5" parse the same on every locale.
            if (Player.m_localPlayer == null || args.Length != 1 ||
                !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var level))
            {
                Console.instance.Print(Help);
                return;
            }

            level = Mathf.Clamp(level, 0f, XpTuning.MaxLevel);

            var skills = Player.m_localPlayer.GetSkills();
            if (OffliningSkill.Find(Player.m_localPlayer) == null)
            {
                // A zero-factor raise is relied on to add the skill to the player's list, since
                // the next Find's result is used directly.
                skills.RaiseSkill(OffliningSkill.Type, 0f);
            }

            var skill = OffliningSkill.Find(Player.m_localPlayer);
            skill.m_level = level;
            // Zeroing the accumulator makes EffectiveLevel read the level exactly, e.g. 42.0.
            skill.m_accumulator = 0f;
            Console.instance.Print($"Offlining set to {level}");
        }
    }
}
