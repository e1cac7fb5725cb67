/*
 * Attaches the avatar and effect components to every Player on Awake, local or remote, so each
 * client can show effects from the synced level.
 */
using HarmonyLib;
using Offliner.Effects;

namespace Offliner.Patches
{
    [HarmonyPatch(typeof(Player), "Awake")]
    internal static class PlayerAwakePatch
    {
        private static void Postfix(Player __instance)
        {
            __instance.gameObject.AddComponent<OfflinerAvatar>();
            __instance.gameObject.AddComponent<GroanEffect>();
            __instance.gameObject.AddComponent<MistEffect>();
            __instance.gameObject.AddComponent<HeadGlow>();
            __instance.gameObject.AddComponent<DraugrForm>();
        }
    }
}
