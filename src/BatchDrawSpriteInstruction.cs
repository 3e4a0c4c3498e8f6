/*
 * Serializes a batched sprite draw. The record is a type-and-compression byte, a header holding
 * the sprite id and the packed tile size and flip flags, a count byte, and then the coordinate
 * pairs. Serialize picks the smallest header for the values it has. Deserialize reads the same
 * layout back, using the compression value the caller has already decoded from the first byte.
 * SetValues and SetCoords fill the fields before Serialize. Matches compares only the coordinate
 * bytes that are in use, because SetCoords can hand over a buffer longer than the count needs.
 */
using System;
using System.Linq;

namespace Meldator.NeoRetroBox
{
  public class BatchDrawSpriteInstruction : Instruction
  {
    public override InstructionType Type => InstructionType.BatchDrawSprite;

    /// <summary>
    /// Written as one byte when it is 255 or less, and as two bytes otherwise.
    /// </summary>
    public ushort spriteId;

    /// <summary>
    /// Max size of 15 (4 bits)
    /// </summary>
    public byte tileWidth;
    /// <summary>
    /// Max size of 15 (4 bits)
    /// </summary>
    public byte tileHeight;

    public bool flipX;

    public bool flipY;

    /// <summary>
    /// Max batch draw size is 127.
    /// This value should not be below one.
    /// </summary>
    public byte spriteCount;

    /// <summary>
    /// Pairs of bytes, each representing a coordinate
    /// </summary>
    public byte[] drawCoordPairs;

    /// <summary>
    /// Sets only the header fields. The coordinates and the count come from SetCoords.
    /// </summary>
    public void SetValues(ushort spriteId, byte tileWidth, byte tileHeight, bool flipX, bool flipY)
    {
      this.spriteId = spriteId;
      this.tileWidth = tileWidth;
      this.tileHeight = tileHeight;
      this.flipX = flipX;
      this.flipY = flipY;
    }

    /// <summary>
    /// The count is half the used length, rounded down, so a length of 7 gives 3 sprites and the
    /// odd byte is never written. A length of 300 gives 150, which fits the byte but makes
    /// Serialize throw because it is over 127.
    /// </summary>
    public void SetCoords(ReusableByteArray drawCoordPairs)
    {
      spriteCount = (byte) ((drawCoordPairs.length / 2));
      // Stores a reference to the caller's array rather than a copy. Any change to that buffer
      // before Serialize shows up in the output.
      this.drawCoordPairs = drawCoordPairs.bytes;
    }

    public override int Serialize(byte[] bytes, ref int writeIndex)
    {
      bool canPackSpriteIdAsByte = spriteId <= 255;
      bool canPackSpriteParametersIntoByte = SpriteInstructionUtil.CanPackParametersIntoByte(tileWidth, tileHeight);

      // Starts at 1 to count the type-and-compression byte.
      int sizeCounter = 1;

      // High compression
      if (canPackSpriteIdAsByte && canPackSpriteParametersIntoByte)
      {
        // High layout: three bytes before the count. The id is at most 255 on this branch, so
        // clamping leaves it unchanged.
        bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(InstructionType.BatchDrawSprite, InstructionCompression.High);
        bytes[writeIndex++] = MathUtil.ClampToByte(spriteId);
        bytes[writeIndex++] = SpriteInstructionUtil.PackSpriteParametersIntoByte(tileWidth, tileHeight, flipX, flipY);

        sizeCounter += 2;
      }
      // Medium compression
      else if (canPackSpriteParametersIntoByte)
      {
        bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(InstructionType.BatchDrawSprite, InstructionCompression.Medium);
        // Medium layout: four bytes before the count, with the id as a two-byte ushort and the
        // parameters in one byte.
        InstructionUtil.PackUShortInArray(spriteId, bytes, ref writeIndex);
        bytes[writeIndex++] = SpriteInstructionUtil.PackSpriteParametersIntoByte(tileWidth, tileHeight, flipX, flipY);

        sizeCounter += 3;
      }
      // None compression
      else
      {
        // None layout: five bytes before the count, with the id and the packed parameters each
        // written as a ushort.
        bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(InstructionType.BatchDrawSprite, InstructionCompression.None);
        InstructionUtil.PackUShortInArray(spriteId, bytes, ref writeIndex);
        InstructionUtil.PackUShortInArray(SpriteInstructionUtil.PackSpriteParametersIntoUShort(tileWidth, tileHeight, flipX, flipY), bytes, ref writeIndex);

        sizeCounter += 4;
      }

      // Count determines how many coordinates follow
      bytes[writeIndex++] = spriteCount;
      sizeCounter++;

      // This check runs after the count byte is written. On a throw, writeIndex has already moved
      // past the header and the count.
      if (spriteCount > 127)
      {
        throw new ArgumentOutOfRangeException("Maximum batch size is 127");
      }

      // Write coordinates
      int coordinatesSize = spriteCount * 2;
      // drawCoordPairs must hold at least spriteCount * 2 bytes, for example 6 bytes for 3
      // sprites.
      Array.Copy(drawCoordPairs, 0, bytes, writeIndex, coordinatesSize);
      writeIndex += coordinatesSize;

      // For example, High compression with 3 sprites gives 6 coordinate bytes plus 1 + 2 + 1,
      // which is 10 bytes.
      return coordinatesSize + sizeCounter;
    }

    public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
    {
      // Reading starts after the type byte, which Serialize wrote but this method never reads. The
      // compression must be the one Serialize chose, or every later field is read at the wrong
      // offset.
      switch (compression)
      {
        case InstructionCompression.High:
          spriteId = bytes[readIndex++]; // 8 bits
          SpriteInstructionUtil.UnpackSpriteParametersFromByte(
            bytes[readIndex++],
            out tileWidth, out tileHeight, out flipX, out flipY);
          break;
        case InstructionCompression.Medium:
          spriteId = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
          SpriteInstructionUtil.UnpackSpriteParametersFromByte(
            bytes[readIndex++],
            out tileWidth, out tileHeight, out flipX, out flipY);
          break;
        case InstructionCompression.None:
          spriteId = InstructionUtil.UnpackUShortFromArray(bytes, ref readIndex);
          // C# evaluates arguments left to right, so the earlier of the two bytes is passed first.
          SpriteInstructionUtil.UnpackSpriteParametersFromUShort(InstructionUtil.UnpackUShort(bytes[readIndex++], bytes[readIndex++]), out tileWidth, out tileHeight, out flipX, out flipY);
          break;
        default:
          throw new NotImplementedException();
      }

      spriteCount = bytes[readIndex++];

      int coordinatesSize = spriteCount * 2;
      // Allocates a new array of exactly count * 2 bytes on every call, so the instruction stops
      // sharing any earlier buffer.
      drawCoordPairs = new byte[coordinatesSize];
      Array.Copy(bytes, readIndex, drawCoordPairs, 0, coordinatesSize);
      readIndex += coordinatesSize;
    }

    public override string ToString()
    {
      return $"[BatchDrawSpriteInstruction spriteId={spriteId}, tileWidth/Height=({tileWidth},{tileHeight}), flipX/Y=({flipX},{flipY}) spriteCount={spriteCount}]";
    }

    /// <summary>
    /// Compares the header fields and the used coordinate bytes. A type mismatch returns false
    /// before the cast, so the cast never yields null there.
    /// </summary>
    public override bool Matches<TInstruction>(TInstruction otherInstruction)
    {
      if (otherInstruction.Type != this.Type)
      {
        return false;
      }

      var typedInstruction = otherInstruction as BatchDrawSpriteInstruction;
      // A buffer set through SetCoords can be longer than count * 2 bytes, so equal instructions
      // may differ beyond that point.
      return spriteId == typedInstruction.spriteId
        && tileWidth == typedInstruction.tileWidth
        && tileHeight == typedInstruction.tileHeight
        && flipX == typedInstruction.flipX
        && flipY == typedInstruction.flipY
        && spriteCount == typedInstruction.spriteCount
        && drawCoordPairs.Take(spriteCount * 2).SequenceEqual(typedInstruction.drawCoordPairs.Take(spriteCount * 2));
    }

    /// <summary>
    /// Covers the sprite id, tile size and flips only. The count and the coordinates are not part
    /// of this hash.
    /// </summary>
    public int GetSpriteParametersHashCode()
    {
      return SpriteInstructionUtil.GetSpriteParametersHashCode(spriteId, tileWidth, tileHeight, flipX, flipY);
    }
  }
}
