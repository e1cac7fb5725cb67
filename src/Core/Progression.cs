/*
 * Maps a numeric level to a Stage describing which effects apply at that level, using fixed
 * thresholds at 30, 45, 65, 75 and 100. For() builds the Stage, and TintFor() gives its tint,
 * which ramps linearly across the range. NextGroanDelaySeconds turns a groan rate and a random
 * number in [0, 1) into the seconds until the next groan.
 */
namespace Offliner.Core
{
    // Everything an Offliner looks and sounds like at a given level. Pure data lives here;
    // anything that touches Unity lives in Effects.
    public readonly struct Stage
    {
        public Stage(float tint, GroanRate groans, bool eyes, bool mist, bool draugr)
        {
            Tint = tint;
            Groans = groans;
            Eyes = eyes;
            Mist = mist;
            Draugr = draugr;
        }

        public float Tint { get; }
        public GroanRate Groans { get; }
        public bool Eyes { get; }
        public bool Mist { get; }
        public bool Draugr { get; }
    }

    public static class Progression
    {
        public const float EffectsStart = 30f;
        public const float FrequentGroansAt = 45f;
        public const float EyesAt = 65f;
        public const float MistAt = 75f;
        public const float DraugrAt = 100f;

        public static Stage For(float level)
        {
            // NaN fails every comparison, so it is rejected explicitly. The default Stage has tint
            // 0, every flag false, and Groans None, because None is the enum's first member.
            if (float.IsNaN(level) || level < EffectsStart) return default;
            return new Stage(
                TintFor(level),
                level >= FrequentGroansAt ? GroanRate.Frequent : GroanRate.Occasional,
                level >= EyesAt,
                level >= MistAt,
                level >= DraugrAt
            );
        }

        public static float TintFor(float level)
        {
            if (float.IsNaN(level) || level <= EffectsStart) return 0f;
            // Level 65 gives (65 - 30) / 70 = 0.5. Only the top needs clamping, because any level
            // at or below 30 has already returned 0.
            var t = (level - EffectsStart) / (DraugrAt - EffectsStart);
            return t > 1f ? 1f : t;
        }

        // Occasional groans land every 5-10 minutes; frequent groans every 1-3.
        public static float NextGroanDelaySeconds(GroanRate rate, float random01)
        {
            switch (rate)
            {
                case GroanRate.Occasional: return 300f + 300f * random01;
                case GroanRate.Frequent: return 60f + 120f * random01;
                // None, or any unlisted value, yields infinity, so a countdown on it never reaches
                // zero.
                default: return float.PositiveInfinity;
            }
        }
    }
}
