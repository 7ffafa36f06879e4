/*
 * Maps each of the 256 eight-neighbour patterns of a square grid cell to a tile and a rotation.
 * The settings object builds a PatternInfo for every bitmask and creates a PatternSetting only for
 * patterns that are their own fallback. Every other bitmask points at its fallback's slot, so one
 * tile group serves a family of patterns. GetTileObj looks up a cell's pattern, picks a tile from
 * that slot, and adds the fallback rotation plus an optional random one. GetTileMap works out each
 * cell's pattern from a flag map and fills a result dictionary.
 */
using System;
using System.Collections.Generic;
using Utility;
using Utility.GridSystem;
using Utility.Random;
using Utility.SettingSystem;
using ValueTupleExtension;


namespace Utility.GameSystem.TilingSystem
{
    [Serializable]
    public class SquareAdjacencyTilingAtlasSettingObject<T> : SettingObject<SquareAdjacencyTilingAtlasSetting<T>>
    {

        
        public bool ignoreCorner;
        public bool allowMultipleTilePerPattern;
        public bool allowPatternRotation = true;
        public bool allowRandomRotation = true;
        
        public List<PatternInfo> patternInfoList = new List<PatternInfo>();
        
        public List<PatternSetting> patternList = new List<PatternSetting>();

        
        
        /// <summary>
        /// The table is built from the flag values at construction time. Changing ignoreCorner or
        /// allowPatternRotation later has no effect on lookups until InitPatterns runs again.
        /// </summary>
        public SquareAdjacencyTilingAtlasSettingObject()
        {
            InitPatterns();
        }

        public void InitPatterns()
        {
            // Clearing both lists also drops any tile groups already assigned to pattern settings.
            patternList.Clear();
            patternInfoList.Clear();
            // Each b is a bitmask whose 8 bits are the 8 neighbour flags, so 256 entries cover
            // every case and patternInfoList can be indexed directly by bitmask.
            for (int b = 0; b < 256; b++)
            {
                PatternInfo info = new PatternInfo(b, ignoreCorner, allowPatternRotation);
                
                patternInfoList.Add(info);
                
                // Only a pattern that falls back to itself gets a slot of its own. Its position in
                // patternList is stored as its patternIndex.
                if (info.fallBackPatternId == info.patternId)
                {
                    PatternSetting setting = new PatternSetting();

                    setting.patternId = b;

                    patternList.Add(setting);

                    info.patternIndex = patternList.Count - 1;
                }
                
            }

            // A second pass is needed because a fallback may have a higher bitmask than the
            // patterns that use it. By now the first pass has given every self-fallback pattern
            // its slot, and the others copy their fallback's slot.
            foreach (PatternInfo info in patternInfoList)
            {
                if(info.patternIndex < 0)
                    info.patternIndex = patternInfoList[info.fallBackPatternId].patternIndex;
            }
        }

        public PatternInfo GetPatternInfo(SquareAdjacencyPattern pattern)
        {
            // BitMask is cast to int and used as the list index, in the range 0 to 255.
            return patternInfoList[(int) pattern.BitMask];
        }
        

        [Serializable]
        public class PatternInfo
        {
            public int patternId;
            public int fallBackPatternId;
            
            /// <summary>
            /// Both values are direction codes of Rotation4 values. One is returned by GetFallBack;
            /// the other comes from GetMinSymmetryRotation on the same pattern.
            /// </summary>
            public int rotateFromFallBack;
            public int minSymmetryRotation;
            /// <summary>
            /// Set to -1 until InitPatterns assigns a slot.
            /// </summary>
            public int patternIndex = -1;
            
            public PatternInfo(int patternId,bool ignoreCorner, bool allowRotation)
            {
                this.patternId = patternId;
                
                SquareAdjacencyPattern pattern = new SquareAdjacencyPattern(patternId);
                
                var fallBack = pattern.GetFallBack(ignoreCorner, allowRotation, out Rotation4 rotation);

                this.fallBackPatternId = fallBack.BitMask;
                
                this.rotateFromFallBack = rotation.DirCode;

                this.minSymmetryRotation = pattern.GetMinSymmetryRotation().DirCode;
            }
            
        }

        [Serializable]
        public class PatternSetting
        {
            /// <summary>
            /// patternId stays -1 unless InitPatterns sets it to the bitmask that owns this slot.
            /// </summary>
            public int patternId = -1;

            
            public SquareTileGroupSetting<T> tileGroup = new SquareTileGroupSetting<T>();

        }

        
        
    }

    public class SquareAdjacencyTilingAtlasSetting<T> : Setting<SquareAdjacencyTilingAtlasSettingObject<T>>
    {
        public bool IgnoreCorner => SettingObject.ignoreCorner;
        public bool AllowPatternRotation => SettingObject.allowPatternRotation;
        public bool AllowMultipleTilePerPattern => SettingObject.allowMultipleTilePerPattern;
        public bool AllowRandomRotation => SettingObject.allowRandomRotation;
        

        public SquareTileRotationPair<T> GetTileObj(
            SquareAdjacencyPattern pattern,
            IRandomSource rnd = null
            )
        {            
            var obj = SettingObject;
            // A null random source falls back to the shared SystemRandom instance.
            rnd ??= SystemRandom.Inst;
            SquareAdjacencyTilingAtlasSettingObject<T>.PatternInfo info = obj.GetPatternInfo(pattern);
            // Many bitmasks can share this PatternSetting, since patternIndex points at the
            // fallback's slot.
            SquareAdjacencyTilingAtlasSettingObject<T>.PatternSetting patternSetting = obj.patternList[info.patternIndex];


            // With multiple tiles allowed, the pick is a weighted random choice. Otherwise the
            // first tile is always used. An empty group yields the default pair either way.
            SquareTileRotationPair<T> tilePair = obj.allowMultipleTilePerPattern
                ? patternSetting.tileGroup.GetRandomTileObject(rnd)
                : patternSetting.tileGroup.GetTileObject(0);
            Rotation4 rotation = new Rotation4(info.rotateFromFallBack);
            
            if (obj.allowRandomRotation)
            {
                // The extra rotation comes from Rotation4.Random, given the pattern's minimum
                // symmetry rotation and the same random source.
                rotation += Rotation4.Random(new Rotation4(info.minSymmetryRotation), rnd);
            }



            // The result rotation is the tile's own stored rotation plus the rotation from the
            // fallback, and the random rotation when that is enabled.
            return (tilePair.obj, tilePair.rotation + rotation);

        }


        public void GetTileMap(
            IDictionary<SquareGridCoord, bool> map,
            IDictionary<SquareGridCoord, SquareTileRotationPair<T>> mapResult,
            bool defaultTileFlag = false,
            IRandomSource rnd = null
            )
        {
            using Buffers.List<bool> flagList = Buffers.SpawnList<bool>();
            // The local function reuses one pooled list, clearing it on each call. Flags are added
            // in Neighbors8 order, and a neighbour missing from the map counts as defaultTileFlag.
            SquareAdjacencyPattern GetPattern(SquareGridCoord coord)
            {
                flagList.Clear();
                foreach (SquareGridCoord offsetCoord in SquareGridCoord.Neighbors8)
                {
                    bool result = map.TryGetValue(offsetCoord + coord, out bool f) ? f : defaultTileFlag;
                    flagList.Add(result);
                }

                return new SquareAdjacencyPattern(flagList);
            }

            // The result is cleared first. Each key of map then gets exactly one entry, and
            // because dictionary keys are unique, Add never meets a duplicate here.
            mapResult.Clear();
            
            foreach (var (coord, flag) in map)
            {
                SquareAdjacencyPattern pattern = GetPattern(coord);


                SquareTileRotationPair<T> pair = GetTileObj(pattern, rnd);

                mapResult.Add(coord, pair);
            }
        }

    }
}
