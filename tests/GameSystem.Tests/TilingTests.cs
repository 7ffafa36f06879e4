using System.Collections.Generic;
using System.Linq;
using Utility;
using Utility.GameSystem.TilingSystem;
using Utility.GridSystem;
using Utility.Random;
using Xunit;

namespace GameSystem.Tests
{
    public class TilingTests
    {
        private static SquareAdjacencyPattern P(int mask) => new SquareAdjacencyPattern(mask);

        private static SquareGridCoord C(int x, int y) => new SquareGridCoord(x, y);

        /// <summary>
        /// An atlas whose tile for each pattern is named after the pattern's mask.
        /// </summary>
        private static SquareAdjacencyTilingAtlasSettingObject<string> NewAtlas(bool ignoreCorner, bool allowPatternRotation, bool allowRandomRotation)
        {
            var obj = new SquareAdjacencyTilingAtlasSettingObject<string>
            {
                ignoreCorner = ignoreCorner,
                allowPatternRotation = allowPatternRotation,
                allowRandomRotation = allowRandomRotation,
            };
            obj.InitPatterns();
            foreach (var pattern in obj.patternList)
                pattern.tileGroup.AddTile(pattern.patternId.ToString());
            return obj;
        }

        [Fact]
        public void SquareAdjacencyPattern_RotatesFallsBackAndFindsSymmetry()
        {
            // A quarter turn moves each bit two places on; bits 6 and 7 wrap to 0 and 1.
            Assert.Equal(P(0b0000_1100), P(0b0000_0011).Rotate(new Rotation4(1)));
            Assert.Equal(P(0b0000_0111), P(0b1100_0001).Rotate(new Rotation4(1)));
            Assert.Equal(P(0b1100_0000), P(0b0000_0011).Rotate(new Rotation4(-1)));

            // (mask, ignoreCorner, allowRotation, fallback, turn from fallback to simplified mask)
            var cases = new (int, bool, bool, int, int)[]
            {
                (0b0000_0011, false, true, 0b0000_0001, 0), // corner 1 dropped: edge 2 is missing
                (0b0100_0000, false, true, 0b0000_0001, 3),
                (0b1100_0001, false, true, 0b0000_0111, 3), // corner 7 kept between edges 6 and 0
                (0b1100_0001, true, true, 0b0000_0101, 3),
                (0b1100_0001, false, false, 0b1100_0001, 0),
                (0b1010_1010, false, true, 0b0000_0000, 0), // corners without edges
            };
            foreach (var (mask, ignoreCorner, allowRotation, fallBack, turn) in cases)
            {
                Assert.Equal(P(fallBack), P(mask).GetFallBack(ignoreCorner, allowRotation, out Rotation4 rotation));
                Assert.Equal(turn, rotation.DirCode);
            }

            // A pattern that needs four turns to map onto itself gets 4, which wraps to 0.
            Assert.Equal(new[] { 1, 2, 0 }, new[] { 0b1111_1111, 0b0001_0001, 0b0000_0001 }
                .Select(m => P(m).GetMinSymmetryRotation().DirCode));
        }

        /// <summary>
        /// Map: (0,0), (1,0), (0,1) filled and (1,1) present but empty. Neighbours go
        /// counterclockwise from the right, so (0,0) sees 0b0000_0101, (1,0) 0b0001_1000, (0,1)
        /// 0b1100_0000 and (1,1) 0b0111_0000 (all others missing).
        /// </summary>
        [Theory]
        [InlineData(false, true, false, 15, "5@0 1@2 1@3 7@2")]
        [InlineData(true, true, false, 6, "5@0 1@2 1@3 5@2")]
        [InlineData(false, false, false, 47, "5@0 16@0 64@0 112@0")]
        [InlineData(false, true, true, 15, "127@1 31@2 31@1 255@0")]
        public void AdjacencyAtlas_GetTileMap_GivesFallbackTileAndTurnPerCell(
            bool ignoreCorner, bool allowPatternRotation, bool defaultTileFlag, int patternCount, string expected)
        {
            var obj = NewAtlas(ignoreCorner, allowPatternRotation, false);
            var map = new Dictionary<SquareGridCoord, bool>
            {
                [C(0, 0)] = true, [C(1, 0)] = true, [C(0, 1)] = true, [C(1, 1)] = false,
            };
            var result = new Dictionary<SquareGridCoord, SquareTileRotationPair<string>>();

            obj.GetSetting().GetTileMap(map, result, defaultTileFlag);

            Assert.Equal(patternCount, obj.patternList.Count);
            Assert.Equal(expected, string.Join(" ", map.Keys.Select(c => $"{result[c].obj}@{result[c].rotation.DirCode}")));
        }

        /// <summary>
        /// Random turns come in steps of the pattern's own symmetry, added to the fallback turn:
        /// 0b0100_0100 is 0b0001_0001 (symmetric under two turns) turned once.
        /// </summary>
        [Fact]
        public void AdjacencyAtlas_RandomTurnsKeepTheNeighbourMatch()
        {
            var setting = NewAtlas(false, true, true).GetSetting();
            var rnd = new SystemRandom(3);

            var seen = Enumerable.Range(0, 100).Select(_ => setting.GetTileObj(P(0b0100_0100), rnd).rotation.DirCode);

            Assert.Equal("1 3", string.Join(" ", seen.Distinct().OrderBy(t => t)));
        }

        [Fact]
        public void SimpleAtlas_GetTileObj_PicksByWeightAndTurnsWhenAsked()
        {
            var obj = new SquareSimpleTilingAtlasSettingObject<string>();
            obj.tileGroup.AddTile("a").weight = 3;
            obj.tileGroup.AddTile("b").rotation = 1;
            obj.tileGroup.AddTile("never").weight = 0;
            var setting = obj.GetSetting();
            var rnd = new SystemRandom(7);

            var picks = Enumerable.Range(0, 4000).Select(_ => setting.GetTileObj(rnd)).ToList();
            Assert.DoesNotContain(picks, p => p.obj == "never");
            Assert.InRange(picks.Count(p => p.obj == "a"), 2800, 3200); // weight 3 of 4
            Assert.Equal(4, picks.Where(p => p.obj == "a").Select(p => p.rotation.DirCode).Distinct().Count());

            // Without random turns each tile keeps its own stored turn.
            obj.allowRandomRotation = false;
            var fixedPicks = Enumerable.Range(0, 50).Select(_ => setting.GetTileObj(rnd)).ToList();
            Assert.Equal(2, fixedPicks.Select(p => p.obj).Distinct().Count());
            Assert.All(fixedPicks, p => Assert.Equal(p.obj == "b" ? 1 : 0, p.rotation.DirCode));
        }
    }
}
