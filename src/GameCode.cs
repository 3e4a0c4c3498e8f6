namespace Meldator.NeoRetroBox
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Base for a game script. Subclasses implement the lifecycle hooks and use the protected
    /// helpers, which only queue commands into the frame buffer; nothing here touches pixels
    /// directly.
    /// </summary>
    public abstract class GameCode : IMapSet
    {
        protected FrameBuffer frameBuffer;
        protected GameContent gameContent;
        protected GameParameters gameParameters;
        protected int frame;
        protected InputState input;
        protected bool drawRateLimitActive;
        protected int drawRateLimitFPSInterval;
        protected int drawRateLimitFPSCounter;

        internal MapData map;

        private byte[] mapSpriteIds;

        public GameCode(GameParameters gameParameters, GameContent gameContent, FrameBuffer frameBuffer)
        {
            this.gameParameters = gameParameters;
            this.gameContent = gameContent;
            this.frameBuffer = frameBuffer;

            // Tile map is 128 columns by 64 rows, 8192 tiles in all.
            this.map = new MapData(128, 64);

            // Scratch buffer for Map(), filled with one byte per visible tile each call. Its 4096
            // entries cover the visible tiles only, not the whole 8192-tile map.
            this.mapSpriteIds = new byte[4096];

            // Called from the base constructor, so Initialize runs before any field set in a
            // subclass constructor body.
            this.Initialize();
        }

        protected abstract void Initialize();

        protected abstract void Update();

        protected abstract void Draw();

        protected abstract void OnStartGame();

        protected abstract void OnStopGame();

        protected void Cls(int colorId = 0)
        {
            this.frameBuffer.Cls((byte)colorId);
        }

        protected void Camera()
        {
            this.frameBuffer.Camera(0, 0);
        }

        protected void Camera(int cameraX, int cameraY)
        {
            this.frameBuffer.Camera(cameraX, cameraY);
        }

        protected void Camera(Vector2 cameraPosition)
        {
            this.frameBuffer.Camera(cameraPosition.x, cameraPosition.y);
        }

        protected void FillRect(float x, float y, float width, float height, int colorId)
        {
            // Every draw helper tests its bounds against the screen first, so off-screen commands
            // are never added to the frame buffer.
            if(this.frameBuffer.OverlapsScreen( this.frameBuffer.GetBounds(x, y, width, height) ) )
                this.frameBuffer.FillRect(x, y, width, height, (byte)colorId);
        }

        protected void Opacity(float opacity)
        {
            this.frameBuffer.SetOpacity(opacity);
        }

        /// <summary>
        /// Draws a sprite that is 1x1 tile, alternatively use the full method where you can specify the width and height if it's more than 1x1 tiles
        /// </summary>
        /// <param name="spriteId"></param>
        /// <param name="drawX"></param>
        /// <param name="drawY"></param>
        protected void Spr(int spriteId, float drawX, float drawY, bool flipX = false, bool flipY = false)
        {
           this.Spr(spriteId, drawX, drawY, Constants.SPRITE_DEFAULT_TILE_WIDTH, Constants.SPRITE_DEFAULT_TILE_HEIGHT, flipX, flipY);
        }

        /// <summary>
        /// Draws a sprite with any width or height (in tile size). Whatever you specify in the width and height will be drawn starting at the drawX, and drawY position in the screen.
        /// </summary>
        /// <param name="spriteId"></param>
        /// <param name="drawX"></param>
        /// <param name="drawY"></param>
        /// <param name="width">How wide the sprite is, considering more than 1 sprites to be next to each other left to right</param>
        /// <param name="height">How high the sprite is, considering more than 1 sprites to be under each other top to bottom</param>
        protected void Spr(int spriteId, float drawX, float drawY, int width, int height, bool flipX = false, bool flipY = false)
        {
            // The bounds use the sheet's tile size, so width 2 with 8-pixel tiles tests a
            // 16-pixel-wide area.
            SpriteData spriteDataContainer = gameContent.spriteDataObject.spriteData;
            Rect spriteIdBounds = this.frameBuffer.GetBounds(
                drawX, 
                drawY, 
                width * spriteDataContainer.tileWidth, 
                height * spriteDataContainer.tileHeight);

            if ( this.frameBuffer.OverlapsScreen( spriteIdBounds ) )
                this.frameBuffer.DrawSprite((ushort)spriteId, drawX, drawY, width, height, flipX, flipY);
        }

        /// <summary>
        /// Collects a sprite draw of the given size (in tiles) into a batch and executes it through the frame buffer.
        /// </summary>
        /// <param name="spriteId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected void BatchCollectAndExecuteSpr(int spriteId, int width = Constants.SPRITE_DEFAULT_TILE_WIDTH, int height = Constants.SPRITE_DEFAULT_TILE_HEIGHT, bool flipX = false, bool flipY = false)
        {
            // Width and height are cast to byte, so values above 255 wrap.
            this.frameBuffer.BatchCollectAndExecuteDrawSprite((ushort)spriteId, (byte)width, (byte)height, flipX, flipY);
        }

        protected void SSpr(float drawX, float drawY, int spriteSheetX, int spriteSheetY, int spriteSheetW, int spriteSheetH)
        {
            this.SSpr(drawX, drawY, spriteSheetX, spriteSheetY, spriteSheetW, spriteSheetH, spriteSheetW, spriteSheetH);
        }

        protected void SSpr(float drawX, float drawY, int spriteSheetX, int spriteSheetY, int spriteSheetW, int spriteSheetH, int drawWidth, int drawHeight, bool flipX = false, bool flipY = false)
        {
            Rect destinationRect = this.frameBuffer.GetBounds(drawX, drawY, drawWidth, drawHeight);
            
            if (this.frameBuffer.OverlapsScreen(destinationRect))
                this.frameBuffer.DrawSpriteSheet(drawX, drawY, spriteSheetX, spriteSheetY, spriteSheetW, spriteSheetH, drawWidth, drawHeight, flipX, flipY);
        }
        
        protected void SprO(int spriteId, float drawX, float drawY, byte outlineColor = 0, bool flipX = false, bool flipY = false)
        {
            SprO(spriteId, drawX, drawY, outlineColor, Constants.SPRITE_DEFAULT_TILE_WIDTH, Constants.SPRITE_DEFAULT_TILE_HEIGHT, flipX, flipY);
        }

        protected void SprO(int spriteId, float drawX, float drawY, byte outlineColor, int width, int height, bool flipX = false, bool flipY = false)
        {
            SpriteData spriteDataContainer = gameContent.spriteDataObject.spriteData;
            // The extra 1 widens the bounds for the one-pixel outline, so a sprite just off screen
            // whose outline still shows is drawn.
            Rect spriteIdBounds = this.frameBuffer.GetBounds(
                drawX,
                drawY, 
                width * spriteDataContainer.tileWidth, 
                height * spriteDataContainer.tileHeight, 
                1);

            if (this.frameBuffer.OverlapsScreen(spriteIdBounds))
                this.frameBuffer.DrawSpriteWithOutline((ushort)spriteId, drawX, drawY, outlineColor, width, height, flipX, flipY);
        }

        /// <summary>
        /// Draws a Line
        /// </summary>
        /// <param name="startX">Start X</param>
        /// <param name="startY">Start Y</param>
        /// <param name="endX">End X</param>
        /// <param name="endY">End Y</param>
        /// <param name="color">Line Color</param>
        protected void Line(float startX, float startY, float endX, float endY, byte color)
        {
            // The endpoints are ordered so the bounds get a non-negative size whichever way the
            // line runs. For example, from (10,5) to (2,9) gives x 2, width 8, y 5, height 4.
            float calcX, calcW;
            if (startX < endX)
            {
                calcX = startX;
                calcW = endX - startX;
            }
            else
            {
                calcX = endX;
                calcW = startX - endX;
            }

            float calcY, calcH;
            if (startY < endY)
            {
                calcY = startY;
                calcH = endY - startY;
            }
            else
            {
                calcY = endY;
                calcH = startY - endY;
            }
            
            Rect destinationRect = this.frameBuffer.GetBounds(calcX, calcY, calcW, calcH);

            if (this.frameBuffer.OverlapsScreen(destinationRect))
                this.frameBuffer.DrawLine(startX, startY, endX, endY, color);
        }

        /// <summary>
        /// Prints specified text at the x,y position, with the specified color and default font size
        /// </summary>
        /// <param name="text">The string to print</param>
        /// <param name="drawX">Where to draw</param>
        /// <param name="drawY">Where to draw</param>
        /// <param name="color">The color of the text</param>
        protected void Print(string text, float drawX, float drawY, int color)
        {
            this.Print(text, drawX, drawY, color, 0);
        }

        protected void Print(string text, float drawX, float drawY, int color, int fontId)
        {
            FontData fontData = gameContent.GetFontData(fontId);

            // The bounds must be measured on the same filtered text that is drawn, or stripped
            // characters would widen the box.
            string validText = gameContent.skipTextFormatting ? text : FontDataUtility.RemoveUnsupportedCharacters(fontData, text);

            // The box is the longest line times the glyph width by the line count times the glyph
            // height. For example, two lines of 3 and 5 characters in a 4x6 font give 20 by 12.
            TextInstructionUtil.GetCharactersWideAndLineCount(validText, out int longestNumCharacterLine, out int numLines);
            Rect destinationRect = this.frameBuffer.GetBounds(
                drawX, 
                drawY, 
                longestNumCharacterLine * fontData.tileWidth, 
                numLines * fontData.tileHeight);

            if (this.frameBuffer.OverlapsScreen(destinationRect))
                this.frameBuffer.DrawText(validText, drawX, drawY, (byte)color, (byte)fontId);
        }

        protected void PrintShadow(string text, float drawX, float drawY, int color, int shadowColor, int shadowX = 1, int shadowY = 1, int fontId = 0)
        {
            // With no offset the shadow would sit under the text, so it falls back to a plain
            // Print.
            if (shadowX == 0 && shadowY == 0)
            {
                this.Print(text, drawX, drawY, color, fontId);
                return;
            }

            FontData fontData = gameContent.GetFontData(fontId);

            string validText = gameContent.skipTextFormatting ? text : FontDataUtility.RemoveUnsupportedCharacters(fontData, text);

            TextInstructionUtil.GetCharactersWideAndLineCount(validText, out int longestNumCharacterLine, out int numLines);
            Rect destinationRect = this.frameBuffer.GetBounds(
                drawX, 
                drawY, 
                longestNumCharacterLine * fontData.tileWidth, 
                numLines * fontData.tileHeight, 
                shadowX, 
                shadowY);

            if (this.frameBuffer.OverlapsScreen(destinationRect))
                this.frameBuffer.DrawTextWithShadow(validText, drawX, drawY, (byte)color, (byte)shadowColor, shadowX, shadowY, (byte)fontId);
        }

        protected void PrintO(string text, float drawX, float drawY, int color, int outlineColor = 0, int fontId = 0)
        {
            FontData fontData = gameContent.GetFontData(fontId);

            string validText = gameContent.skipTextFormatting ? text : FontDataUtility.RemoveUnsupportedCharacters(fontData, text);

            TextInstructionUtil.GetCharactersWideAndLineCount(validText, out int longestNumCharacterLine, out int numLines);
            Rect destinationRect = this.frameBuffer.GetBounds(
                drawX, 
                drawY, 
                longestNumCharacterLine * fontData.tileWidth, 
                numLines * fontData.tileHeight, 
                1);

            if (this.frameBuffer.OverlapsScreen(destinationRect))
                this.frameBuffer.DrawTextWithOutline(validText, drawX, drawY, (byte)color, (byte)outlineColor, (byte)fontId);
        }

        /// <summary>
        /// Sets a value in the tile map data
        /// </summary>
        /// <param name="x">tile x position</param>
        /// <param name="y">tile y position</param>
        /// <param name="value"></param>
        public void MSet(int x, int y, int value)
        {
            this.map.Set(x, y, value);
        }

        /// <summary>
        /// Gets a value from the tile map data
        /// </summary>
        /// <param name="x">tile x position</param>
        /// <param name="y">tile y position</param>
        public int MGet(int x, int y)
        {
            return this.map.Get(x, y);
        }

        /// <summary>
        /// Sets a pixel to be drawn on the screen. **BEST TO AVOID USING OR ONLY USE MODERATELY!** Intended for something like an FPS engine renderer, or a render system for textures or rotated or zoomed shapes, or blended pixels, or something like Mode 7. Normally avoid using this and instead favour drawing sprites or filled shapes.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="color"></param>
        public void PSet(float x, float y, byte color)
        {
            if (this.frameBuffer.OverlapsScreen(this.frameBuffer.GetBounds(x, y, 1, 1)))
                this.frameBuffer.SetPixel(x, y, color);
        }

        public void BatchCollectPSet(byte colorId)
        {
            this.frameBuffer.BatchCollectSetPixel(colorId);
        }

        public void BatchExecutePSet(byte colorId)
        {
            this.frameBuffer.BatchExecuteSetPixel(colorId);
        }

        public void BatchCollectPSetAllColors()
        {
            this.frameBuffer.BatchCollectSetPixelAllColors();
        }

        public void BatchExecutePSetAllColors()
        {
            this.frameBuffer.BatchExecuteSetPixelAllColors();
        }

        /// <summary>
        /// Draws the visible part of the map based on the MGet and MSet tile data. This draws tile sprite ids and the map starts at 0,0, offset by the camera.
        /// </summary>
        protected void Map()
        {
            // Map() walks every tile, keeps only those on screen, and records the rectangle they
            // span together with their sprite ids in row-major order.
            int spriteIdCount = 0;

            // These start at the extremes so the first visible tile sets them. If no tile is
            // visible they stay there, and nothing is drawn.
            int startDrawingXIndex = int.MaxValue;
            int startDrawingYIndex = int.MaxValue;
            int endDrawingXIndex = int.MinValue;
            int endDrawingYIndex = int.MinValue;

            SpriteData spriteDataContainer = gameContent.spriteDataObject.spriteData;
            for (int tileY = 0; tileY < map.height; ++tileY)
            {
                for (int tileX = 0; tileX < map.width; ++tileX)
                {
                    float drawX = tileX * spriteDataContainer.tileWidth - frameBuffer.cameraX;
                    float drawY = tileY * spriteDataContainer.tileHeight - frameBuffer.cameraY;

                    // A tile counts as visible if any part of it touches the screen. With 8-pixel
                    // tiles and cameraX 4, tile 0 is at drawX -4 and is kept.
                    if (drawX > gameContent.resolutionWidth || drawY > gameContent.resolutionHeight || drawX + spriteDataContainer.tileWidth< 0 || drawY + spriteDataContainer.tileHeight < 0) // Cull what isn't in the screen
                        continue;

                    if (tileX < startDrawingXIndex)
                        startDrawingXIndex = tileX;

                    if (tileX > endDrawingXIndex)
                        endDrawingXIndex = tileX;

                    if (tileY < startDrawingYIndex)
                        startDrawingYIndex = tileY;

                    if (tileY > endDrawingYIndex)
                        endDrawingYIndex = tileY;

                    int mapSpriteId = MGet(tileX, tileY);
                    if ( mapSpriteId > Constants.NO_MAP_TILE )
                    {
                        // Ids are stored as bytes, so anything above 255 is rejected rather than
                        // silently wrapped.
                        if ( mapSpriteId > 255 )
                        {
                            throw new MapSpriteOutOfRangeException(mapSpriteId);
                        }
                        // Actual sprite record found
                        mapSpriteIds[spriteIdCount++] = (byte)mapSpriteId;
                    }
                    else
                    {
                        // Empty map data fills with sprite zero (unset tiles in the map data record will always be zero)
                        mapSpriteIds[spriteIdCount++] = Constants.NO_MAP_TILE;
                    }
                }
            }

            if (spriteIdCount == 0)
                return;

            // Counts are inclusive, so tiles 2 to 5 give 4 columns.
            int numColumns = endDrawingXIndex - startDrawingXIndex + 1;
            int numRows = endDrawingYIndex - startDrawingYIndex + 1;
            // The origin is given in map pixels without the camera offset.
            this.frameBuffer.DrawMap(this.mapSpriteIds, startDrawingXIndex * spriteDataContainer.tileWidth, startDrawingYIndex * spriteDataContainer.tileHeight, numColumns, numRows);
        }

        public float Rnd()
        {
            return UnityEngine.Random.value;
        }

        public float Rnd(float max)
        {
            // Unity's float Range includes both ends, so max itself can be returned.
            return UnityEngine.Random.Range(0, max);
        }

        public float Rnd(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        public int Flr(float v)
        {
            return Mathf.FloorToInt(v);
        }

        public int Ceil(float v)
        {
            return Mathf.CeilToInt(v);
        }

        public int Min(int a, int b)
        {
            return Mathf.Min(a, b);
        }

        public int Max(int a, int b)
        {
            return Mathf.Max(a, b);
        }

        public int Abs(int v)
        {
            return Mathf.Abs(v);
        }

        public float Lerp(float a, float b, float t)
        {
            return Mathf.Lerp(a, b, t);
        }

        public void Sfx(byte sfx)
        {
            this.frameBuffer.PlaySoundEffect(sfx);
        }

        public void Music(byte musicId)
        {
            this.frameBuffer.PlayMusic(musicId);
        }

        public void Track(string eventName, Dictionary<string, object> parameters = null)
        {
            this.gameParameters.tracking?.TrackRetroBox(eventName, parameters);
        }

        public void DSet(int id, int value)
        {
            // With no persistence set, writes are dropped and DGet returns 0.
            this.gameParameters.dataPersistence?.SetData(id, value);
        }

        public int DGet(int id)
        {
            if (this.gameParameters.dataPersistence != null)
                return this.gameParameters.dataPersistence.GetData(id);
            return 0;
        }

        /// <summary>
        /// Limit the update of the drawing to every frame in the interval given, this if purely for the drawing order operations in order to save some CPU time on performing operations that are not visible anyway.
        /// </summary>
        /// <param name="fps">Drawing is only done on frames where the draw rate limit frame counter modulus (%) of this parameter is zero</param>
        protected void EnableDrawRateLimit(int fps)
        {
            this.drawRateLimitActive = true;
            this.drawRateLimitFPSInterval = fps;
            // The counter restarts, so the first drawn frame comes fps updates after enabling.
            this.drawRateLimitFPSCounter = 0;
        }

        protected void DisableDrawRateLimit()
        {
            this.drawRateLimitActive = false;
        }

        public void CallUpdate(InputState input)
        {
            this.input = input;
            this.frame++;
            if (this.drawRateLimitActive)
            {
                // The counter only advances while the limit is active, so the phase holds while
                // disabled.
                this.drawRateLimitFPSCounter++;
            }
            this.Update();
        }

        public void CallDraw()
        {
            if (this.drawRateLimitActive)
            {
                // With interval 3, Draw runs on counter values 3, 6, 9 and so on.
                if (this.drawRateLimitFPSCounter % this.drawRateLimitFPSInterval != 0)
                    return;
            }
            this.Draw();
        }

        public void CallReset()
        {
            this.Reset();
        }

        protected virtual void Reset()
        {
            this.Camera(0, 0);
        }

        protected void StartGame()
        {
            this.OnStartGame();
        }

        protected void StopGame()
        {
            this.OnStopGame();
        }
    }
}
