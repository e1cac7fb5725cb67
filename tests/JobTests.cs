/*
 * Tests of the loaded mod, driven through the console: each test types commands with Game.Run,
 * plays frames, then checks what was printed and what changed on the local player, its ZDO,
 * skills, renderers and the objects the mod hangs under it. They all share the one Game fixture,
 * so the world, the Harmony patches and the mod's state carry over between tests; each test sets
 * the Offlining level it needs, and several put back what they change.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace Offliner.Tests
{
    /// <summary>
    /// xUnit hands every class in the "Game" collection the same Game and runs them one at a time,
    /// which matters because they all share one player.
    /// </summary>
    [Collection("Game")]
    public class JobTests
    {
        private static readonly int SkinColor = Shader.PropertyToID("_SkinColor");
        private readonly Game _game;

        public JobTests(Game game)
        {
            _game = game;
        }

        private ZDO Zdo => _game.Player.GetComponent<ZNetView>().GetZDO();
        private VisEquipment Equipment => _game.Player.GetComponent<VisEquipment>();
        private Color Skin => Equipment.m_bodyModel.sharedMaterial.GetColor(SkinColor);

        [Fact]
        public void LoadRegistersSkillCommandsAndPatches()
        {
            Assert.Contains("Loading [Offliner 1.0.2]", _game.LoadOutput);
            Assert.Contains("Added skill Offlining (raltelin.offliner.offlining), icon offlining_icon", _game.LoadOutput);
            Assert.DoesNotContain("[Warning", _game.LoadOutput);
            foreach (var command in new[] { "offlining", "offliner_findfx", "offliner_tune", "offliner_debug" })
            {
                Assert.Contains("Added console command " + command, _game.LoadOutput);
            }
            // Only patches that list the owner id "raltelin.offliner" count; sorting by name makes
            // the check independent of enumeration order, and Equal requires exactly these three.
            var patched = Harmony.GetAllPatchedMethods()
                .Where(m => Harmony.GetPatchInfo(m).Owners.Contains("raltelin.offliner"))
                .Select(m => m.DeclaringType.Name + "." + m.Name);
            Assert.Equal(new[] { "Player.Awake", "Skill.GetNextLevelRequirement", "VisEquipment.UpdateColors" }, patched.OrderBy(n => n));
        }

        [Fact]
        public void LevelGoesThroughTheZdo()
        {
            _game.Run("offlining 40");
            Assert.Equal(40f, Zdo.GetFloat("Offliner_Level"));

            // A player that this machine does not own shows the level its ZDO holds.
            long owner = Zdo.m_owner;
            // A different owner id makes the player look remote, so the report must show the 80
            // written straight into the ZDO, not the skill's 40.
            Zdo.m_owner = owner + 1;
            Zdo.Set("Offliner_Level", 80f);
            try
            {
                _game.Run("");
                // Tint rises linearly from 0 at level 30 to 1 at 100, so (80 - 30) / 70 = 0.71; 80
                // passes 65 and 75 but not 100, which gives eyes and mist without the form.
                Assert.StartsWith("level 80.00 | tint 0.71 groans Frequent eyes True mist True draugr False", _game.Run("offliner_debug"));
            }
            finally
            {
                Zdo.m_owner = owner;
            }
        }

        [Fact]
        public void OffliningSetsTheLevel()
        {
            // The fixture's first 'offlining 40' ran before devcommands, so the refusal sits in
            // LoadOutput; every later Run comes after devcommands.
            Assert.Contains("'offlining' is a cheat: type devcommands first", _game.LoadOutput);
            Assert.Contains("Offlining set to 40", _game.Run("offlining 40"));
            Assert.Equal(40f, _game.Offlining.m_level);
            string help = "offlining <0-100> - set your Offlining level (testing)";
            Assert.Contains(help, _game.Run("offlining abc"));
            Assert.Contains(help, _game.Run("offlining"));
            Assert.Contains("Offlining set to 100", _game.Run("offlining 140"));
            Assert.Equal(100f, _game.Offlining.m_level);
        }

        [Fact]
        public void DebugWritesTheReport()
        {
            _game.Run("offlining 40");
            string printed = _game.Run("offliner_debug");
            string path = Path.Combine(AppContext.BaseDirectory, "BepInEx", "offliner_debug.txt");
            Assert.StartsWith("level 40.00 | tint 0.14 groans Occasional eyes False mist False draugr False", printed);
            Assert.Contains("Details written to " + path, printed);
            Assert.Equal(printed.Split('\n')[0], File.ReadLines(path).First());
        }

        [Fact]
        public void SoloPlayRaisesTheSkillEveryMinute()
        {
            var net = ZNet.instance;
            _game.Run("offlining 40", frames: 120, seconds: 1f);
            // 120 frames of one second are two minutes alone as a client, and they leave 30 in the
            // accumulator.
            Assert.Equal(30f, _game.Offlining.m_accumulator);

            // Setting the level again clears the accumulator, and the final check of 0 depends on
            // that; two minutes as the server and two more beside a second player must add
            // nothing.
            _game.Run("offlining 40");
            net.m_isServer = true;
            _game.Run("", frames: 120, seconds: 1f);
            net.m_isServer = false;
            net.m_players.Add(new ZNet.PlayerInfo { m_name = "Friend" });
            _game.Run("", frames: 120, seconds: 1f);
            net.m_players.RemoveAt(1);
            Assert.Equal(0f, _game.Offlining.m_accumulator);
        }

        [Fact]
        public void FinalLevelTakesTheModsRequirement()
        {
            var skills = _game.Player.GetSkills();
            _game.Run("offlining 99");
            // The raise brings the accumulator to 615, far below the mod's 6300 needed at level
            // 99, so Offlining stays at 99.
            _game.Offlining.m_accumulator = 600f;
            skills.RaiseSkill(_game.Offlining.m_info.m_skill, 1f);
            Assert.Equal(99f, _game.Offlining.m_level);
            Assert.Equal(615f, _game.Offlining.m_accumulator);

            skills.RaiseSkill(Skills.SkillType.Run, 0f);
            var run = _game.Skill(Skills.SkillType.Run);
            run.m_level = 99f;
            run.m_accumulator = 600f;
            // Run keeps the game's own requirement, so the same 600 plus a raise takes it to 100.
            skills.RaiseSkill(Skills.SkillType.Run, 1f);
            Assert.Equal(100f, run.m_level);
        }

        [Fact]
        public void SkinIsTintedTowardTheDraugr()
        {
            _game.Run("offlining 20");
            Assert.Equal(new Color(0.8f, 0.6f, 0.5f), Skin);
            _game.Run("offlining 65");
            // At 65 the tint is 0.5, halfway from the prefab skin to the target 0.55 0.95 1.2 that
            // TuneChangesTintAndGlowLive restores: r = 0.8 + 0.5 × (0.55 - 0.8) = 0.675, and
            // likewise g is 0.775 and b is 0.85.
            Assert.Equal(0.675f, Skin.r, 3);
            Assert.Equal(0.775f, Skin.g, 3);
            Assert.Equal(0.85f, Skin.b, 3);
        }

        [Fact]
        public void GroansFromThirty()
        {
            int Groans() => _game.Named("sfx_draugr_idle(Clone)").Length;
            int before = Groans();
            _game.Run("offlining 20", frames: 600, seconds: 1f);
            Assert.Equal(before, Groans());
            // Ten minutes at level 40 outlast the longest occasional delay of 600 seconds, so at
            // least one groan must play.
            _game.Run("offlining 40", frames: 600, seconds: 1f);
            Assert.True(Groans() > before);
        }

        [Fact]
        public void HeadGlowsFromSixtyFiveUntilTheDraugr()
        {
            _game.Run("offlining 70");
            var glow = Assert.Single(_game.Named("Offliner_HeadGlow"));
            Assert.Equal("Head", glow.parent.name);
            var light = glow.GetComponent<Light>();
            Assert.Equal((LightType.Point, 0.6f, 3f), (light.type, light.range, light.intensity));
            // 0.1 along the tilted player's up.
            var offset = glow.position - glow.parent.position;
            // The player is tilted 20 degrees about z, so 0.1 along its up gives x = -0.1 sin 20°
            // = -0.0342 and y = 0.1 cos 20° = 0.0940.
            Assert.Equal(-0.0342f, offset.x, 4);
            Assert.Equal(0.0940f, offset.y, 4);

            _game.Run("offlining 50");
            Assert.Empty(_game.Named("Offliner_HeadGlow"));
            _game.Run("offlining 100");
            Assert.Empty(_game.Named("Offliner_HeadGlow"));
        }

        [Fact]
        public void TuneChangesTintAndGlowLive()
        {
            string help = "offliner_tune [skin r g b | glow r g b | glowlight range intensity up]";
            try
            {
                _game.Run("offlining 100");
                Assert.Contains("skin 0.00 0.10 0.20 |", _game.Run("offliner_tune skin 0 0.1 0.2"));
                Assert.Equal("RGBA(0.000, 0.100, 0.200, 1.000)", Skin.ToString());

                _game.Run("offlining 70");
                _game.Run("offliner_tune glow 1 0 0");
                // The third glowlight value is the up offset, 0.1 by default in
                // HeadGlowsFromSixtyFiveUntilTheDraugr; the new range and intensity reach the
                // existing light at once.
                Assert.Contains("glowlight 1.00 2.00 0.20", _game.Run("offliner_tune glowlight 1 2 0.2"));
                var light = Assert.Single(_game.Named("Offliner_HeadGlow")).GetComponent<Light>();
                Assert.Equal((new Color(1f, 0f, 0f), 1f, 2f), (light.color, light.range, light.intensity));

                Assert.Contains(help, _game.Run("offliner_tune skin a b c"));
                Assert.Contains(help, _game.Run("offliner_tune x"));
            }
            finally
            {
                // These are set back even if an assertion fails, because other tests' numbers
                // assume them: light range 0.6, intensity 3, offset 0.1 and the skin target.
                _game.Run("offliner_tune skin 0.55 0.95 1.2");
                _game.Run("offliner_tune glow 0.45 1 0.35");
                _game.Run("offliner_tune glowlight 0.6 3 0.1");
            }
        }

        [Fact]
        public void MistAuraFromSeventyFive()
        {
            _game.Run("offlining 75");
            var auras = _game.Player.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("Offliner_Aura_")).ToArray();
            Assert.Equal(3, auras.Length);
            var eyes = Assert.Single(_game.Named("Offliner_Aura_eye_glow"));
            Assert.Equal(("Head", "(0.000, 0.050, 0.100)"), (eyes.parent.name, eyes.localPosition.ToString("F3")));
            var mist = Assert.Single(_game.Named("Offliner_Aura_mist"));
            Assert.Equal(("Visual", "(0.000, 1.000, 0.300)"), (mist.parent.name, mist.localPosition.ToString("F3")));
            // At the Draugr's placement relative to its visual, which is raised 0.1 and turned 90 degrees.
            var smoke = Assert.Single(_game.Named("Offliner_Aura_body_smoke"));
            // body_smoke sits at (0.2, 0.5, 0) on the Draugr root; taking away the visual's 0.1
            // raise leaves (0.2, 0.4, 0), and undoing its 90 degree turn about up moves the 0.2
            // from x to z.
            Assert.Equal(("Visual", "(0.000, 0.400, 0.200)"), (smoke.parent.name, smoke.localPosition.ToString("F3")));
            Assert.Equal(Equipment.m_bodyModel, smoke.GetComponent<ParticleSystem>().shape.skinnedMeshRenderer);
            Assert.All(auras.SelectMany(a => a.GetComponentsInChildren<ParticleSystem>(true)), ps => Assert.True(ps.isPlaying));
            _game.Run("offlining 60");
            _game.Run("offlining 75");
            // The report appears once in the whole output, though the aura is rebuilt after
            // dropping to 60, both here and in other tests.
            Assert.Single(Regex.Matches(_game.Output, Regex.Escape("Draugr aura: 3 effect(s): eye_glow on Head, mist on body, body_smoke on body.")));

            // One frame at zero health clears the aura, and it stays gone after health is set back
            // to 100.
            _game.Player.SetHealth(0f);
            _game.Run("");
            _game.Player.SetHealth(100f);
            Assert.Empty(_game.Named("Offliner_Aura_mist"));
            _game.Run("offlining 60");
            Assert.Empty(_game.Named("Offliner_Aura_mist"));
        }

        [Fact]
        public void DraugrFormAtHundred()
        {
            var animator = _game.Player.GetComponentInChildren<Animator>();
            var club = _game.Named("Club")[0].GetComponent<Renderer>();
            _game.Run("offlining 100");
            var form = Assert.Single(_game.Named("Offliner_Draugr"));
            var prefabBody = ZNetScene.instance.GetPrefab("Draugr").transform.Find("Visual").Find("Body").GetComponent<SkinnedMeshRenderer>();
            var body = form.Find("Body").GetComponent<SkinnedMeshRenderer>();
            Assert.Equal(prefabBody.sharedMesh, body.sharedMesh);
            Assert.Equal(prefabBody.sharedMaterial, body.sharedMaterial);
            // Armature has no match and follows the hips; Spine0 and LeftHip go by alias; LeftLeg by name.
            Assert.Equal(prefabBody.bones.Select(b => b.name switch { "Armature" or "LeftHip" or "RightHip" => "Hips", "Spine0" => "Spine", _ => b.name }),
                body.bones.Select(b => b.name));
            Assert.All(body.bones, b => Assert.True(b.IsChildOf(_game.Player.transform)));
            Assert.NotNull(form.Find("Beard"));
            Assert.False(Equipment.m_bodyModel.enabled);
            Assert.True(club.enabled);
            Assert.Equal(AnimatorCullingMode.AlwaysAnimate, animator.cullingMode);
            // The smoke aura from level 75 now emits from the Draugr body.
            Assert.Equal(body, _game.Named("Offliner_Aura_body_smoke")[0].GetComponent<ParticleSystem>().shape.skinnedMeshRenderer);

            _game.Run("offlining 90");
            Assert.Empty(_game.Named("Offliner_Draugr"));
            Assert.True(Equipment.m_bodyModel.enabled);
            Assert.Equal(AnimatorCullingMode.CullUpdateTransforms, animator.cullingMode);
            _game.Run("offlining 100");
            // The unmatched bone is Armature; the warning appears once in all output, though the
            // form was built twice here.
            Assert.Single(Regex.Matches(_game.Output, Regex.Escape("1 draugr bone(s) had no player match; they follow the hips.")));
        }

        [Fact]
        public void FindFxListsParticlePrefabs()
        {
            _game.Run("offlining 75");
            // DRAUGR matches regardless of case; sfx_draugr_idle matches too but has no particle
            // system, so only Draugr is listed, and with no filter nothing is printed.
            Assert.Equal("Draugr", _game.Run("offliner_findfx DRAUGR").Trim());
            Assert.Equal("", _game.Run("offliner_findfx"));
        }
    }
}
