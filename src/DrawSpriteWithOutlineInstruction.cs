/*
 * Describes a sprite draw with an outline color and converts it to and from one of four byte
 * layouts. Unlike the plain sprite instruction, tile width and height are stored as raw bytes and
 * the flips as a packed byte, and each layout drops whichever group still has its default value.
 * Every layout writes the header, sprite id, x, y and outline color in that order, followed by the
 * optional groups. Deserialize must be given the layout named in the header to read them back.
 */
namespace Meldator.NeoRetroBox
{
    public class DrawSpriteWithOutlineInstruction : Instruction
    {
        public ushort spriteId;
        public byte drawX;
        public byte drawY;
        public byte tileWidth;
        public byte tileHeight;
        public bool flipX;
        public bool flipY;
        public byte outlineColor;

        public override InstructionType Type
        {
            get { return InstructionType.DrawSpriteWithOutline; }
        }

        /// <summary>
        /// The defaults for tile size and flips are the values that let Serialize drop them;
        /// outlineColor is required and comes before the optional parameters.
        /// </summary>
        public void SetValues(ushort spriteId, byte drawX, byte drawY, byte outlineColor, byte tileWidth = Constants.SPRITE_DEFAULT_TILE_WIDTH, byte tileHeight = Constants.SPRITE_DEFAULT_TILE_HEIGHT, bool flipX = false, bool flipY = false)
        {
            this.spriteId = spriteId;
            this.outlineColor = outlineColor;
            this.drawX = drawX;
            this.drawY = drawY;
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            this.flipX = flipX;
            this.flipY = flipY;
        }

        public override string ToString()
        {
            return
                $"[DrawSpriteWithOutlineInstruction x={drawX},y={drawY} outlineColor={outlineColor} tileWidth={tileWidth}, tileHeight={tileHeight} flipX={flipX}, flipY={flipY}]";
        }

        /// <summary>
        /// Compares all eight fields after checking Type; the cast throws InvalidCastException if
        /// another class reports the same Type.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction otherInstruction)
        {
            if (otherInstruction.Type != Type)
            {
                return false;
            }

            var typedInstruction = (DrawSpriteWithOutlineInstruction)(object)otherInstruction;
            return (spriteId == typedInstruction.spriteId)
                   && (drawX == typedInstruction.drawX)
                   && (drawY == typedInstruction.drawY)
                   && (tileWidth == typedInstruction.tileWidth)
                   && (tileHeight == typedInstruction.tileHeight)
                   && (flipX == typedInstruction.flipX)
                   && (flipY == typedInstruction.flipY)
                   && (outlineColor == typedInstruction.outlineColor);
        }

        /// <summary>
        /// Returns the bytes written and advances writeIndex by the same amount, so up to 9 bytes
        /// are needed. High is 5 (one-byte id). Medium is 7 (default size, two-byte id, flip byte).
        /// Low is 8 (no flips, two-byte id, width, height). None is 9 (everything).
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bool tileSizeFitsInHighCompression = (tileWidth == Constants.SPRITE_DEFAULT_TILE_WIDTH && tileHeight == Constants.SPRITE_DEFAULT_TILE_HEIGHT);
            bool isDrawFlippedFitsInHighCompression = (!flipX && !flipY);

            // All three conditions are required, and only High stores the id in one byte.
            if (tileSizeFitsInHighCompression && isDrawFlippedFitsInHighCompression && (spriteId <= byte.MaxValue))
            {
                bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.High);
                bytes[writeIndex++] = MathUtil.ClampToByte(spriteId);
                bytes[writeIndex++] = drawX;
                bytes[writeIndex++] = drawY;
                bytes[writeIndex++] = outlineColor;
                return 5;
            }
            else if (tileSizeFitsInHighCompression)
            {
                bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.Medium);
                InstructionUtil.PackUShortInArray(spriteId, bytes, ref writeIndex);
                bytes[writeIndex++] = drawX;
                bytes[writeIndex++] = drawY;
                bytes[writeIndex++] = outlineColor;
                bytes[writeIndex++] = InstructionUtil.PackBools(flipX, flipY);
                return 7;
            }
            else if (isDrawFlippedFitsInHighCompression)
            {
                bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.Low);
                InstructionUtil.PackUShortInArray(spriteId, bytes, ref writeIndex);
                bytes[writeIndex++] = drawX;
                bytes[writeIndex++] = drawY;
                bytes[writeIndex++] = outlineColor;
                bytes[writeIndex++] = tileWidth;
                bytes[writeIndex++] = tileHeight;
                return 8;
            }

            // A non-default size combined with at least one flip needs every field.
            bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
            InstructionUtil.PackUShortInArray(spriteId, bytes, ref writeIndex);
            bytes[writeIndex++] = drawX;
            bytes[writeIndex++] = drawY;
            bytes[writeIndex++] = outlineColor;
            bytes[writeIndex++] = tileWidth;
            bytes[writeIndex++] = tileHeight;
            bytes[writeIndex++] = InstructionUtil.PackBools(flipX, flipY);

            return 9;
        }

        /// <summary>
        /// Each branch must mirror its Serialize branch byte for byte. Fields a layout omits are
        /// set to their defaults, so values from earlier use don't survive. A compression value not
        /// listed here reads nothing.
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
                        outlineColor = bytes[readIndex++];
                        tileWidth = Constants.SPRITE_DEFAULT_TILE_WIDTH;
                        tileHeight = Constants.SPRITE_DEFAULT_TILE_HEIGHT;
                        flipX = false;
                        flipY = false;
                    }
                    break;

                case InstructionCompression.Medium:
                    {
                        spriteId = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                        drawX = bytes[readIndex++];
                        drawY = bytes[readIndex++];
                        outlineColor = bytes[readIndex++];
                        tileWidth = Constants.SPRITE_DEFAULT_TILE_WIDTH;
                        tileHeight = Constants.SPRITE_DEFAULT_TILE_HEIGHT;
                        InstructionUtil.UnpackBools(bytes[readIndex++], out flipX, out flipY);
                    }
                    break;

                case InstructionCompression.Low:
                    {
                        spriteId = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                        drawX = bytes[readIndex++];
                        drawY = bytes[readIndex++];
                        outlineColor = bytes[readIndex++];
                        tileWidth = bytes[readIndex++];
                        tileHeight = bytes[readIndex++];
                        flipX = false;
                        flipY = false;
                    }
                    break;

                case InstructionCompression.None:
                    {
                        spriteId = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                        drawX = bytes[readIndex++];
                        drawY = bytes[readIndex++];
                        outlineColor = bytes[readIndex++];
                        tileWidth = bytes[readIndex++];
                        tileHeight = bytes[readIndex++];
                        InstructionUtil.UnpackBools(bytes[readIndex++], out flipX, out flipY);
                    }
                    break;
            }
        }
    }
}
