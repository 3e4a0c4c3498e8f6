/*
 * Chooses autotile sprites. For each map cell holding a given tile id, it reads which of the eight
 * neighbours hold the same id, turns that pattern into a TileSetShape and writes the TileSet's
 * sprite for that shape through IMapSet. Parse walks every cell row by row and calls
 * GetTileSprite, which returns -1 for cells without the tile so Parse leaves them alone. GetShape
 * picks the shape and GetSpriteWithShape maps it to a TileSet field. Neighbours outside the map
 * count as matches by default, so a block touching the edge is treated as if it continued past it.
 */
using System;

namespace Meldator.NeoRetroBox
{
    public static class TileSetUtil
    {
        /// <summary>
        /// Shapes without their own case, including Error, give tileSet.error.
        /// </summary>
        public static int GetSpriteWithShape(this TileSet tileSet, TileSetShape shape)
        {
            switch (shape)
            {
                case TileSetShape.Single:           return tileSet.single;
                case TileSetShape.LeftSingle:       return tileSet.leftSingle;
                case TileSetShape.MidSingle:        return tileSet.midSingle;
                case TileSetShape.RightSingle:      return tileSet.rightSingle;
                case TileSetShape.SingleTop:        return tileSet.singleTop;
                case TileSetShape.SingleMid:        return tileSet.singleMid;
                case TileSetShape.SingleBottom:     return tileSet.singleBottom;
                case TileSetShape.LeftTop:          return tileSet.leftTop;
                case TileSetShape.MidTop:           return tileSet.midTop;
                case TileSetShape.RightTop:         return tileSet.rightTop;
                case TileSetShape.LeftMid:          return tileSet.leftMid;
                case TileSetShape.MidMid:           return tileSet.midMid;
                case TileSetShape.RightMid:         return tileSet.rightMid;
                case TileSetShape.LeftBottom:       return tileSet.leftBottom;
                case TileSetShape.MidBottom:        return tileSet.midBottom;
                case TileSetShape.RightBottom:      return tileSet.rightBottom;
                case TileSetShape.CornerRightBottom:return tileSet.cornerRightBottom;
                case TileSetShape.CornerLeftBottom: return tileSet.cornerLeftBottom;
                case TileSetShape.CornerRightTop:   return tileSet.cornerRightTop;
                case TileSetShape.CornerLeftTop:    return tileSet.cornerLeftTop;
                default:                            return tileSet.error;
            }
        }

        /// <summary>
        /// Only cells holding tileId are written; every other cell keeps whatever the map set
        /// already holds.
        /// </summary>
        public static void Parse(TileSet tileSet, MapData mapData, int tileId, IMapSet mapSet, bool outOfBoundsIsMatch = true)
        {
            for (int y = 0; y < mapData.height; y++)
            {
                for (int x = 0; x < mapData.width; x++)
                {
                    int spriteResult = GetTileSprite(tileSet, mapData, tileId, x, y, outOfBoundsIsMatch);
                    if (spriteResult != -1)
                    {
                        mapSet.MSet(x, y, spriteResult);
                    }
                }
            }
        }

        public static int GetTileSprite(TileSet tileSet, MapData mapData, int tileId, int x, int y, bool outOfBoundsIsMatch = true)
        {
            // The cell itself is tested with the out-of-bounds flag off, so outOfBoundsIsMatch
            // affects only the neighbours.
            if (!mapData.Matches(tileId, x, y, matchOutOfBounds:false))
            {
                return -1;
            }

            // A y one less than the cell's is read as the row above, so the Top names refer to y -
            // 1 and the Bottom names to y + 1.
            bool leftTop      = mapData.Matches(tileId, x - 1, y - 1, outOfBoundsIsMatch);
            bool midTop       = mapData.Matches(tileId, x    , y - 1, outOfBoundsIsMatch);
            bool rightTop     = mapData.Matches(tileId, x + 1, y - 1, outOfBoundsIsMatch);
            bool leftMid      = mapData.Matches(tileId, x - 1, y    , outOfBoundsIsMatch);
            bool rightMid     = mapData.Matches(tileId, x + 1, y    , outOfBoundsIsMatch);
            bool leftBottom   = mapData.Matches(tileId, x - 1, y + 1, outOfBoundsIsMatch);
            bool midBottom    = mapData.Matches(tileId, x    , y + 1, outOfBoundsIsMatch);
            bool rightBottom  = mapData.Matches(tileId, x + 1, y + 1, outOfBoundsIsMatch);

            var shape = GetShape(leftTop, midTop, rightTop, leftMid, rightMid, leftBottom, midBottom, rightBottom);

            return GetSpriteWithShape(tileSet, shape);
        }

        /// <summary>
        /// Shape names give the cell's place in its block; LeftBottom, for instance, has neighbours
        /// above and to the right but none to the left or below. Checks run in order and the first
        /// match wins. The four inner corners come first and need every neighbour except one
        /// diagonal. After them only the four edge neighbours matter, except in LeftMid and
        /// RightMid.
        /// </summary>
        private static TileSetShape GetShape(bool leftTop, bool midTop, bool rightTop, bool leftMid, bool rightMid, bool leftBottom, bool midBottom, bool rightBottom)
        {
            // Example: a cell whose neighbours all match except the bottom-right diagonal gets
            // CornerRightBottom.
            if (leftTop   &&
                midTop    &&
                rightTop  &&
                leftMid   &&
                rightMid  &&
                leftBottom &&
                midBottom &&
                !rightBottom)
            {
                return TileSetShape.CornerRightBottom;
            }
            else if (
                leftTop &&
                midTop &&
                rightTop &&
                leftMid &&
                rightMid &&
                !leftBottom &&
                midBottom &&
                rightBottom)
            {
                return TileSetShape.CornerLeftBottom;
            }
            else if (
                leftTop &&
                midTop &&
                !rightTop &&
                leftMid &&
                rightMid &&
                leftBottom &&
                midBottom &&
                rightBottom)
            {
                return TileSetShape.CornerRightTop;
            }
            else if (
                !leftTop &&
                midTop &&
                rightTop &&
                leftMid &&
                rightMid &&
                leftBottom &&
                midBottom &&
                rightBottom)
            {
                return TileSetShape.CornerLeftTop;
            }
            else if (midTop && leftMid && rightMid && midBottom)
            {
                // Once the corner checks fail, four matching edges are enough, so two or more
                // missing diagonals still give MidMid.
                return TileSetShape.MidMid;
            }
            else if (leftTop && midTop && leftMid && !rightMid && leftBottom && midBottom)
            {
                // RightMid also needs both left-hand diagonals, and LeftMid needs both right-hand
                // ones. Without them no later check fits.
                return TileSetShape.RightMid;
            }
            else if (midTop && rightTop && !leftMid && rightMid && midBottom && rightBottom)
            {
                return TileSetShape.LeftMid;
            }
            else if (midTop && !leftMid && rightMid && !midBottom)
            {
                return TileSetShape.LeftBottom;
            }
            else if (midTop && leftMid && rightMid && !midBottom)
            {
                return TileSetShape.MidBottom;
            }
            else if (midTop && leftMid && !rightMid && !midBottom)
            {
                return TileSetShape.RightBottom;
            }
            else if (!midTop && !leftMid && rightMid && midBottom)
            {
                return TileSetShape.LeftTop;
            }
            else if (!midTop && leftMid && rightMid && midBottom)
            {
                return TileSetShape.MidTop;
            }
            else if (!midTop && leftMid && !rightMid && midBottom)
            {
                return TileSetShape.RightTop;
            }
            else if (!midTop && !leftMid && rightMid && !midBottom)
            {
                return TileSetShape.LeftSingle;
            }
            else if (!midTop && leftMid && rightMid && !midBottom)
            {
                return TileSetShape.MidSingle;
            }
            else if (!midTop && leftMid && !rightMid && !midBottom)
            {
                return TileSetShape.RightSingle;
            }
            else if (!midTop && !leftMid && !rightMid && midBottom)
            {
                return TileSetShape.SingleTop;
            }
            else if (midTop && !leftMid && !rightMid && midBottom)
            {
                return TileSetShape.SingleMid;
            }
            else if (midTop && !leftMid && !rightMid && !midBottom)
            {
                return TileSetShape.SingleBottom;
            }
            else if (!midTop && !leftMid && !rightMid && !midBottom)
            {
                // No matching edge neighbour gives a lone tile, whatever the diagonals.
                return TileSetShape.Single;
            }

            // Reached only from the LeftMid and RightMid edge patterns with a missing diagonal,
            // since the checks above cover all sixteen edge combinations.
            return TileSetShape.Error;
        }
    }
}
