/*
 * Caches reflective access to private game members: one static skin-colour shader id, and field
 * references that read or write private fields on characters and equipment.
 */
using HarmonyLib;
using UnityEngine;

namespace Offliner
{
    internal static class Priv
    {
        /// <summary>
        /// Read once at type initialization from a static field; if the field cannot be found,
        /// GetValue on a null FieldInfo throws and the type fails to initialize.
        /// </summary>
        public static readonly int SkinColorId = (int)AccessTools.Field(typeof(VisEquipment), "s_skinColorID").GetValue(null);

        /// <summary>
        /// A FieldRef is called like a function and returns the field by reference, e.g.
        /// Priv.Head(player) yields the player's head transform.
        /// </summary>
        public static readonly AccessTools.FieldRef<Character, Transform> Head =
            AccessTools.FieldRefAccess<Character, Transform>("m_head");

        public static readonly AccessTools.FieldRef<Character, GameObject> Visual =
            AccessTools.FieldRefAccess<Character, GameObject>("m_visual");

        public static readonly AccessTools.FieldRef<Character, Animator> CharAnimator =
            AccessTools.FieldRefAccess<Character, Animator>("m_animator");

        public static readonly AccessTools.FieldRef<VisEquipment, GameObject> RightItemInstance =
            AccessTools.FieldRefAccess<VisEquipment, GameObject>("m_rightItemInstance");

        public static readonly AccessTools.FieldRef<VisEquipment, GameObject> LeftItemInstance =
            AccessTools.FieldRefAccess<VisEquipment, GameObject>("m_leftItemInstance");

        public static readonly AccessTools.FieldRef<VisEquipment, GameObject> RightBackItemInstance =
            AccessTools.FieldRefAccess<VisEquipment, GameObject>("m_rightBackItemInstance");

        public static readonly AccessTools.FieldRef<VisEquipment, GameObject> LeftBackItemInstance =
            AccessTools.FieldRefAccess<VisEquipment, GameObject>("m_leftBackItemInstance");

        public static readonly AccessTools.FieldRef<Humanoid, VisEquipment> VisEquip =
            AccessTools.FieldRefAccess<Humanoid, VisEquipment>("m_visEquipment");
    }
}
