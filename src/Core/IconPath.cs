using System.IO;

namespace Offliner.Core
{
    // Pure path logic; the sprite load itself belongs to Unity and stays in the game code.
    public static class IconPath
    {
        public const string FileName = "offlining_icon.png";

        // Null when the icon is nowhere to be found.
        public static string Find(string pluginDir)
        {
            var beside = Path.Combine(pluginDir, FileName);
            if (File.Exists(beside)) return beside;

            // The Assets subfolder is checked only when no icon sits directly beside the plugin.
            var asset = Path.Combine(pluginDir, "Assets", FileName);
            return File.Exists(asset) ? asset : null;
        }
    }
}
