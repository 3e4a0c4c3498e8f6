/*
 * Turns a frame's list of instruction objects into colours in ScreenData.pixels. RenderInstruction
 * dispatches on each instruction's type and converts packed byte coordinates to screen coordinates
 * through IUnpackDrawCoordinates. Every write ends in SetPixel, which clips to the screen and
 * blends by the current opacity. Sprites, sheet regions and text are first built into a reusable
 * scratch image of colour ids, and DrawImage then copies that image to the screen with an optional
 * one-pixel outline. Opacity carries from one instruction to the next and is reset to opaque at
 * the start of each RenderInstructions call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// Draws a frame's drawing instructions into the screen's pixels, clipped to the screen. Sound
    /// and music instructions are AudioController's and are passed over.
    /// </summary>
    public class RenderController
    {
        /// <summary>
        /// Full coverage; at this value SetPixel writes the palette colour without blending.
        /// </summary>
        private const byte OPAQUE = 255;
        /// <summary>
        /// Marks an empty pixel in the scratch image, and no outline for DrawImage.
        /// </summary>
        private const int NONE = -1;

        private readonly SpriteDataObject spriteDataObject;
        private readonly IFontDataSource fontDataSource;
        private readonly IDrawData palette;
        /// <summary>
        /// Turns the packed byte coordinates stored in instructions into screen pixels; every
        /// instruction goes through it except the all-colours pixel batch.
        /// </summary>
        private readonly IUnpackDrawCoordinates unpackDrawCoordinates;
        /// <summary>
        /// Target of all drawing: width, height and the row-major pixels array.
        /// </summary>
        private readonly ScreenData screenData;

        /// <summary>
        /// How much each pixel covers what is under it, 255 being opaque.
        /// </summary>
        private byte opacity;
        /// <summary>
        /// Colour ids of the sprite or text being drawn, row by row; grows as needed.
        /// </summary>
        private int[] image = new int[0];

        public RenderController(SpriteDataObject spriteDataObject, IFontDataSource fontDataSource, IDrawData palette, IUnpackDrawCoordinates unpackDrawCoordinates, ScreenData screenData)
        {
            this.spriteDataObject = spriteDataObject;
            this.fontDataSource = fontDataSource;
            this.palette = palette;
            this.unpackDrawCoordinates = unpackDrawCoordinates;
            this.screenData = screenData;
        }

        public void RenderInstructions(List<Instruction> instructions)
        {
            this.RenderInstructions(instructions, instructions.Count);
        }

        /// <summary>
        /// Renders the first count instructions; each call starts opaque.
        /// </summary>
        public void RenderInstructions(List<Instruction> instructions, int count)
        {
            // Reset here so an opacity set by an earlier call does not carry over.
            this.opacity = OPAQUE;
            // Instructions run in list order and later ones paint over earlier ones, so list order
            // is draw order.
            for (int i = 0; i < count; i++)
            {
                this.RenderInstruction(instructions[i]);
            }
        }

        private int X(byte packedX) => this.unpackDrawCoordinates.UnpackXToScreen(packedX);

        private int Y(byte packedY) => this.unpackDrawCoordinates.UnpackYToScreen(packedY);

        private void RenderInstruction(Instruction instruction)
        {
            // A type with no case here draws nothing; sound and music are listed only to make that
            // explicit.
            switch (instruction)
            {
                case ClearInstruction clear:
                    // Goes through SetPixel like any fill, so a clear issued under reduced opacity
                    // blends with the old screen.
                    this.FillRect(0, 0, this.screenData.width, this.screenData.height, clear.colorId);
                    break;
                case OpacityInstruction opacityInstruction:
                    // Applies to every following instruction until the next opacity instruction or
                    // the end of this call.
                    this.opacity = opacityInstruction.opacity;
                    break;
                case FillRectInstruction fillRect:
                    this.FillRect(this.X(fillRect.drawX), this.Y(fillRect.drawY), fillRect.width, fillRect.height, fillRect.color);
                    break;
                case SetPixelInstruction setPixel:
                    this.SetPixel(this.X(setPixel.drawX), this.Y(setPixel.drawY), setPixel.color);
                    break;
                case BatchSetPixelInstruction batchSetPixel:
                    // drawCoordPairs holds x, y, x, y and so on; pixelCount pairs are read, all
                    // drawn in one colour.
                    for (int i = 0; i < batchSetPixel.pixelCount * 2; i += 2)
                        this.SetPixel(this.X(batchSetPixel.drawCoordPairs[i]), this.Y(batchSetPixel.drawCoordPairs[i + 1]), batchSetPixel.color);
                    break;
                case BatchSetPixelAllColorsInstruction batchSetPixelAllColors:
                    // These coordinates are screen coordinates already.
                    byte[] sets = batchSetPixelAllColors.drawCoordAndColorSets;
                    // Each pixel is three bytes, x, y and its own colour id, so these coordinates
                    // stop at 255.
                    for (int i = 0; i < batchSetPixelAllColors.numberOfPixels * 3; i += 3)
                        this.SetPixel(sets[i], sets[i + 1], sets[i + 2]);
                    break;
                case DrawLineInstruction line:
                    this.DrawLine(this.X(line.startX), this.Y(line.startY), this.X(line.endX), this.Y(line.endY), line.color);
                    break;
                case DrawSpriteInstruction sprite:
                    this.DrawSprite(sprite.spriteId, this.X(sprite.drawX), this.Y(sprite.drawY), sprite.tileWidth, sprite.tileHeight, sprite.flipX, sprite.flipY, NONE);
                    break;
                case BatchDrawSpriteInstruction batchSprite:
                    // The same sprite, size and flips are drawn at every position; only the
                    // coordinate pairs differ.
                    for (int i = 0; i < batchSprite.spriteCount * 2; i += 2)
                        this.DrawSprite(batchSprite.spriteId, this.X(batchSprite.drawCoordPairs[i]), this.Y(batchSprite.drawCoordPairs[i + 1]), batchSprite.tileWidth, batchSprite.tileHeight, batchSprite.flipX, batchSprite.flipY, NONE);
                    break;
                case DrawSpriteWithOutlineInstruction outlinedSprite:
                    this.DrawSprite(outlinedSprite.spriteId, this.X(outlinedSprite.drawX), this.Y(outlinedSprite.drawY), outlinedSprite.tileWidth, outlinedSprite.tileHeight, outlinedSprite.flipX, outlinedSprite.flipY, outlinedSprite.outlineColor);
                    break;
                case DrawSpriteSheetInstruction sheet:
                    // The sheet region may differ in size from the drawn size, which is how this
                    // instruction scales.
                    this.FillImageFromSheet(sheet.spriteSheetX, sheet.spriteSheetY, sheet.spriteSheetW, sheet.spriteSheetH, sheet.drawWidth, sheet.drawHeight, sheet.flipX, sheet.flipY);
                    this.DrawImage(this.X(sheet.drawX), this.Y(sheet.drawY), sheet.drawWidth, sheet.drawHeight, NONE);
                    break;
                case DrawTextInstruction text:
                    this.DrawText(text.text, this.X(text.drawX), this.Y(text.drawY), text.color, text.fontId, NONE);
                    break;
                case DrawTextWithShadowInstruction shadowText:
                    // The shadow goes first, so the text covers it where they meet.
                    int shadowX = this.X(shadowText.drawX) + MathUtil.UnpackSignedByte(shadowText.shadowX);
                    // Both shadow offsets are signed values packed into bytes, added after the
                    // base position is unpacked.
                    int shadowY = this.Y(shadowText.drawY) + MathUtil.UnpackSignedByte(shadowText.shadowY);
                    this.DrawText(shadowText.text, shadowX, shadowY, shadowText.shadowColor, shadowText.fontId, NONE);
                    this.DrawText(shadowText.text, this.X(shadowText.drawX), this.Y(shadowText.drawY), shadowText.color, shadowText.fontId, NONE);
                    break;
                case DrawTextWithOutlineInstruction outlinedText:
                    // The outline goes round the whole string's scratch image, so it traces the
                    // lit pixels of all glyphs together.
                    this.DrawText(outlinedText.text, this.X(outlinedText.drawX), this.Y(outlinedText.drawY), outlinedText.color, outlinedText.fontId, outlinedText.outlineColor);
                    break;
                case DrawMapInstruction map:
                    this.DrawMap(map);
                    break;
                case PlaySoundEffectInstruction _:
                case PlayMusicInstruction _:
                    break;
            }
        }

        private void SetPixel(int x, int y, int colorId)
        {
            // Anything off screen is dropped here, so callers may pass coordinates outside the
            // screen, negative ones included.
            if (x < 0 || y < 0 || x >= this.screenData.width || y >= this.screenData.height)
                return;

            // Row-major: y = 2 on a 128-wide screen starts at index 256.
            int index = y * this.screenData.width + x;
            Color32 color = this.palette.GetColor(colorId);
            if (this.opacity != OPAQUE)
            {
                Color32 under = this.screenData.pixels[index];
                // Alpha is blended like the colour channels.
                color = new Color32(this.Blend(under.r, color.r), this.Blend(under.g, color.g), this.Blend(under.b, color.b), this.Blend(under.a, color.a));
            }
            this.screenData.pixels[index] = color;
        }

        /// <summary>
        /// Linear mix in integers. Under 0 and over 255 at opacity 128 give 0 + 255 * 128 / 255 =
        /// 128. Under 200 and over 100 give 200 + (-12800 / 255) = 200 - 50 = 150, the division
        /// truncating toward zero.
        /// </summary>
        private byte Blend(byte under, byte over)
        {
            return (byte)(under + (over - under) * this.opacity / OPAQUE);
        }

        private void FillRect(int x, int y, int width, int height, byte colorId)
        {
            // A zero or negative width or height fills nothing.
            for (int pixelY = y; pixelY < y + height; pixelY++)
                for (int pixelX = x; pixelX < x + width; pixelX++)
                    this.SetPixel(pixelX, pixelY, colorId);
        }

        /// <summary>
        /// Both ends are drawn.
        /// </summary>
        private void DrawLine(int x0, int y0, int x1, int y1, byte colorId)
        {
            // Integer line stepping with one error term for all directions: dx is positive, dy
            // negative, and each step moves along x, y or both. From (0,0) to (3,1) the error
            // starts at 2, and the points drawn are (0,0), (1,0), (2,1) and (3,1).
            int dx = Mathf.Abs(x1 - x0);
            int dy = -Mathf.Abs(y1 - y0);
            int stepX = x0 < x1 ? 1 : -1;
            int stepY = y0 < y1 ? 1 : -1;
            int error = dx + dy;
            while (true)
            {
                this.SetPixel(x0, y0, colorId);
                if (x0 == x1 && y0 == y1)
                    break;
                int doubleError = 2 * error;
                if (doubleError >= dy)
                {
                    error += dy;
                    x0 += stepX;
                }
                if (doubleError <= dx)
                {
                    error += dx;
                    y0 += stepY;
                }
            }
        }

        private void DrawSprite(int spriteId, int x, int y, int tilesWide, int tilesHigh, bool flipX, bool flipY, int outlineColor)
        {
            SpriteData spriteData = this.spriteDataObject.spriteData;
            // Sprite ids count left to right, then down. A 40-wide sheet with 8-pixel tiles has 5
            // tiles a row, so sprite 7 starts at x 16, y 8.
            int tilesPerRow = spriteData.width / spriteData.tileWidth;
            int width = tilesWide * spriteData.tileWidth;
            int height = tilesHigh * spriteData.tileHeight;
            // Source and drawn sizes are equal, so sprites copy one to one; tilesWide and
            // tilesHigh take in neighbouring tiles to the right and below.
            this.FillImageFromSheet(spriteId % tilesPerRow * spriteData.tileWidth, spriteId / tilesPerRow * spriteData.tileHeight, width, height, width, height, flipX, flipY);
            this.DrawImage(x, y, width, height, outlineColor);
        }

        /// <summary>
        /// Scales a region of the sheet to width by height in the scratch image; colour id 0, and
        /// anything outside the sheet, stays empty.
        /// </summary>
        private void FillImageFromSheet(int sheetX, int sheetY, int sheetWidth, int sheetHeight, int width, int height, bool flipX, bool flipY)
        {
            SpriteData spriteData = this.spriteDataObject.spriteData;
            // Only width * height entries are reset; the scratch array may be longer from earlier
            // draws.
            this.ClearImage(width * height);
            for (int y = 0; y < height; y++)
            {
                // Nearest-neighbour by integer division: drawing an 8-pixel row 16 wide, x = 5
                // reads 5 * 8 / 16 = 2, so each source pixel is used twice. A flip mirrors the
                // destination index before scaling.
                int sourceY = sheetY + (flipY ? height - 1 - y : y) * sheetHeight / height;
                for (int x = 0; x < width; x++)
                {
                    int sourceX = sheetX + (flipX ? width - 1 - x : x) * sheetWidth / width;
                    // Reads past the sheet's right or bottom edge are skipped and leave the pixel
                    // empty.
                    if (sourceX >= spriteData.width || sourceY >= spriteData.height)
                        continue;
                    byte colorId = spriteData.colorIds[sourceY * spriteData.width + sourceX];
                    // Sheet colour id 0 is transparent, so palette colour 0 is never copied from
                    // the sheet.
                    if (colorId != 0)
                        this.image[y * width + x] = colorId;
                }
            }
        }

        /// <summary>
        /// Line breaks start a new line; a character the font lacks leaves its cell empty.
        /// </summary>
        private void DrawText(string text, int x, int y, byte colorId, byte fontId, int outlineColor)
        {
            FontData fontData = this.fontDataSource.GetFontData(fontId);
            // The scratch image is columns glyph cells wide and lines glyph cells high.
            TextInstructionUtil.GetCharactersWideAndLineCount(text, out int columns, out int lines);
            int width = columns * fontData.tileWidth;
            int glyphSize = fontData.tileWidth * fontData.tileHeight;
            this.ClearImage(width * lines * fontData.tileHeight);

            int column = 0;
            int line = 0;
            foreach (char c in text)
            {
                if (c == '\n')
                {
                    column = 0;
                    line++;
                    continue;
                }
                // A character the font lacks draws nothing, but the column still advances below,
                // leaving its cell blank.
                if (fontData.TryGetGlyphIndex(c, out int glyphIndex))
                {
                    // Glyphs are stored back to back, glyphSize bytes each, so row r of glyph g
                    // starts at g * glyphSize + r * tileWidth.
                    for (int glyphY = 0; glyphY < fontData.tileHeight; glyphY++)
                        for (int glyphX = 0; glyphX < fontData.tileWidth; glyphX++)
                            if (fontData.glyphs[glyphIndex * glyphSize + glyphY * fontData.tileWidth + glyphX] != 0)
                                this.image[(line * fontData.tileHeight + glyphY) * width + column * fontData.tileWidth + glyphX] = colorId;
                }
                column++;
            }
            this.DrawImage(x, y, width, lines * fontData.tileHeight, outlineColor);
        }

        /// <summary>
        /// A grid of one-tile sprites; Constants.NO_MAP_TILE is an empty cell.
        /// </summary>
        private void DrawMap(DrawMapInstruction map)
        {
            SpriteData spriteData = this.spriteDataObject.spriteData;
            for (int row = 0; row < map.height; row++)
            {
                for (int column = 0; column < map.width; column++)
                {
                    // spriteIds is row-major, with width entries a row.
                    byte spriteId = map.spriteIds[row * map.width + column];
                    // Each cell sits one tile size past the last, measured from the map's unpacked
                    // origin.
                    if (spriteId != Constants.NO_MAP_TILE)
                        this.DrawSprite(spriteId, this.X(map.x) + column * spriteData.tileWidth, this.Y(map.y) + row * spriteData.tileHeight, 1, 1, false, false, NONE);
                }
            }
        }

        private void ClearImage(int size)
        {
            // The array only grows, so once a large text or sprite has been drawn, later draws
            // reuse it without allocating.
            if (this.image.Length < size)
                this.image = new int[size];
            // Empty is NONE rather than 0, so text in colour 0 still draws, while
            // FillImageFromSheet keeps sheet id 0 out by never copying it.
            Array.Fill(this.image, NONE, 0, size);
        }

        private int ImageAt(int x, int y, int width, int height)
        {
            // Returning NONE outside the bounds lets the outline pass look one pixel past each
            // edge without indexing outside the array.
            return x < 0 || y < 0 || x >= width || y >= height ? NONE : this.image[y * width + x];
        }

        /// <summary>
        /// Draws the scratch image at x, y. With an outline colour, each empty pixel that touches a
        /// drawn one, one pixel around it too, takes the outline colour.
        /// </summary>
        private void DrawImage(int x, int y, int width, int height, int outlineColor)
        {
            // NONE is -1 so it cannot clash with a byte colour id. With an outline the loop covers
            // one extra pixel on every side, so an 8 by 8 sprite can cover 10 by 10.
            int border = outlineColor == NONE ? 0 : 1;
            for (int imageY = -border; imageY < height + border; imageY++)
            {
                for (int imageX = -border; imageX < width + border; imageX++)
                {
                    int colorId = this.ImageAt(imageX, imageY, width, height);
                    // An empty pixel takes the outline colour only if one of its four side
                    // neighbours is drawn, so diagonal corners stay empty.
                    if (colorId != NONE)
                    {
                        this.SetPixel(x + imageX, y + imageY, colorId);
                    }
                    else if (border == 1 && (this.ImageAt(imageX - 1, imageY, width, height) != NONE || this.ImageAt(imageX + 1, imageY, width, height) != NONE
                        || this.ImageAt(imageX, imageY - 1, width, height) != NONE || this.ImageAt(imageX, imageY + 1, width, height) != NONE))
                    {
                        this.SetPixel(x + imageX, y + imageY, outlineColor);
                    }
                }
            }
        }
    }
}
