/*
 * Sets the mod up at load: it stores the logger, registers the skill, adds the console commands
 * and the XP ticker, then applies all Harmony patches.
 */
using System.IO;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using Jotunn.Utils;

namespace Offliner
{
    [BepInPlugin(Guid, "Offliner", Version)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.NotEnforced, VersionStrictness.None)]
    internal class Plugin : BaseUnityPlugin
    {
        public const string Guid = "raltelin.offliner";
        public const string Version = "1.0.2";

        internal static ManualLogSource Log;

        private void Awake()
        {
            // Log is set first because skill registration can log a missing-icon warning.
            Log = Logger;

            // Info.Location is the plugin assembly's path; its folder is where the icon is
            // searched for.
            OffliningSkill.Register(Path.GetDirectoryName(Info.Location));

            Jotunn.Managers.CommandManager.Instance.AddConsoleCommand(new OffliningCommand());
            Jotunn.Managers.CommandManager.Instance.AddConsoleCommand(new FindFxCommand());
            Jotunn.Managers.CommandManager.Instance.AddConsoleCommand(new TuneCommand());
            Jotunn.Managers.CommandManager.Instance.AddConsoleCommand(new DebugCommand());

            gameObject.AddComponent<SoloXpTicker>();

            new Harmony(Guid).PatchAll();
        }

    }
}
