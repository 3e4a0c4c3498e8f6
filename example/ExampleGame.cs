/*
 * Runs one small scene on GameCode's hooks. Initialize lays out a ground map once. Update moves
 * the player by the joystick, plays a sound when the primary button goes down, and bumps a stored
 * run counter on frame 1. Draw issues the frame's drawing calls, covering batched pixels, shadowed
 * and outlined text, a half-transparent band, a scaled sheet region and an outlined sprite.
 * ExampleGameData builds the game from its own content and frame buffer.
 */
namespace Meldator.NeoRetroBox.Example
{
    /// <summary>
    /// A small game: a face walks over a tiled ground with the arrows, beeps on Z, and counts the
    /// times it was run.
    /// </summary>
    public class ExampleGame : GameCode
    {
        /// <summary>
        /// Sprite ids in the sheet ExampleContent builds; id 0 there is the blank tile.
        /// </summary>
        public const int GROUND = 1;
        public const int GRASS = 2;
        public const int PLAYER = 3;
        public const int COIN = 4;
        /// <summary>
        /// Key under which DGet and DSet keep the run count.
        /// </summary>
        private const int RUNS_ID = 0;

        /// <summary>
        /// Floats, so joystick steps below one pixel still add up across frames.
        /// </summary>
        private float playerX = 20;
        private float playerY = 104;
        /// <summary>
        /// Last frame's button state, so a held button plays only one sound.
        /// </summary>
        private bool primaryButtonWasDown;

        public int Runs { get; private set; }

        public ExampleGame(GameParameters gameParameters, GameContent gameContent, FrameBuffer frameBuffer) : base(gameParameters, gameContent, frameBuffer)
        {
        }

        protected override void Initialize()
        {
            // The ground is laid out as one tile id, then each cell gets the piece that fits its
            // neighbours: grass on top, earth below.
            var layout = new MapData(16, 16);
            // Rows 14 and 15 form the floor across the full 16-cell width, and cells 9 to 12 of
            // row 10 form a raised ledge.
            for (int x = 0; x < 16; x++)
            {
                layout.Set(x, 14, GROUND);
                layout.Set(x, 15, GROUND);
            }
            for (int x = 9; x < 13; x++)
                layout.Set(x, 10, GROUND);

            var tileSet = new TileSet { single = GRASS, leftSingle = GRASS, midSingle = GRASS, rightSingle = GRASS, singleTop = GRASS, leftTop = GRASS, midTop = GRASS, rightTop = GRASS, singleMid = GROUND, singleBottom = GROUND, leftMid = GROUND, midMid = GROUND, rightMid = GROUND, leftBottom = GROUND, midBottom = GROUND, rightBottom = GROUND, error = GROUND };
            TileSetUtil.Parse(tileSet, layout, GROUND, this);
        }

        protected override void Update()
        {
            // Only on frame 1, so the stored count rises once per run however many frames follow.
            if (this.frame == 1)
            {
                this.Runs = this.DGet(RUNS_ID) + 1;
                this.DSet(RUNS_ID, this.Runs);
                this.Track("example_started");
            }
            this.Music(0);

            this.playerX += this.input.joystick.x;
            this.playerY += this.input.joystick.y;
            // The sound plays on the frame the button goes down, not on every frame it stays held.
            if (this.input.primaryButton && !this.primaryButtonWasDown)
                this.Sfx(0);
            this.primaryButtonWasDown = this.input.primaryButton;
        }

        protected override void Draw()
        {
            this.Cls(1);
            this.Camera();
            this.Map();

            this.BatchCollectPSet(7);
            // Scattered pixels: i = 5 gives x 185 % 128 = 57 and y 115 % 60 + 24 = 79, so y stays
            // within 24 to 83.
            for (int i = 0; i < 12; i++)
                this.PSet(i * 37 % 128, i * 23 % 60 + 24, 7);
            this.BatchExecutePSet(7);

            this.BatchCollectPSetAllColors();
            // One pixel of each colour id from 0 to 15 in a row at y 4, a strip showing the whole
            // palette.
            for (int x = 0; x < 16; x++)
                this.PSet(104 + x, 4, (byte)x);
            this.BatchExecutePSetAllColors();

            this.FillRect(4, 4, 60, 9, 5);
            this.Print($"RUNS {this.Runs}", 6, 6, 7);
            this.PrintShadow("HELLO", 6, 18, 10, 0);
            this.PrintO("NEO", 50, 18, 12, 0);
            this.Line(0, 30, 127, 30, 6);

            this.BatchCollectAndExecuteSpr(COIN);
            for (int i = 0; i < 3; i++)
                this.Spr(COIN, 76 + i * 10, 66);
            this.SSpr(8, 40, 24, 0, 8, 8, 16, 16);

            // Opacity stays in force for the instructions that follow, so it is set back to 1
            // before the player is drawn.
            this.Opacity(0.5f);
            this.FillRect(0, 88, 128, 8, 12);
            this.Opacity(1);

            this.SprO(PLAYER, 100, 104, 8);
            // The face is mirrored while the stick points left.
            this.Spr(PLAYER, this.playerX, this.playerY, flipX: this.input.joystick.x < 0);
        }

        protected override void OnStartGame() { }

        protected override void OnStopGame() { }
    }

    public class ExampleGameData : GameData<ExampleGame>
    {
        protected override ExampleGame CreateInstance(GameParameters gameParameters)
        {
            // The game is built on this object's content and frame buffer.
            return new ExampleGame(gameParameters, this.content, this.frameBuffer);
        }
    }
}
