/*
 * Describes drawing a rectangle taken from a sprite sheet into a target rectangle with optional
 * flips, and converts it to and from bytes. Serialize writes a header and then the four sheet
 * values, as single bytes when all fit (High) or as two-byte values otherwise (None). It follows
 * them with a shared tail: draw position, draw size and one byte holding both flips. Deserialize
 * reads the same sequence after the header and accepts only those two layouts.
 */
using System;

namespace Meldator.NeoRetroBox
{
    public class DrawSpriteSheetInstruction : Instruction
    {
        public byte drawX;
        public byte drawY;
        public byte drawWidth;
        public byte drawHeight;
        /// <summary>
        /// The sheet coordinates and sizes are ushort, so they can exceed 255, unlike the
        /// byte-sized draw fields; their range is what drives the layout choice in Serialize.
        /// </summary>
        public ushort spriteSheetX;
        public ushort spriteSheetY;
        public ushort spriteSheetW;
        public ushort spriteSheetH;
        public bool flipX;
        public bool flipY;

        public override InstructionType Type
        {
            get { return InstructionType.DrawSpriteSheet; }
        }

        public void SetValues(byte drawX, byte drawY, ushort spriteSheetX, ushort spriteSheetY, ushort spriteSheetW, ushort spriteSheetH, byte drawWidth, byte drawHeight, bool flipX, bool flipY)
        {
            this.drawX = drawX;
            this.drawY = drawY;
            this.drawWidth = drawWidth;
            this.drawHeight = drawHeight;
            this.spriteSheetX = spriteSheetX;
            this.spriteSheetY = spriteSheetY;
            this.spriteSheetW = spriteSheetW;
            this.spriteSheetH = spriteSheetH;
            this.flipX = flipX;
            this.flipY = flipY;
        }

        public override string ToString()
        {
            return string.Format("[DrawSpriteSheetInstruction draw(x,y={0},{1}, w,h={2},{3}) sheet(x,y={4},{5} w,h={6},{7}) flipX={8}, flipY={9}]",
                drawX, drawY, drawWidth, drawHeight, spriteSheetX, spriteSheetY, spriteSheetW, spriteSheetH, flipX, flipY);
        }

        /// <summary>
        /// The returned count starts at 1 for the header and adds each section. Example: sheet
        /// rectangle (10, 20, 16, 16) gives 1 + 4 + 5 = 10 bytes, while spriteSheetX 300 forces
        /// None and gives 1 + 8 + 5 = 14.
        /// </summary>
        public override int Serialize(byte[] bytes, ref int writeIndex)
        {
            bool sheetIndicesSupportHighCompression = (spriteSheetX <= byte.MaxValue) && (spriteSheetY <= byte.MaxValue);
            bool sheetSizeSupportsHighCompression = (spriteSheetW <= byte.MaxValue) && (spriteSheetH <= byte.MaxValue);
            byte serializedCount = 1;

            // High is all-or-nothing: a single sheet value above 255 puts all four values in
            // two-byte form.
            if (sheetIndicesSupportHighCompression && sheetSizeSupportsHighCompression)
            {
                bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.High);
                serializedCount += 4;
                // These casts lose no data because each value was checked to be at most 255.
                bytes[writeIndex++] = (byte)spriteSheetX;
                bytes[writeIndex++] = (byte)spriteSheetY;
                bytes[writeIndex++] = (byte)spriteSheetW;
                bytes[writeIndex++] = (byte)spriteSheetH;
            }
            else
            {
                bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(Type, InstructionCompression.None);
                serializedCount += 8;
                InstructionUtil.PackUShortInArray(spriteSheetX, bytes, ref writeIndex);
                InstructionUtil.PackUShortInArray(spriteSheetY, bytes, ref writeIndex);
                InstructionUtil.PackUShortInArray(spriteSheetW, bytes, ref writeIndex);
                InstructionUtil.PackUShortInArray(spriteSheetH, bytes, ref writeIndex);
            }

            // The tail is identical in both layouts, so it is written once after the branch.
            bytes[writeIndex++] = drawX;
            bytes[writeIndex++] = drawY;
            bytes[writeIndex++] = drawWidth;
            bytes[writeIndex++] = drawHeight;
            bytes[writeIndex++] = InstructionUtil.PackBools(flipX, flipY);
            serializedCount += 5;

            return serializedCount;
        }

        public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
        {
            switch (compression)
            {
                case InstructionCompression.High:
                {
                    spriteSheetX = bytes[readIndex++];
                    spriteSheetY = bytes[readIndex++];
                    spriteSheetW = bytes[readIndex++];
                    spriteSheetH = bytes[readIndex++];
                }
                break;
                case InstructionCompression.None:
                {
                    spriteSheetX = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                    spriteSheetY = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                    spriteSheetW = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                    spriteSheetH = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
                }
                break;

                // Serialize emits only High and None, so this case means the header named a layout
                // this type can't read; readIndex has not moved when the exception is thrown.
                default: throw new NotImplementedException(string.Format("Compression '{0}' not yet supported", compression));
            }

            drawX = bytes[readIndex++];
            drawY = bytes[readIndex++];
            drawWidth = bytes[readIndex++];
            drawHeight = bytes[readIndex++];
            // Both flips come from the single byte that PackBools produced in Serialize.
            InstructionUtil.UnpackBools(bytes[readIndex++], out flipX, out flipY);
        }

        /// <summary>
        /// The cast relies on DrawSpriteSheet being reported only by this class, and all ten fields
        /// must be equal.
        /// </summary>
        public override bool Matches<TInstruction>(TInstruction instruction)
        {
            if (instruction.Type != Type)
            {
                return false;
            }

            var otherInstruction = (DrawSpriteSheetInstruction)(object)instruction;

            return (drawX == otherInstruction.drawX)
                   && (drawY == otherInstruction.drawY)
                   && (drawWidth == otherInstruction.drawWidth)
                   && (drawHeight == otherInstruction.drawHeight)
                   && (spriteSheetX == otherInstruction.spriteSheetX)
                   && (spriteSheetY == otherInstruction.spriteSheetY)
                   && (spriteSheetW == otherInstruction.spriteSheetW)
                   && (spriteSheetH == otherInstruction.spriteSheetH)
                   && (flipX == otherInstruction.flipX)
                   && (flipY == otherInstruction.flipY);
        }
    }
}
