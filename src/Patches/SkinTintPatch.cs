/*
 * After the game applies skin colours, blends the player's body skin toward DraugrSkin by the
 * avatar's Tint.
 */
using HarmonyLib;
using UnityEngine;

namespace Offliner.Patches
{
    [HarmonyPatch(typeof(VisEquipment), "UpdateColors")]
    internal static class SkinTintPatch
    {
        // Tunable live with `offliner_tune skin`.
        public static Color DraugrSkin = new Color(0.55f, 0.95f, 1.2f);

        private static void Postfix(VisEquipment __instance)
        {
            if (!__instance.m_isPlayer || __instance.m_bodyModel == null)
            {
                return;
            }

            var avatar = __instance.GetComponentInParent<OfflinerAvatar>();
            if (avatar == null)
            {
                return;
            }

            var t = avatar.Stage.Tint;
            // A zero tint leaves the game's colour untouched.
            if (t <= 0f) return;

            var mat = __instance.m_bodyModel.materials[0];
            // Color.Lerp clamps t to 0..1; with t 0.5, a white skin becomes (0.775, 0.975, 1.1).
            mat.SetColor(Priv.SkinColorId, Color.Lerp(mat.GetColor(Priv.SkinColorId), DraugrSkin, t));
        }
    }
}
