/*
 * Prints the distinct names of MistEffect.ParticlePrefabs that contain a search text, sorted
 * alphabetically, one per console line.
 */
using System.Linq;
using Offliner.Effects;

namespace Offliner
{
    internal class FindFxCommand : CheatCommand
    {
        public override string Name => "offliner_findfx";
        public override string Help => "offliner_findfx <text> - list particle effect prefabs by name";

        protected override void RunCheat(string[] args)
        {
            // Matching ignores case and defaults to "mist"; only the first argument is used, so
            // "offliner_findfx fog smoke" searches for fog.
            var text = args.Length > 0 ? args[0].ToLowerInvariant() : "mist";
            foreach (var name in MistEffect.ParticlePrefabs()
                .Select(go => go.name)
                .Where(n => n.ToLowerInvariant().Contains(text))
                .Distinct()
                .OrderBy(n => n))
            {
                Console.instance.Print(name);
            }
        }
    }
}
