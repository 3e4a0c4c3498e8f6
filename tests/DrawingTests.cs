/*
 * Each test starts a TestScene, draws one frame through the game's calls and checks single screen
 * pixels against palette colours from Color. The expected pixels show the test content's sprites
 * as 4 by 4 tiles. Sprite 1 has colour 1 at its top-left, colour 2 beside it and a transparent
 * bottom-right pixel, and sprite 2 reads as colour 3. Some tests also inspect the frame buffer's
 * instructions to check culling, batching and rebuilding a frame from its bytes.
 */
using UnityEngine;
using Xunit;
using static Meldator.NeoRetroBox.Tests.TestScene;

namespace Meldator.NeoRetroBox.Tests
{
    public class DrawingTests
    {
        [Fact]
        public void ClsMapFillRectSprAndPrintReachTheScreenTexture()
        {
            var scene = new TestScene().Start();
            scene.Game.MSet(2, 1, 2);
            scene.Draw(g => { g.Cls(5); g.Map(); g.FillRect(20, 30, 3, 2, 6); g.Spr(1, 40, 50, 1, 1); g.Print("AB", 60, 70, 7); });

            Assert.Equal(Color(5), scene.Pixel(0, 0));
            // Map cell (2,1) holds sprite 2 and covers x 8 to 11 and y 4 to 7, so (8,4) and (11,7)
            // take colour 3 while (12,4), just past it, keeps the cleared colour.
            Assert.Equal(Color(3), scene.Pixel(8, 4));
            Assert.Equal(Color(3), scene.Pixel(11, 7));
            Assert.Equal(Color(5), scene.Pixel(12, 4));
            // FillRect(20, 30, 3, 2) covers x 20 to 22 and y 30 to 31; (23,30) and (20,32) lie
            // just outside it.
            Assert.Equal(Color(6), scene.Pixel(20, 30));
            Assert.Equal(Color(6), scene.Pixel(22, 31));
            Assert.Equal(Color(5), scene.Pixel(23, 30));
            Assert.Equal(Color(5), scene.Pixel(20, 32));
            // The sprite's top row starts with colour 1 then colour 2.
            Assert.Equal(Color(1), scene.Pixel(40, 50));
            Assert.Equal(Color(2), scene.Pixel(41, 50));
            // The sprite's transparent pixel leaves the cleared colour.
            Assert.Equal(Color(5), scene.Pixel(43, 53));
            Assert.Equal(Color(7), scene.Pixel(60, 70));
            Assert.Equal(Color(5), scene.Pixel(61, 71));
            Assert.Equal(Color(7), scene.Pixel(63, 70));
            Assert.Equal(Color(5), scene.Pixel(64, 70));
        }

        [Fact]
        public void CameraMovesMapAndSprites()
        {
            var scene = new TestScene().Start();
            scene.Game.MSet(2, 0, 2);
            scene.Draw(g => { g.Cls(0); g.Camera(4, 0); g.Map(); g.Spr(2, 14, 10, 1, 1); });

            // Camera(4,0) shifts everything 4 pixels left. Map cell (2,0), at x 8 to 11, lands on
            // 4 to 7, so 8 is clear, and the sprite placed at x 14 lands at 10.
            Assert.Equal(Color(3), scene.Pixel(4, 0));
            Assert.Equal(Color(0), scene.Pixel(8, 0));
            Assert.Equal(Color(3), scene.Pixel(10, 10));
        }

        [Fact]
        public void DrawingIsClippedAtTheScreenEdgesAndOffScreenCallsAreCulled()
        {
            var scene = new TestScene().Start();
            scene.Draw(g => { g.Cls(0); g.FillRect(-2, -2, 4, 4, 6); g.FillRect(126, 126, 4, 4, 7); g.Spr(2, -3, 125, 1, 1); g.FillRect(130, 0, 4, 4, 8); g.Print("A", -2, 50, 7); });

            // The rectangle at (-2,-2) keeps only its on-screen part, x and y 0 to 1.
            Assert.Equal(Color(6), scene.Pixel(0, 0));
            Assert.Equal(Color(6), scene.Pixel(1, 1));
            Assert.Equal(Color(0), scene.Pixel(2, 2));
            Assert.Equal(Color(7), scene.Pixel(127, 127));
            // The sprite at x -3 spans -3 to 0, so only column 0 shows, and its rows 125 to 128
            // are cut at 127.
            Assert.Equal(Color(3), scene.Pixel(0, 125));
            Assert.Equal(Color(3), scene.Pixel(0, 127));
            Assert.Equal(Color(0), scene.Pixel(1, 125));
            Assert.Equal(Color(0), scene.Pixel(1, 50));
            Assert.Equal(Color(7), scene.Pixel(0, 50));
            // Cls, two FillRects, Spr and Print make 5. The FillRect at x 130 lies wholly off
            // screen and adds no instruction.
            Assert.Equal(5, scene.gameData.frameBuffer.InstructionCount);
        }

        [Fact]
        public void SpritesFlipAsAWholeBlock()
        {
            var scene = new TestScene().Start();
            scene.Draw(g => { g.Cls(9); g.Spr(1, 0, 0, 1, 1, flipX: true); g.Spr(1, 10, 0, 1, 1, flipY: true); g.Spr(1, 20, 0, 2, 1, flipX: true); });

            // With flipX, the top-left colour 1 moves to x 3 and the transparent bottom-right
            // pixel moves to (0,3). With flipY at x 10, the colour 1 moves to (10,3) and the
            // transparent pixel to (13,0).
            Assert.Equal(Color(1), scene.Pixel(3, 0));
            Assert.Equal(Color(9), scene.Pixel(0, 3));
            Assert.Equal(Color(1), scene.Pixel(10, 3));
            Assert.Equal(Color(9), scene.Pixel(13, 0));
            // The 2 by 1 block is mirrored as a whole, so sprite 2's tile comes first. Pixel 20
            // takes colour 3 from the block's last column, 24 takes sprite 1's colour 2 and 27
            // takes its colour 1.
            Assert.Equal(Color(3), scene.Pixel(20, 0));
            Assert.Equal(Color(2), scene.Pixel(24, 0));
            Assert.Equal(Color(1), scene.Pixel(27, 0));
        }

        [Fact]
        public void OutlinesColourEachEmptyPixelThatTouchesTheSpriteOrText()
        {
            var scene = new TestScene().Start();
            scene.Draw(g => { g.Cls(9); g.SprO(1, 10, 10, 4, 1, 1); g.PrintO("B", 30, 10, 7, 4); });

            // Outline pixels are empty pixels that share an edge with drawn ones. (9,10) and
            // (10,9) beside the corner get colour 4, but the diagonal (9,9) does not. (13,13), the
            // sprite's own transparent pixel, is outlined because it touches drawn pixels.
            Assert.Equal(Color(1), scene.Pixel(10, 10));
            Assert.Equal(Color(4), scene.Pixel(9, 10));
            Assert.Equal(Color(4), scene.Pixel(10, 9));
            Assert.Equal(Color(4), scene.Pixel(14, 12));
            Assert.Equal(Color(4), scene.Pixel(13, 13));
            Assert.Equal(Color(9), scene.Pixel(9, 9));
            Assert.Equal(Color(7), scene.Pixel(30, 10));
            Assert.Equal(Color(4), scene.Pixel(29, 10));
            Assert.Equal(Color(4), scene.Pixel(31, 10));
            Assert.Equal(Color(4), scene.Pixel(30, 11));
            Assert.Equal(Color(9), scene.Pixel(31, 11));
        }

        [Fact]
        public void OpacityBlendsUntilTheNextOpacityAndEachFrameStartsOpaque()
        {
            var scene = new TestScene().Start();
            scene.Draw(g => { g.Cls(0); g.Opacity(0.5f); g.FillRect(0, 0, 2, 2, 15); g.Opacity(1); g.FillRect(4, 0, 2, 2, 15); g.Opacity(0.5f); });

            // (0,0) is colour 15 drawn at opacity 0.5 over colour 0, so it is checked as raw
            // bytes. The rectangle drawn after Opacity(1) is plain colour 15.
            Assert.Equal(new Color32(120, 60, 135, 255), scene.Pixel(0, 0));
            Assert.Equal(Color(15), scene.Pixel(4, 0));

            // The Opacity(0.5f) left at the end of the previous frame does not carry over, so this
            // frame draws colour 15 opaque.
            scene.Draw(g => { g.Cls(0); g.FillRect(0, 0, 2, 2, 15); });
            Assert.Equal(Color(15), scene.Pixel(0, 0));
        }

        [Fact]
        public void LinesPixelsBatchesSheetRegionsAndShadowsAreDrawn()
        {
            var scene = new TestScene().Start();
            scene.Draw(g =>
            {
                g.Cls(9);
                // The line runs from (3,3) back to (0,0). Both ends and (2,2) are lit, while
                // (1,0), off the diagonal, is not.
                g.Line(3, 3, 0, 0, 1);
                g.PSet(10, 0, 2);
                g.BatchCollectPSet(4); g.PSet(20, 0, 4); g.PSet(21, 0, 4); g.BatchExecutePSet(4);
                // A single all-colours batch takes pixels of different colours, here 5 and 6.
                g.BatchCollectPSetAllColors(); g.PSet(30, 0, 5); g.PSet(31, 0, 6); g.PSet(127.6f, 0, 5); g.BatchExecutePSetAllColors();
                // Both Spr calls after BatchCollectAndExecuteSpr(2) are expected to end up in a
                // BatchDrawSpriteInstruction, which is checked below.
                g.BatchCollectAndExecuteSpr(2); g.Spr(2, 40, 0, 1, 1); g.Spr(2, 50, 0, 1, 1);
                // The expected pixels show sprite 1's tile doubled to 8 by 8. (61,1) and (62,0)
                // come from its source pixels (0,0) and (1,0), and (67,7) from its transparent
                // (3,3).
                g.SSpr(60, 0, 4, 0, 4, 4, 8, 8);
                // Shadow colour 8 shows at (82,1), two pixels right of and one below the text's
                // top-left.
                g.PrintShadow("B", 80, 0, 7, 8, 2, 1);
            });

            Assert.Equal(Color(1), scene.Pixel(0, 0));
            Assert.Equal(Color(1), scene.Pixel(2, 2));
            Assert.Equal(Color(9), scene.Pixel(1, 0));
            Assert.Equal(Color(2), scene.Pixel(10, 0));
            Assert.Equal(Color(4), scene.Pixel(21, 0));
            Assert.Equal(Color(5), scene.Pixel(30, 0));
            Assert.Equal(Color(6), scene.Pixel(31, 0));
            Assert.Equal(Color(9), scene.Pixel(0, 1));
            Assert.Equal(Color(3), scene.Pixel(40, 0));
            Assert.Equal(Color(3), scene.Pixel(53, 3));
            Assert.Equal(Color(1), scene.Pixel(61, 1));
            Assert.Equal(Color(2), scene.Pixel(62, 0));
            Assert.Equal(Color(9), scene.Pixel(67, 7));
            Assert.Equal(Color(7), scene.Pixel(80, 0));
            Assert.Equal(Color(8), scene.Pixel(82, 1));
            Assert.Contains(scene.gameData.frameBuffer.instructions, i => i is BatchDrawSpriteInstruction);
            Assert.Contains(scene.gameData.frameBuffer.instructions, i => i is BatchSetPixelInstruction);
        }

        [Fact]
        public void ShadowedTextIsCulledByTheBoxThatHoldsTextAndShadow()
        {
            var scene = new TestScene().Start();
            // The text at x 127 is mostly off screen and its shadow, two pixels further right,
            // wholly so. Column 127 is still drawn because the box holding both still overlaps the
            // screen.
            scene.Draw(g => { g.Cls(0); g.PrintShadow("A", 127, 0, 7, 8, 2, 0); });

            Assert.Equal(Color(7), scene.Pixel(127, 0));
        }

        [Fact]
        public void TextIsFilteredToTheFontAndCut()
        {
            FontData font = CreateContent().fonts[0].fontData;
            font.SetupCachedValues();

            // 'x' and 'z' are not in the test font and drop out, while the newline stays.
            Assert.Equal("AB\nA", FontDataUtility.RemoveUnsupportedCharacters(font, "AxB\nAz"));
            // A 300-character string is cut to MAX_TEXT_LENGTH.
            Assert.Equal(Constants.MAX_TEXT_LENGTH, FontDataUtility.RemoveUnsupportedCharacters(font, new string('A', 300)).Length);

            // Filtered before it is measured and drawn, so the 'A' stands at the print position.
            var scene = new TestScene().Start();
            scene.Draw(g => { g.Cls(0); g.Print("zA", 0, 0, 7); });
            Assert.Equal(Color(7), scene.Pixel(0, 0));
            Assert.Equal(Color(0), scene.Pixel(1, 1));
        }

        [Fact]
        public void ScreenRefusesATextureOfAnotherSize()
        {
            var screen = new ScreenData(128, 128);
            // ScreenData checks the size first, so the 64-wide texture against the 128-wide screen
            // throws before any pixel is copied.
            Assert.Throws<ScreenSizeDoesNotMatchException>(() => screen.RenderToTexture(new Texture2D(64, 128, TextureFormat.RGB24, false), false));
        }

        [Fact]
        public void AFrameWithARegisteredCustomInstructionIsDrawnFromItsBytes()
        {
            var scene = new TestScene();
            // The flag is set before Start so that this frame is drawn from its bytes; the custom
            // type is registered before the frame that uses it.
            scene.gameData.debugForceFrameBufferThroughNetwork = true;
            scene.Start();
            scene.gameData.frameBuffer.RegisterCustomInstruction<CustomInstruction>(InstructionType.Custom1);
            var custom = new CustomInstruction();
            scene.Draw(g => { g.Cls(4); scene.gameData.frameBuffer.AddInstruction(custom); });

            Assert.Equal(Color(4), scene.Pixel(0, 0));
            // Index 0 is the Cls. Index 1 is a new CustomInstruction rebuilt from the bytes, not
            // the object that was added.
            Assert.IsType<CustomInstruction>(scene.gameData.frameBuffer.instructions[1]);
            Assert.NotSame(custom, scene.gameData.frameBuffer.instructions[1]);
        }
    }

    /// <summary>
    /// It has no data beyond its type, Custom1, which the test above registers so that the frame
    /// buffer can rebuild it.
    /// </summary>
    public class CustomInstruction : Instruction
    {
        public override InstructionType Type => InstructionType.Custom1;
    }
}
