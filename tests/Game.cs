using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using UnityEngine;
using Xunit;

namespace Offliner.Tests
{
    // The world with the mod loaded once, as the game loads it: Harmony's patches and the mod's statics
    // are process-wide. Everything printed is kept, so a test reads what its own commands printed.
    public sealed class Game
    {
        private readonly StringWriter _output = new StringWriter();

        public Game()
        {
            // All console output lands in one buffer for the whole test run.
            System.Console.SetOut(_output);
            World.Start();
            Chainloader.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "Offliner.dll"));
            World.SpawnPlayer();
            // This runs before devcommands, so it is refused as a cheat. The refusal is kept in
            // LoadOutput, which a test checks.
            Run("offlining 40");
            LoadOutput = _output.ToString();
            Run("devcommands");
        }

        public string LoadOutput { get; }
        public string Output => _output.ToString();
        public Player Player => Player.m_localPlayer;

        // Types the line into the console, then plays the frames; returns what was printed meanwhile.
        public string Run(string line, int frames = 2, float seconds = 0.02f)
        {
            // Remembering the buffer length lets the result hold only what this call printed.
            int mark = _output.GetStringBuilder().Length;
            Console.instance.TryRunCommand(line);
            for (int i = 0; i < frames; i++)
            {
                FrameRunner.Run(seconds);
            }
            return _output.ToString().Substring(mark);
        }

        public Transform[] Named(string name) =>
            Player.GetComponentsInChildren<Transform>(true).Where(t => t.name == name).ToArray();

        public Skills.Skill Skill(Skills.SkillType type) => Player.GetSkills().GetSkillList().Single(s => s.m_info.m_skill == type);

        /// <summary>
        /// The only skill on the player besides Run is Offlining, because its type is assigned at
        /// registration.
        /// </summary>
        public Skills.Skill Offlining => Player.GetSkills().GetSkillList().Single(s => s.m_info.m_skill != Skills.SkillType.Run);
    }

    /// <summary>
    /// Every class in the "Game" collection shares one Game, and xUnit runs that collection's tests
    /// one at a time.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<Game>
    {
    }
}
