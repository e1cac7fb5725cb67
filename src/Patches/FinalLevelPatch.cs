/*
 * Overrides the game's next-level requirement for the Offlining skill only, so that the final
 * level costs a flat 6300.
 */
using HarmonyLib;
using Offliner.Core;

namespace Offliner.Patches
{
    // Replaces the game's requirement curve for this skill with XpTuning's.
    [HarmonyPatch(typeof(Skills.Skill), "GetNextLevelRequirement")]
    internal static class FinalLevelPatch
    {
        private static void Postfix(Skills.Skill __instance, ref float __result)
        {
            // Other skills keep the game's result; the m_info check skips skills without info.
            if (__instance.m_info != null && __instance.m_info.m_skill == OffliningSkill.Type)
            {
                __result = XpTuning.NextLevelRequirement(__instance.m_level);
            }
        }
    }
}
