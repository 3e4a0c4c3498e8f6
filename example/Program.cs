/*
 * Drives two ExampleGame instances through a scripted run, with no engine loop. It builds both
 * game objects and a handler in code, then links them so the writer's frames reach the reader. It
 * then sends each Unity message to every object in a fixed order for a set number of frames while
 * scripting the held keys. Afterwards it reads each game's rendered texture back, encodes it as a
 * PNG by hand (zlib-compressed rows, then chunks with CRC-32), and prints counters taken from the
 * writer and the reader.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace Meldator.NeoRetroBox.Example
{
    /// <summary>
    /// Plays the engine's part: builds the scene in code, runs the engine's loop for a fixed
    /// number of frames on the stand-ins, then writes the screens to screen.png and
    /// screen-reader.png and prints what the run did.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Number of simulated frames; the key script in Main is written against this range.
        /// </summary>
        private const int FRAMES = 60;

        public static void Main()
        {
            // The writer runs the game; the reader, on the same content, shows the writer's frames
            // rebuilt from the bytes that the linked controllers carry, several frames a send.
            GameContent content = ExampleContent.Create();
            // Both games share one content object, so sprite and font ids in the writer's frames
            // mean the same on the reader.
            ExampleGameData gameData = CreateGame("ExampleGame", content);
            ExampleGameData readerData = CreateGame("ExampleReader", content);
            var writerLink = gameData.gameObject.AddComponent<LinkedNetworkCommunicationController>();
            var readerLink = readerData.gameObject.AddComponent<LinkedNetworkCommunicationController>();
            // IsCommunicationActive needs a peer, so both links point at each other; only the side
            // with isWriter set sends.
            writerLink.isWriter = true;
            writerLink.peer = readerLink;
            readerLink.peer = writerLink;
            gameData.networkCommunicationController = writerLink;
            readerData.networkCommunicationController = readerLink;
            gameData.networkData.syncMethod = NetworkSyncMethod.Quality;
            gameData.networkData.sendRateLimit = 0.15f;
            gameData.debugForceFrameBufferThroughNetwork = true;
            gameData.gameObject.AddComponent<FrameBudgetWidget>();

            var handlerObject = new GameObject("GameHandler");
            // The handler gets both games in one array.
            handlerObject.AddComponent<StandaloneGameHandlerController>().games = new GameData[] { gameData, readerData };
            GameObject[] scene = { gameData.gameObject, readerData.gameObject, handlerObject };

            // Awake reaches every object before any Start does, and both run before the first
            // Update.
            Send(scene, "Awake");
            Send(scene, "Start");
            for (int frame = 0; frame < FRAMES; frame++)
            {
                // Each simulated frame lasts exactly the content's frame interval, and
                // unscaledTime advances by the same amount, so time-based checks see a steady
                // clock.
                Time.deltaTime = gameData.content.FrameInterval;
                Time.unscaledTime += Time.deltaTime;
                // Right arrow is held on frames 0 to 29; Z is held on frames 10, 11 and 12 only.
                SetKey(KeyCode.RightArrow, frame < 30);
                SetKey(KeyCode.Z, frame >= 10 && frame < 13);
                // LateUpdate follows Update for all objects, so the link sends only after both
                // games have ticked.
                Send(scene, "Update");
                Send(scene, "LateUpdate");
                // Cleared every frame, so after the loop shownText holds only the last frame's
                // widget text.
                GUILayout.shownText.Clear();
                Send(scene, "OnGUI");
            }

            // Read after the loop, so the files show the last frame.
            WritePng("screen.png", gameData.screenRenderer);
            WritePng("screen-reader.png", readerData.screenRenderer);
            Console.WriteLine($"Frames run: {gameData.framesExecuted}");
            Console.WriteLine($"Instructions in the last frame: {gameData.frameBuffer.InstructionCount}");
            Console.WriteLine($"Frame budget widget: {string.Join(" | ", GUILayout.shownText)}");
            Console.WriteLine($"Sounds played: {string.Join(", ", gameData.audioData.sfxSource.played.ConvertAll(clip => clip.name))}");
            Console.WriteLine($"Music played: {string.Join(", ", gameData.audioData.musicSource.played.ConvertAll(clip => clip.name))}");
            Console.WriteLine($"Runs (DGet): {gameData.gameCode.Runs}");
            Console.WriteLine($"Frames the reader got in the last send: {readerData.networkSerializationController.readMessageCount}");
            Console.WriteLine("Screens written to screen.png (writer) and screen-reader.png (reader)");

            Send(scene, "OnDestroy");
        }

        private static ExampleGameData CreateGame(string name, GameContent content)
        {
            // Each game gets its own renderer, audio data with two sources (sound effects, then
            // music) and network data, all on one object.
            var gameObject = new GameObject(name);
            ExampleGameData gameData = gameObject.AddComponent<ExampleGameData>();
            gameData.content = content;
            gameData.screenRenderer = gameObject.AddComponent<Renderer>();
            gameData.audioData = gameObject.AddComponent<AudioData>();
            gameData.audioData.sfxSource = gameObject.AddComponent<AudioSource>();
            gameData.audioData.musicSource = gameObject.AddComponent<AudioSource>();
            gameData.networkData = gameObject.AddComponent<NetworkData>();
            return gameData;
        }

        private static void Send(GameObject[] scene, string message)
        {
            // Objects receive a message in array order: writer, reader, then handler.
            foreach (GameObject gameObject in scene)
                gameObject.SendMessage(message);
        }

        private static void SetKey(KeyCode key, bool held)
        {
            // heldKeys persists between frames, so a key stays down until a later call removes it.
            if (held)
                Input.heldKeys.Add(key);
            else
                Input.heldKeys.Remove(key);
        }

        /// <summary>
        /// Writes the texture the renderer shows as an RGB PNG, top row first.
        /// </summary>
        private static void WritePng(string path, Renderer renderer)
        {
            // The image saved is the texture the renderer's property block holds under _MainTex.
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            Texture2D texture = block.GetTexture("_MainTex");
            Color32[] pixels = texture.GetPixels32();

            var image = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the zlib stream is disposed.
            // Disposing at the end of the using block flushes the last compressed bytes, so
            // ToArray must come after it.
            using (var zlib = new ZLibStream(image, CompressionLevel.Optimal, leaveOpen: true))
            {
                // Rows run from the highest y down because GetPixels32 starts at the bottom row,
                // while PNG starts at the top.
                for (int y = texture.height - 1; y >= 0; y--)
                {
                    // Filter type 0, none, starts every scanline; a 128-pixel-wide image gives 1 +
                    // 128 * 3 = 385 bytes a row before compression.
                    zlib.WriteByte(0);
                    for (int x = 0; x < texture.width; x++)
                    {
                        Color32 pixel = pixels[y * texture.width + x];
                        // Alpha is dropped to match colour type 2.
                        zlib.Write(new[] { pixel.r, pixel.g, pixel.b });
                    }
                }
            }

            // IHDR is 13 bytes: width and height big-endian, bit depth 8 and colour type 2
            // (truecolour RGB). Compression, filter and interlace are left at 0.
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, texture.width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), texture.height);
            header[8] = 8;
            header[9] = 2;
            using FileStream file = File.Create(path);
            // The fixed eight-byte PNG signature.
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(file, "IHDR", header);
            WriteChunk(file, "IDAT", image.ToArray());
            // IEND carries no data, so its chunk is just length 0, the type and the CRC.
            WriteChunk(file, "IEND", new byte[0]);
        }

        /// <summary>
        /// Writes one PNG chunk: a big-endian data length that excludes the type, then the four
        /// type bytes and the data, then a CRC over type and data only.
        /// </summary>
        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(bytes, data.Length);
            stream.Write(bytes);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            stream.Write(typeAndData);

            // Bitwise CRC-32 as PNG uses it: start at all ones, shift each byte's eight bits
            // through the reflected polynomial 0xEDB88320, and invert at the end.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(bytes, ~crc);
            stream.Write(bytes);
        }
    }
}
