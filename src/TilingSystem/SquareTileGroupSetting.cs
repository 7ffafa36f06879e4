/*
 * A list of tiles, each with an object, a stored rotation code and a weight. One tile is returned
 * as an object-and-rotation pair, either by index or by weighted random choice. Both getters
 * return the default pair when no tile comes back.
 */
using System;
using System.Collections.Generic;
using Utility.Random;
using ValueTupleExtension;


namespace Utility.GameSystem.TilingSystem
{
    [Serializable]
    public class SquareTileGroupSetting<T>
    {

        public List<TileSetting> tileList = new List<TileSetting>();

        public TileSetting AddTile(T obj)
        {
            TileSetting tileSetting = new TileSetting();
            // The new entry is added to the list before its object is set, and it is returned so
            // the caller can adjust rotation or weight.
            tileList.Add(tileSetting);
            
            tileSetting.obj = obj;

            return tileSetting;
        }


        public SquareTileRotationPair<T> GetTileObject(int index)
        {
            TileSetting tileSetting = tileList.TryGet(index);
            
            // A null from TryGet gives the default pair instead of an exception.
            if (tileSetting == null)
                return default;
            
            return (tileSetting.obj, new Rotation4(tileSetting.rotation));
        }
        
        public SquareTileRotationPair<T> GetRandomTileObject(IRandomSource rnd = null)
        {
            rnd ??= SystemRandom.Inst;

            // Each tile's weight drives the draw. With the default weight of 1 for every tile, all
            // tiles are equally likely.
            var tileSetting = rnd.GetItem_Weighted(tileList, (t) => t.weight); 
            
            if (tileSetting == null)
                return default;
            
            return (tileSetting.obj, new Rotation4(tileSetting.rotation));
        }

        [Serializable]
        public class TileSetting
        {
            /// <summary>
            /// A raw direction code, turned into a Rotation4 when the tile is returned.
            /// </summary>
            public int rotation;
            public T obj;
            public float weight = 1f;
        }
    }
}
