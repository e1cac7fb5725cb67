/*
 * Console tweaks for the draugr skin colour and head glow settings. A subcommand name plus exactly
 * three floats writes the matching static fields. Every accepted call, including a bare one, ends
 * by printing the current values.
 */
using Offliner.Effects;
using UnityEngine;

namespace Offliner
{
    // Takes effect without restart: the skin patch and head glow both read static fields.
    internal class TuneCommand : CheatCommand
    {
        public override string Name => "offliner_tune";
        public override string Help => "offliner_tune [skin r g b | glow r g b | glowlight range intensity up]";

        protected override void RunCheat(string[] args)
        {
            // A subcommand with an unparsable float falls through to the later branches and ends
            // in the help text.
            if (args.Length == 4 && args[0] == "skin" && TryFloats(args, out var s))
            {
                // SkinTintPatch reads DraugrSkin on its next colour update, so only the field
                // changes here.
                Patches.SkinTintPatch.DraugrSkin = new Color(s[0], s[1], s[2]);
            }
            else if (args.Length == 4 && args[0] == "glow" && TryFloats(args, out var g))
            {
                HeadGlow.Color = new Color(g[0], g[1], g[2]);
                HeadGlow.Version++;
            }
            else if (args.Length == 4 && args[0] == "glowlight" && TryFloats(args, out var l))
            {
                HeadGlow.Range = l[0];
                HeadGlow.Intensity = l[1];
                HeadGlow.UpOffset = l[2];
                HeadGlow.Version++;
            }
            else if (args.Length != 0)
            {
                Console.instance.Print(Help);
                return;
            }

            var skin = Patches.SkinTintPatch.DraugrSkin;
            var glow = HeadGlow.Color;
            // Invariant formatting prints dots as decimal separators, matching the invariant
            // parsing in TryFloats.
            Console.instance.Print(string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "skin {0:F2} {1:F2} {2:F2} | glow {3:F2} {4:F2} {5:F2} | glowlight {6:F2} {7:F2} {8:F2}",
                skin.r, skin.g, skin.b, glow.r, glow.g, glow.b,
                HeadGlow.Range, HeadGlow.Intensity, HeadGlow.UpOffset));
        }

        /// <summary>
        /// Parses every argument after the subcommand, e.g. "glow 1 0.5 0" gives [1, 0.5, 0], and
        /// stops at the first one that fails.
        /// </summary>
        private static bool TryFloats(string[] args, out float[] values)
        {
            values = new float[args.Length - 1];
            for (int i = 1; i < args.Length; i++)
            {
                if (!float.TryParse(args[i], System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out values[i - 1]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
