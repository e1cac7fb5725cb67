using UnityEngine;

namespace Offliner
{
    internal static class LevelSync
    {
        public const string ZdoKey = "Offliner_Level";

        // 0 when no avatar has reported in, which maps to no effects anywhere.
        public static float Read(ZNetView nview)
        {
            if (nview == null || !nview.IsValid()) return 0f;
            return nview.GetZDO().GetFloat(ZdoKey, 0f);
        }

        public static void Write(ZNetView nview, float level)
        {
            // Only the ZDO owner writes. Every other instance just reads.
            if (nview == null || !nview.IsValid() || !nview.IsOwner()) return;

            // ZDOs persist to disk; skip the write when the level has not moved.
            var zdo = nview.GetZDO();
            // The 0.01 threshold also stops small changes in the fraction from causing a write on
            // every frame.
            if (Mathf.Abs(zdo.GetFloat(ZdoKey, 0f) - level) > 0.01f)
            {
                zdo.Set(ZdoKey, level);
            }
        }
    }
}
