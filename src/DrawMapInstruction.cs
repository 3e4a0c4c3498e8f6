/*
 * Draws a tile map, a width by height grid with one sprite-id byte per tile, at an x,y position.
 * It is written as a type byte, x, y, width and height, followed by width * height id bytes in
 * order.
 */
using System;
using System.Linq;

namespace Meldator.NeoRetroBox
{
  public class DrawMapInstruction : Instruction
  {
    public override InstructionType Type => InstructionType.DrawMap;

    /// <summary>
    /// Sprite Ids to use in the map, one per tile
    /// </summary>
    public byte[] spriteIds;
    /// <summary>
    /// X position to draw the map at
    /// </summary>
    public byte x;
    /// <summary>
    /// Y position to draw the map at
    /// </summary>
    public byte y;
    /// <summary>
    /// Width of the map in tiles
    /// </summary>
    public byte width;
    /// <summary>
    /// Height of the map in tiles
    /// </summary>
    public byte height;

    /// <summary>
    /// Stores the caller's array by reference. It must hold at least width * height ids.
    /// </summary>
    public void SetValues(byte[] spriteIds, byte x, byte y, byte width, byte height)
    {
      this.spriteIds = spriteIds;
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    public override string ToString()
    {
      return $"[DrawMapInstruction x={x},y={y} width={width}, height={height}]";
    }

    public override int Serialize(byte[] bytes, ref int writeIndex)
    {
      bytes[writeIndex++] = InstructionUtil.PackTypeAndCompression(InstructionType.DrawMap, InstructionCompression.None);
      bytes[writeIndex++] = this.x;
      bytes[writeIndex++] = this.y;
      bytes[writeIndex++] = this.width;
      bytes[writeIndex++] = this.height;

      // For a 4 by 3 map, 12 id bytes are copied and the method returns 17.
      int spriteIdsSize = width * height;
      Array.Copy(spriteIds, 0, bytes, writeIndex, spriteIdsSize);
      writeIndex += spriteIdsSize;

      return spriteIdsSize + 5;
    }

    public override void Deserialize(InstructionCompression compression, byte[] bytes, ref int readIndex)
    {
      // Runs the base class's Deserialize on the same readIndex before the fields here are read,
      // so anything it consumes shifts where x is read from.
      base.Deserialize(compression, bytes, ref readIndex);

      this.x = bytes[readIndex++];
      this.y = bytes[readIndex++];
      this.width = bytes[readIndex++];
      this.height = bytes[readIndex++];

      int size = this.width * this.height;
      // Reuses the existing array when it is already the right size and allocates a new one
      // otherwise. A reused array may be one that was passed to SetValues, and it is overwritten
      // here.
      if (this.spriteIds == null || this.spriteIds.Length != size)
      {
        this.spriteIds = new byte[size];
      }

      Array.Copy(bytes, readIndex, this.spriteIds, 0, size);
      readIndex += size;
    }

    public override bool Matches<TInstruction>(TInstruction instruction)
    {
      if (instruction.Type != this.Type)
      {
        return false;
      }

      var typedInstruction = instruction as DrawMapInstruction;

      // spriteIds is compared over its full length, not just width * height.
      return x == typedInstruction.x
        && y == typedInstruction.y
        && width == typedInstruction.width
        && height == typedInstruction.height
        && spriteIds.SequenceEqual(typedInstruction.spriteIds);
    }
  }
}
