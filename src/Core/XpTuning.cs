using System;

namespace Offliner.Core
{
    public static class XpTuning
    {
        public const float XpPerTick = 15f;
        public const float TickSeconds = 60f;
        public const float MaxLevel = 100f;

        // The level plus the fraction of the way to the next one, clamped to 0..1.
        // Max level reads as full.
        public static float EffectiveLevel(float level, float accumulator)
        {
            if (level >= MaxLevel) return MaxLevel;
            // Example: at level 3 the requirement is 4^1.5 * 0.5 + 0.5 = 4.5, so an accumulator of
            // 2.25 gives 3.5.
            var fraction = accumulator / NextLevelRequirement(level);
            if (fraction < 0f) fraction = 0f;
            if (fraction > 1f) fraction = 1f;
            return level + fraction;
        }

        /// <summary>
        /// 6300 XP at 15 per tick is 420 ticks of 60 s, which is 420 minutes.
        /// </summary>
        public const float FinalLevelMinutes = 420f;

        // Game's curve: floor(level + 1)^1.5 * 0.5 + 0.5, a flat 6300 for the final level.
        public static float NextLevelRequirement(float level)
        {
            var next = (float)Math.Floor(level + 1f);
            // From level 99 upward, floor(level + 1) reaches 100, so only the final level costs
            // the flat 6300.
            return next >= MaxLevel
                ? 6300f
                : (float)Math.Pow(next, 1.5) * 0.5f + 0.5f;
        }

        // Ticks needed to go from 0 to `targetLevel`, simulating the game's
        // per-level truncation.
        public static int TicksToReach(float targetLevel)
        {
            float level = 0f;
            float accumulated = 0f;
            int ticks = 0;

            while (level < targetLevel && level < MaxLevel)
            {
                accumulated += XpPerTick;
                ticks++;
                var required = NextLevelRequirement(level);
                if (accumulated >= required)
                {
                    level = Math.Min(level + 1f, MaxLevel);
                    // Overflow past the requirement is dropped, not carried into the next level.
                    accumulated = 0f;
                }
            }

            return ticks;
        }
    }
}
