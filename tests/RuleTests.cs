/*
 * Checks the rules in Offliner.Core on their own, with no game world: stages and tint, groan
 * delays, the experience curve, effective level, the solo test, bone matching and the icon lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Offliner.Core;
using Xunit;

namespace Offliner.Tests
{
    public class RuleTests
    {
        [Fact]
        public void StagesFollowTheThresholds()
        {
            // Any level under 30, and NaN, gives the empty default stage.
            Assert.Equal(default(Stage), Progression.For(29.9f));
            Assert.Equal(default(Stage), Progression.For(float.NaN));
            Assert.Equal(new Stage(0f, GroanRate.Occasional, false, false, false), Progression.For(30f));
            Assert.Equal(GroanRate.Frequent, Progression.For(45f).Groans);
            Assert.Equal((true, false), (Progression.For(65f).Eyes, Progression.For(74.9f).Mist));
            Assert.Equal((true, false), (Progression.For(75f).Mist, Progression.For(99.9f).Draugr));
            Assert.True(Progression.For(100f).Draugr);
            // Tint runs linearly from 0 at 30 to 1 at 100, so 65 gives (65 - 30) / 70 = 0.5; above
            // 100 it is clamped to 1.
            Assert.Equal(0.5f, Progression.TintFor(65f));
            Assert.Equal(1f, Progression.TintFor(150f));
        }

        [Fact]
        public void GroanDelaysDependOnTheRate()
        {
            // The second argument picks a point within the rate's range: 0 gives its shortest
            // delay and 1 its longest; with no groans the delay is infinite.
            Assert.Equal((300f, 600f), (Progression.NextGroanDelaySeconds(GroanRate.Occasional, 0f), Progression.NextGroanDelaySeconds(GroanRate.Occasional, 1f)));
            Assert.Equal((60f, 180f), (Progression.NextGroanDelaySeconds(GroanRate.Frequent, 0f), Progression.NextGroanDelaySeconds(GroanRate.Frequent, 1f)));
            Assert.Equal(float.PositiveInfinity, Progression.NextGroanDelaySeconds(GroanRate.None, 0.5f));
        }

        [Fact]
        public void RequirementsFollowTheGamesCurveButTheLast()
        {
            Assert.Equal(1f, XpTuning.NextLevelRequirement(0f));
            Assert.Equal(16.31f, XpTuning.NextLevelRequirement(9.5f), 2);
            Assert.Equal(6300f, XpTuning.NextLevelRequirement(99f));
            // The step from 99 to 100 costs exactly FinalLevelMinutes ticks of TicksToReach.
            Assert.Equal(XpTuning.FinalLevelMinutes, XpTuning.TicksToReach(100f) - XpTuning.TicksToReach(99f));
        }

        [Fact]
        public void EffectiveLevelAddsTheClampedFraction()
        {
            // The stored progress adds its share of the next requirement: half gives 10.5, more
            // than a full level still adds only 1, a negative amount adds nothing, and at 100
            // nothing is added.
            Assert.Equal(10.5f, XpTuning.EffectiveLevel(10f, XpTuning.NextLevelRequirement(10f) / 2f));
            Assert.Equal(11f, XpTuning.EffectiveLevel(10f, 1000f));
            Assert.Equal(10f, XpTuning.EffectiveLevel(10f, -5f));
            Assert.Equal(100f, XpTuning.EffectiveLevel(100f, 50f));
        }

        [Fact]
        public void OnlyAClientAloneCountsAsSolo()
        {
            Assert.True(SoloRules.CountsAsAlone(false, 1));
            Assert.False(SoloRules.CountsAsAlone(true, 1));
            Assert.False(SoloRules.CountsAsAlone(false, 2));
            Assert.False(SoloRules.CountsAsAlone(false, 0));
        }

        [Fact]
        public void BonesResolveByNameAliasOrAncestor()
        {
            var player = new HashSet<string> { "Hips", "Spine", "Head" };
            // Each array is a bone followed by its ancestors, and the first entry that is a player
            // bone, directly or by alias (Spine0 as Spine), wins; when nothing matches, the result
            // is null.
            Assert.Equal("Head", BoneMap.Resolve(new[] { "Head", "Spine" }, player));
            Assert.Equal("Spine", BoneMap.Resolve(new[] { "Spine0", "Hips" }, player));
            Assert.Equal("Head", BoneMap.Resolve(new[] { "Jaw", "Head" }, player));
            Assert.Equal("Hips", BoneMap.Resolve(new[] { "Spine0", "Hips" }, new HashSet<string> { "Hips" }));
            Assert.Null(BoneMap.Resolve(new[] { "Armature", "Visual" }, player));
        }

        [Fact]
        public void IconIsFoundBesideTheModOrInAssets()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Assert.Null(IconPath.Find(dir));
                string asset = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "Assets")).FullName, IconPath.FileName);
                File.WriteAllText(asset, "");
                // The copy in Assets is found while there is none beside the mod; once one exists
                // beside it, that one wins.
                Assert.Equal(asset, IconPath.Find(dir));
                File.WriteAllText(Path.Combine(dir, IconPath.FileName), "");
                Assert.Equal(Path.Combine(dir, IconPath.FileName), IconPath.Find(dir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
