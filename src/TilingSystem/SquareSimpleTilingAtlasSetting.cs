/*
 * Picks a tile for a square grid without looking at neighbours. The choice is weighted random from
 * a single tile group, and a random rotation can be added to the tile's own stored rotation.
 */
using System;
using Utility.Random;
using Utility.SettingSystem;
using ValueTupleExtension;


namespace Utility.GameSystem.TilingSystem
{
    [Serializable]
    public class SquareSimpleTilingAtlasSettingObject<T> : SettingObject<SquareSimpleTilingAtlasSetting<T>>
    {
        public bool allowRandomRotation = true;
        public SquareTileGroupSetting<T> tileGroup = new SquareTileGroupSetting<T>();
    }

    public class SquareSimpleTilingAtlasSetting<T> : Setting<SquareSimpleTilingAtlasSettingObject<T>>
    {

        public SquareTileRotationPair<T> GetTileObj(IRandomSource rnd = null)
        {            
            var obj = SettingObject;
            // A null random source falls back to the shared SystemRandom instance.
            rnd ??= SystemRandom.Inst;


            SquareTileRotationPair<T> tilePair = obj.tileGroup.GetRandomTileObject(rnd);
            // When random rotation is off, direction code 0 is added. Only the tile's stored
            // rotation then applies.
            Rotation4 rotation = new Rotation4(obj.allowRandomRotation ? rnd.GetInt(0,3) : 0);
            
            
            return (tilePair.obj, tilePair.rotation + rotation);

        }
        
    }
}
