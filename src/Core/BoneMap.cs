using System.Collections.Generic;

namespace Offliner.Core
{
    public static class BoneMap
    {
        // Creatures share the prefix of the skeleton and diverge near the
        // extremities, so a missing bone is often one ancestor away.
        private static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>
        {
            { "Spine0", "Spine" },
            { "LeftHip", "Hips" },
            { "RightHip", "Hips" },
        };

        /// <summary>
        /// Walks from the bone toward the root and returns the first name, or its alias, that the
        /// player skeleton has. Returns null if none match.
        /// </summary>
        public static string Resolve(IEnumerable<string> chainToRoot, ISet<string> playerBones)
        {
            foreach (var name in chainToRoot)
            {
                if (playerBones.Contains(name)) return name;
                if (Aliases.TryGetValue(name, out var alias) && playerBones.Contains(alias)) return alias;
            }

            return null;
        }
    }
}
