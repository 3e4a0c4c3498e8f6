/*
 * Checks that frames survive the trip to bytes and back. Paired
 * LinkedNetworkCommunicationControllers hand a writer scene's serialized frames to a reader scene.
 * One GameHandler ticks both scenes, and the writer's controller passes bytes on when it gets
 * LateUpdate, with Time.unscaledTime moved by hand for the send rate limit. Other tests feed the
 * serializer directly to see which frames it keeps under each sync method, and round-trip every
 * instruction kind through Serialize and Deserialize for each compression level.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Meldator.NeoRetroBox.Tests.TestScene;

namespace Meldator.NeoRetroBox.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// The two controllers point at each other, and only the first writes.
        /// </summary>
        private static LinkedNetworkCommunicationController[] LinkedPair()
        {
            var writer = new GameObject("Writer").AddComponent<LinkedNetworkCommunicationController>();
            var reader = new GameObject("Reader").AddComponent<LinkedNetworkCommunicationController>();
            writer.isWriter = true;
            writer.peer = reader;
            reader.peer = writer;
            return new[] { writer, reader };
        }

        /// <summary>
        /// Quality may send several queued frames in one message, while Performance sends one.
        /// </summary>
        [Theory]
        [InlineData(NetworkSyncMethod.Quality, 2)]
        [InlineData(NetworkSyncMethod.Performance, 1)]
        public void TheReaderShowsTheWritersFramesRebuiltFromBytes(NetworkSyncMethod syncMethod, int framesInOneSend)
        {
            LinkedNetworkCommunicationController[] link = LinkedPair();
            GameContent content = CreateContent();
            var writer = new TestScene(content, link[0]);
            var reader = new TestScene(content, link[1]);
            writer.gameData.networkData.syncMethod = syncMethod;
            // A send rate limit of 0.1 s lets frames pile up between sends when the frame interval
            // is shorter.
            writer.gameData.networkData.sendRateLimit = 0.1f;
            // Both scenes share one handler, so one Tick runs the writer and the reader together.
            writer.handler = reader.handler = new GameHandler(new[]
            {
                new GameDataAndParameters { gameData = writer.gameData, gameParameters = writer.parameters },
                new GameDataAndParameters { gameData = reader.gameData, gameParameters = reader.parameters },
            });
            // The tile at 1,1 gives Map something to draw.
            writer.Game.MSet(1, 1, 2);
            // The draw uses most of the drawing calls, so most instruction kinds go through the
            // bytes.
            writer.Game.draw = g =>
            {
                g.Cls(2); g.Map(); g.Spr(1, 10, 20, 2, 1, flipX: true); g.SprO(1, 30, 20, 4, 1, 1);
                g.SSpr(50, 20, 4, 0, 4, 4, 8, 8); g.BatchCollectAndExecuteSpr(2); g.Spr(2, 70, 20, 1, 1); g.Spr(2, 80, 20, 1, 1);
                g.Opacity(0.5f); g.FillRect(0, 40, 20, 20, 6); g.Opacity(1); g.Line(0, 70, 50, 90, 8);
                g.Print("AB", 10, 100, 7); g.PrintShadow("A", 30, 100, 7, 1); g.PrintO("B", 50, 100, 7, 4);
            };

            Time.unscaledTime = 0;
            int mostFramesInOneSend = 0;
            for (int i = 0; i < 20; i++)
            {
                writer.Tick();
                // LateUpdate on the writer's controller is where it passes its bytes to the
                // reader.
                link[0].gameObject.SendMessage("LateUpdate");
                Time.unscaledTime += content.FrameInterval;
                // readMessageCount is the number of frames in the reader's last read; the loop
                // keeps the largest.
                mostFramesInOneSend = Mathf.Max(mostFramesInOneSend, reader.gameData.networkSerializationController.readMessageCount);
            }

            Assert.Equal(GameData.RunMode.RemoteControl, reader.gameData.runMode);
            Assert.InRange(mostFramesInOneSend, framesInOneSend, syncMethod == NetworkSyncMethod.Quality ? Constants.MAX_FRAMEBUFFER_SEND_COUNT : 1);
            Assert.Equal(Color(2), reader.Pixel(0, 0));
            // The reader's screen matches the writer's pixel for pixel.
            Assert.Equal(ReadScreen(writer.gameData.screenRenderer), ReadScreen(reader.gameData.screenRenderer));
        }

        [Fact]
        public void QualityKeepsTheLastFramesOldestFirstAndPerformanceOnlyTheLatest()
        {
            LinkedNetworkCommunicationController[] link = LinkedPair();
            var networkData = new GameObject("Network").AddComponent<NetworkData>();
            var serializer = new NetworkSerializationController(networkData);
            var frameBuffer = new FrameBuffer(new ScreenData(128, 128));

            networkData.syncMethod = NetworkSyncMethod.Quality;
            // Each frame is a single Cls with its own frame number as colour.
            for (int frame = 0; frame < 8; frame++)
            {
                frameBuffer.ClearBuffer();
                frameBuffer.Cls((byte)frame);
                serializer.TickLocal(frameBuffer, link[0]);
            }
            Assert.Equal(Constants.MAX_FRAMEBUFFER_SEND_COUNT, serializer.SyncFrameCount);
            for (int i = 0; i < serializer.SyncFrameCount; i++)
                Assert.Equal(2 + i, serializer.GetByteArrayForFrame(i).bytes[1]);

            networkData.syncMethod = NetworkSyncMethod.Performance;
            // Resetting the counts drops the frames kept under Quality before the method changes.
            serializer.ResetSyncCounts();
            for (int frame = 0; frame < 3; frame++)
            {
                frameBuffer.ClearBuffer();
                frameBuffer.Cls((byte)(10 + frame));
                serializer.TickLocal(frameBuffer, link[0]);
            }
            Assert.Equal(1, serializer.SyncFrameCount);
            // Only the latest frame, Cls(12), is kept.
            Assert.Equal(12, serializer.GetByteArrayForFrame(0).bytes[1]);
        }

        [Fact]
        public void DebugForcedFramesAreDrawnFromTheirOwnBytes()
        {
            var scene = new TestScene();
            scene.gameData.debugForceFrameBufferThroughNetwork = true;
            scene.Start();
            scene.Game.MSet(0, 0, 2);
            scene.Draw(g => { g.Cls(1); g.Map(); });

            // Map() queues its 4096-byte scratch array; read back from bytes, it holds the drawn tiles only.
            var map = (DrawMapInstruction)scene.gameData.frameBuffer.instructions[1];
            Assert.Equal(map.width * map.height, map.spriteIds.Length);
            // Map cell 0,0 holds tile 2, which is sprite 2 in solid colour 3, drawn over the
            // Cls(1).
            Assert.Equal(Color(3), scene.Pixel(0, 0));
            // The total counts 2 bytes for the Clear, and 5 bytes plus one per sprite id for the
            // map.
            Assert.Equal(2 + 5 + map.spriteIds.Length, scene.gameData.networkSerializationController.TotalByteCount);
        }

        public static IEnumerable<object[]> EveryLayout()
        {
            object[] Case(Instruction instruction, InstructionCompression compression) => new object[] { instruction, compression };
            // The array holds the given coordinate bytes and has room for two more.
            ReusableByteArray Coords(params byte[] bytes) { var array = new ReusableByteArray(bytes.Length + 2); foreach (byte b in bytes) array.Add(b); return array; }
            var batch = new BatchDrawSpriteInstruction();
            var clear = new ClearInstruction(); clear.SetValues(3);
            var fillRect = new FillRectInstruction(); fillRect.SetValues(1, 2, 3, 4, 5);
            var opacity = new OpacityInstruction(); opacity.SetValues(128);
            var setPixel = new SetPixelInstruction(); setPixel.SetValues(1, 2, 3);
            var batchSetPixel = new BatchSetPixelInstruction(); batchSetPixel.SetValues(4, Coords(1, 2, 3, 4));
            var batchAllColors = new BatchSetPixelAllColorsInstruction(); batchAllColors.SetValues(new byte[] { 1, 2, 3, 4, 5, 6 }, 2);
            var text = new DrawTextInstruction(); text.SetValues("AB", 1, 2, 3, 0);
            var shadow = new DrawTextWithShadowInstruction(); shadow.SetValues("AB", 1, 2, 3, 4, 129, 125, 0);
            var outline = new DrawTextWithOutlineInstruction(); outline.SetValues("AB", 1, 2, 3, 4, 0);
            var line = new DrawLineInstruction(); line.SetValues(1, 2, 3, 4, 5);
            var sound = new PlaySoundEffectInstruction(); sound.SetValues(2);
            var music = new PlayMusicInstruction(); music.SetValues(3);
            var map = new DrawMapInstruction(); map.SetValues(new byte[] { 1, 2, 3, 4, 5, 6 }, 1, 2, 3, 2);
            var custom = new CustomInstruction();
            foreach (var instruction in new Instruction[] { clear, fillRect, opacity, setPixel, batchSetPixel, batchAllColors, text, shadow, outline, line, sound, music, map, custom })
                yield return Case(instruction, InstructionCompression.None);

            // Each tuple pairs a sprite id, size and flip with the compression the instruction
            // must choose: id 5 at one tile gives High, and id 300 with width 8, which no longer
            // fits the one-byte form, gives None.
            foreach (var (id, width, height, flip, compression) in new (ushort, byte, byte, bool, InstructionCompression)[] { (5, 1, 1, false, InstructionCompression.High), (5, 2, 1, true, InstructionCompression.Medium), (300, 2, 2, false, InstructionCompression.Low), (300, 8, 1, true, InstructionCompression.None) })
            {
                var sprite = new DrawSpriteInstruction();
                sprite.SetValues(id, 10, 20, width, height, flip, false);
                yield return Case(sprite, compression);
            }
            foreach (var (id, width, height, flip, compression) in new (ushort, byte, byte, bool, InstructionCompression)[] { (5, 1, 1, false, InstructionCompression.High), (300, 1, 1, true, InstructionCompression.Medium), (300, 2, 2, false, InstructionCompression.Low), (300, 2, 2, true, InstructionCompression.None) })
            {
                var outlinedSprite = new DrawSpriteWithOutlineInstruction();
                outlinedSprite.SetValues(id, 10, 20, 7, width, height, flip, false);
                yield return Case(outlinedSprite, compression);
            }
            foreach (var (id, width, compression) in new (ushort, byte, InstructionCompression)[] { (5, 2, InstructionCompression.High), (300, 2, InstructionCompression.Medium), (300, 8, InstructionCompression.None) })
            {
                var batchSprite = new BatchDrawSpriteInstruction();
                batchSprite.SetValues(id, width, 1, true, false);
                batchSprite.SetCoords(Coords(1, 2, 3, 4));
                yield return Case(batchSprite, compression);
            }
            // A sheet x of 8 lets the sheet draw use High compression, and 300 forces None.
            foreach (var (sheetX, compression) in new (ushort, InstructionCompression)[] { (8, InstructionCompression.High), (300, InstructionCompression.None) })
            {
                var sheet = new DrawSpriteSheetInstruction();
                sheet.SetValues(1, 2, sheetX, 4, 8, 8, 16, 16, true, false);
                yield return Case(sheet, compression);
            }
        }

        [Theory]
        [MemberData(nameof(EveryLayout))]
        public void EveryInstructionReadsBackFromTheLayoutItWrites(Instruction instruction, InstructionCompression expectedCompression)
        {
            var frameBuffer = new FrameBuffer(new ScreenData(128, 128));
            // Custom1 is registered so that the type read from the header can be turned back into
            // a CustomInstruction.
            frameBuffer.RegisterCustomInstruction<CustomInstruction>(InstructionType.Custom1);
            var bytes = new byte[64];
            int writeIndex = 0;
            int written = instruction.Serialize(bytes, ref writeIndex);

            // The first byte holds the type and compression, and the payload starts at index 1.
            InstructionUtil.UnpackTypeAndCompression(bytes[0], out InstructionType type, out InstructionCompression compression);
            Instruction copy = frameBuffer.CreateInstructionForType(type);
            int readIndex = 1;
            copy.Deserialize(compression, bytes, ref readIndex);

            Assert.Equal(expectedCompression, compression);
            Assert.Equal(writeIndex, written);
            // The reader must consume exactly the bytes the writer reported, or the next
            // instruction in a frame would be read from the wrong offset.
            Assert.Equal(writeIndex, readIndex);
            Assert.Equal(instruction.GetType(), copy.GetType());
            // CustomInstruction is left out of the value comparison; every other kind must match
            // its copy.
            Assert.True(instruction is CustomInstruction || instruction.Matches(copy), copy.ToString());
        }
    }
}
