/*
 * Describes one sprite draw (sprite id, byte position, tile size, flips) and converts it to and
 * from a variable-length byte record. Serialize picks the smallest of four layouts the values
 * allow, and writes a header byte that names both the type and the chosen layout. Deserialize is
 * given that layout after the header has been read, and it must consume exactly the bytes
 * Serialize wrote for it. Matches compares every field, and GetSpriteParametersHashCode covers
 * only the fields that describe the sprite image, not where it is drawn.
 */
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public class DrawSpriteInstruction : Instruction
    {
        public ushort spriteId;
        public byte drawX;
        public byte drawY;
        [MaxSerializedValue(127)]
        public byte tileWidth;
        [MaxSerializedValue(127)]
        public byte tileHeight;
        public bool flipX;
        public bool flipY;

        public override InstructionType Type
        {
            get { return InstructionType.DrawSprite; }
        }

        /// <summary>
        /// Tile size and flips default to the values that qualify for the 4-byte High layout, so a
        /// call with only id and position produces the smallest record when spriteId is at most
        /// 255.
        /// </summary>
        public void SetValues(ushort spriteId, byte drawX, byte drawY, byte tileWidth = Constants.SPRITE_DEFAULT_TILE_WIDTH, byte tileHeight = Constants.SPRITE_DEFAULT_TILE_HEIGHT, bool flipX = false, bool flipY = false)
        {
            this.spriteId = spriteId;
            this.drawX = drawX;
            this.drawY = drawY;
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            this.flipX = flipX;
            this.flipY = flipY;
        }

        public override string ToString()
        {
            return string.Format("[DrawSpriteInstruction x={0},y={1} tileWidth={2}, tileHeight={3} flipX={4}, flipY={5}]", drawX, drawY, tileWidth, tileHeight, flipX, flipY);
        }

        /// <summary>
        /// Returns the number of bytes written and advances writeIndex by the same amount, so the
        /// array needs room for up to 7 bytes. High is 4 bytes (header, id, x, y). Medium is 5
        /// (adds a packed tile byte). Low is 6 (two-byte id plus the packed tile byte). None is 7
        /// (two-byte id plus two-byte tile parameters).
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bool tileSizeFitsInHighCompression = (tileWidth == Constants.SPRITE_DEFAULT_TILE_WIDTH && tileHeight == Constants.SPRITE_DEFAULT_TILE_HEIGHT);
            bool isDrawFlippedFitsInHighCompression = (!flipX && !flipY);
            bool spriteIdFitsInSingleByte = (spriteId <= byte.MaxValue);

            // High needs the default tile size, no flips and an id that fits a byte, because none
            // of those are stored and Deserialize restores the defaults instead.
            if (tileSizeFitsInHighCompression && isDrawFlippedFitsInHighCompression && spriteIdFitsInSingleByte)
            {
                bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.High);
                // The id is at most 255 on this path, so the clamp leaves it unchanged.
                bytes[writeIndex++] = MathUtil.ClampToByte(spriteId);
                bytes[writeIndex++] = drawX;
                bytes[writeIndex++] = drawY;

                return 4;
            }
            else
            {
                bool tileParametersFitIntoAByte = SpriteInstructionUtil.CanPackParametersIntoByte(tileWidth, tileHeight);

                // Example: spriteId 40 with a non-default tile size that the helper can pack lands
                // here and takes 5 bytes; spriteId 300 with the same size falls to Low and takes
                // 6.
                if (tileParametersFitIntoAByte && spriteIdFitsInSingleByte)
                {
                    bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.Medium);
                    bytes[writeIndex++] = MathUtil.ClampToByte(spriteId);
                    bytes[writeIndex++] = drawX;
                    bytes[writeIndex++] = drawY;
                    bytes[writeIndex++] = SpriteInstructionUtil.PackSpriteParametersIntoByte(tileWidth, tileHeight, flipX, flipY);

                    return 5;
                }
                else if (tileParametersFitIntoAByte)
                {
                    bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.Low);
                    InstructionUtil.PackUShortInArray(spriteId, bytes, ref writeIndex);
                    bytes[writeIndex++] = drawX;
                    bytes[writeIndex++] = drawY;
                    bytes[writeIndex++] = SpriteInstructionUtil.PackSpriteParametersIntoByte(tileWidth, tileHeight, flipX, flipY);

                    return 6;
                }
                else
                {
                    // This branch is reached whenever the tile parameters don't fit a byte, even
                    // if the id would fit one byte, so both the id and the tile parameters take
                    // two bytes here.
                    bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
                    InstructionUtil.PackUShortInArray(spriteId, bytes, ref writeIndex);
                    bytes[writeIndex++] = drawX;
                    bytes[writeIndex++] = drawY;

                    var tileParams = SpriteInstructionUtil.PackSpriteParametersIntoUShort(tileWidth, tileHeight, flipX, flipY);
                    InstructionUtil.PackUShortInArray(tileParams, bytes, ref writeIndex);

                    return 7;
                }
            }
        }

        /// <summary>
        /// Reads only the payload, so the header byte must already be consumed and compression must
        /// be the layout it named, or the fields come out misaligned. A compression value not
        /// listed here leaves the fields and readIndex unchanged.
        /// </summary>
        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            switch (compression)
            {
                case InstructionCompression.High:
                    {
                        spriteId = bytes[readIndex++];
                        drawX = bytes[readIndex++];
                        drawY = bytes[readIndex++];
                        // The High layout omits tile size and flips, so they are reset to the
                        // defaults that made High eligible; otherwise values from an earlier use
                        // of this instance would remain.
                        tileWidth = Constants.SPRITE_DEFAULT_TILE_WIDTH;
                        tileHeight = Constants.SPRITE_DEFAULT_TILE_HEIGHT;
                        flipX = false;
                        flipY = false;
                    }
                    break;

                case InstructionCompression.Medium:
                    {
                        spriteId = bytes[readIndex++];
                        drawX = bytes[readIndex++];
                        drawY = bytes[readIndex++];
                        SpriteInstructionUtil.UnpackSpriteParametersFromByte(bytes[readIndex++], out tileWidth, out tileHeight, out flipX, out flipY);
                    }
                    break;

                case InstructionCompression.Low:
                    {
                        spriteId = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                        drawX = bytes[readIndex++];
                        drawY = bytes[readIndex++];
                        SpriteInstructionUtil.UnpackSpriteParametersFromByte(bytes[readIndex++], out tileWidth, out tileHeight, out flipX, out flipY);
                    }
                    break;

                case InstructionCompression.None:
                    {
                        spriteId = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                        drawX = bytes[readIndex++];
                        drawY = bytes[readIndex++];
                        // C# evaluates arguments left to right, so the first byte read goes to the
                        // first parameter of UnpackUShort, matching the order PackUShortInArray
                        // wrote.
                        var tileParams = InstructionUtil.UnpackUShort(bytes[readIndex++], bytes[readIndex++]);
                        SpriteInstructionUtil.UnpackSpriteParametersFromUShort(tileParams, out tileWidth, out tileHeight, out flipX, out flipY);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false for any other Type. Once Type matches, the cast assumes only this class
        /// reports DrawSprite and throws InvalidCastException otherwise; all seven fields must then
        /// be equal.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction otherInstruction)
        {
            if (otherInstruction.Type != Type)
            {
                return false;
            }

            DrawSpriteInstruction typedInstruction = (DrawSpriteInstruction)(object)otherInstruction;
            return (spriteId == typedInstruction.spriteId)
                   && (drawX == typedInstruction.drawX)
                   && (drawY == typedInstruction.drawY)
                   && (tileWidth == typedInstruction.tileWidth)
                   && (tileHeight == typedInstruction.tileHeight)
                   && (flipX == typedInstruction.flipX)
                   && (flipY == typedInstruction.flipY);
        }

        /// <summary>
        /// drawX and drawY are left out, so the same sprite drawn at different positions yields the
        /// same value.
        /// </summary>
        public int GetSpriteParametersHashCode()
        {
            return SpriteInstructionUtil.GetSpriteParametersHashCode(spriteId, tileWidth, tileHeight, flipX, flipY);
        }
    }
}
