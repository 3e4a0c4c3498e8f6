using System;
using UnityEngine;
using Xunit;

// The engine's stand-in keeps its time, input and GUI in statics, as Unity does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Meldator.NeoRetroBox.Tests
{
    /// <summary>
    /// A game whose Update and Draw run what the test hands it, with the GameCode calls the tests
    /// make opened up.
    /// </summary>
    public class TestGame : GameCode
    {
        public Action<TestGame> update = game => { };
        public Action<TestGame> draw = game => { };

        public TestGame(GameParameters gameParameters, GameContent gameContent, FrameBuffer frameBuffer) : base(gameParameters, gameContent, frameBuffer)
        {
        }

        public InputState Input => this.input;

        protected override void Initialize() { }
        protected override void Update() => this.update(this);
        protected override void Draw() => this.draw(this);
        protected override void OnStartGame() { }
        protected override void OnStopGame() { }

        public new void Cls(int colorId = 0) => base.Cls(colorId);
        public new void Camera(int x, int y) => base.Camera(x, y);
        public new void FillRect(float x, float y, float width, float height, int colorId) => base.FillRect(x, y, width, height, colorId);
        public new void Opacity(float opacity) => base.Opacity(opacity);
        public new void Spr(int spriteId, float x, float y, int width, int height, bool flipX = false, bool flipY = false) => base.Spr(spriteId, x, y, width, height, flipX, flipY);
        public new void SprO(int spriteId, float x, float y, byte outlineColor, int width, int height, bool flipX = false, bool flipY = false) => base.SprO(spriteId, x, y, outlineColor, width, height, flipX, flipY);
        public new void SSpr(float x, float y, int sheetX, int sheetY, int sheetW, int sheetH, int drawWidth, int drawHeight, bool flipX = false, bool flipY = false) => base.SSpr(x, y, sheetX, sheetY, sheetW, sheetH, drawWidth, drawHeight, flipX, flipY);
        public new void BatchCollectAndExecuteSpr(int spriteId, int width = 1, int height = 1, bool flipX = false, bool flipY = false) => base.BatchCollectAndExecuteSpr(spriteId, width, height, flipX, flipY);
        public new void Line(float startX, float startY, float endX, float endY, byte color) => base.Line(startX, startY, endX, endY, color);
        public new void Print(string text, float x, float y, int color) => base.Print(text, x, y, color);
        public void PrintShadow(string text, float x, float y, int color, int shadowColor, int shadowX = 1, int shadowY = 1) => base.PrintShadow(text, x, y, color, shadowColor, shadowX, shadowY);
        public void PrintO(string text, float x, float y, int color, int outlineColor = 0) => base.PrintO(text, x, y, color, outlineColor);
        public new void Map() => base.Map();
        public new void EnableDrawRateLimit(int fps) => base.EnableDrawRateLimit(fps);
        public new void DisableDrawRateLimit() => base.DisableDrawRateLimit();
    }

    /// <summary>
    /// The host's cull and texture hooks, set by the test.
    /// </summary>
    public class HostHooks : IGameCullDraw, IGameFilteredTexture
    {
        public bool CanDraw { get; set; } = true;
        public bool UseFilteredTexture { get; set; }
        public bool SupportsFullScaleMipMapTexture { get; set; }
    }

    public class TestGameData : GameData<TestGame>
    {
        protected override TestGame CreateInstance(GameParameters gameParameters)
        {
            return new TestGame(gameParameters, this.content, this.frameBuffer);
        }
    }

    /// <summary>
    /// One test game in a scene, built as the engine would hold it, on a 128 by 128 screen with
    /// 4-pixel tiles and a 3-pixel font of two characters.
    /// </summary>
    public class TestScene
    {
        public readonly GameObject gameObject = new GameObject("TestGame");
        public readonly TestGameData gameData;
        public readonly GameParameters parameters = new GameParameters();
        public GameHandler handler;

        public TestGame Game => this.gameData.gameCode;

        /// <summary>
        /// Palette colour i, all distinct.
        /// </summary>
        public static Color32 Color(int i) => new Color32((byte)(i * 16), (byte)(i * 8), (byte)(255 - i * 16), 255);

        public TestScene(GameContent content = null, NetworkCommunicationController networkCommunicationController = null)
        {
            this.gameData = this.gameObject.AddComponent<TestGameData>();
            this.gameData.content = content ?? CreateContent();
            this.gameData.screenRenderer = this.gameObject.AddComponent<Renderer>();
            this.gameData.networkData = this.gameObject.AddComponent<NetworkData>();
            this.gameData.networkCommunicationController = networkCommunicationController ?? this.gameObject.AddComponent<OfflineNetworkCommunicationController>();
            this.gameData.audioData = this.gameObject.AddComponent<AudioData>();
            this.gameData.audioData.sfxSource = this.gameObject.AddComponent<AudioSource>();
            this.gameData.audioData.musicSource = this.gameObject.AddComponent<AudioSource>();
        }

        /// <summary>
        /// Sprite 1 is colour 2 with colour 1 at its top left and a transparent bottom right pixel;
        /// sprite 2 is all colour 3. Glyph 'A' is lit but for its centre, glyph 'B' only at its top
        /// left. Sound and music 0 are "beep" and "song".
        /// </summary>
        public static GameContent CreateContent()
        {
            GameContent content = ScriptableObject.CreateInstance<GameContent>();
            content.name = "TestContent";
            content.palette = ScriptableObject.CreateInstance<Palette>();
            content.palette.colors = new Color32[16];
            for (int i = 0; i < 16; i++)
                content.palette.colors[i] = Color(i);

            var sheet = new byte[16 * 8];
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 4; x++)
                {
                    sheet[y * 16 + 4 + x] = (byte)(x == 0 && y == 0 ? 1 : x == 3 && y == 3 ? 0 : 2);
                    sheet[y * 16 + 8 + x] = 3;
                }
            }
            content.spriteDataObject = ScriptableObject.CreateInstance<SpriteDataObject>();
            content.spriteDataObject.spriteData = new SpriteData { tileWidth = 4, tileHeight = 4, width = 16, height = 8, colorIds = sheet };

            FontDataObject font = ScriptableObject.CreateInstance<FontDataObject>();
            font.fontData = new FontData { tileWidth = 3, tileHeight = 3, characters = "AB", glyphs = new byte[] { 1, 1, 1, 1, 0, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 } };
            content.fonts = new[] { font };
            content.sfxClips = new[] { new AudioClipID { id = 0, audioClip = new AudioClip { name = "beep" } } };
            content.musicClips = new[] { new AudioClipID { id = 0, audioClip = new AudioClip { name = "song" } } };
            return content;
        }

        public TestScene Start()
        {
            this.handler = new GameHandler(new[] { new GameDataAndParameters { gameData = this.gameData, gameParameters = this.parameters } });
            return this;
        }

        /// <summary>
        /// Runs the given game frames, one frame interval per tick.
        /// </summary>
        public void Tick(int frames = 1)
        {
            Time.deltaTime = this.gameData.content.FrameInterval;
            for (int i = 0; i < frames; i++)
                this.handler.Tick();
        }

        public TestScene Draw(Action<TestGame> draw)
        {
            this.Game.draw = draw;
            this.Tick();
            return this;
        }

        /// <summary>
        /// The screen pixel at x, y from the top left, read from the texture the renderer shows.
        /// </summary>
        public Color32 Pixel(int x, int y)
        {
            return ReadScreen(this.gameData.screenRenderer)[y * 128 + x];
        }

        /// <summary>
        /// What the run writes to the console, as Debug does.
        /// </summary>
        public static string Console(Action run)
        {
            var output = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                run();
            }
            finally
            {
                System.Console.SetOut(console);
            }
            return output.ToString();
        }

        public static Color32[] ReadScreen(Renderer renderer)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            Texture2D texture = block.GetTexture("_MainTex");
            Color32[] bottomUp = texture.GetPixels32();
            var topDown = new Color32[bottomUp.Length];
            for (int y = 0; y < texture.height; y++)
                Array.Copy(bottomUp, (texture.height - 1 - y) * texture.width, topDown, y * texture.width, texture.width);
            return topDown;
        }
    }
}
