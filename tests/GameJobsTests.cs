/*
 * Checks the game-facing services behind GameCode on a started test scene: tile set parsing into
 * the game map, sound and music playback, saved values, tracking, the draw rate limit, the host
 * hooks and resetting through GameData. Each test builds its own scene and runs frames with Tick
 * or Draw, then reads the result from the screen texture, the audio sources' played lists, the
 * console or a file.
 */
using System;
using UnityEngine;
using Xunit;
using static Meldator.NeoRetroBox.Tests.TestScene;

namespace Meldator.NeoRetroBox.Tests
{
    public class GameJobsTests
    {
        [Fact]
        public void TileSetParsePicksThePieceThatFitsTheNeighboursAndLogMapDataShowsIt()
        {
            var scene = new TestScene().Start();
            // Row 0 of the layout is all tile 9, and cell 0,1 holds 5.
            var layout = new MapData(3, 2);
            for (int x = 0; x < 3; x++)
                layout.Set(x, 0, 9);
            layout.Set(0, 1, 5);
            var tileSet = new TileSet { leftSingle = 11, midSingle = 12, rightSingle = 13, midBottom = 14, error = 99 };

            // With out-of-bounds cells not counted as matches, the three 9s get the left, middle
            // and right single pieces, and cell 0,1 does not hold 9, so it reads 0.
            TileSetUtil.Parse(tileSet, layout, 9, scene.Game, outOfBoundsIsMatch: false);
            Assert.Equal(new[] { 11, 12, 13, 0 }, new[] { scene.Game.MGet(0, 0), scene.Game.MGet(1, 0), scene.Game.MGet(2, 0), scene.Game.MGet(0, 1) });
            // The logged map starts with row 0 of the game map, where x 3 was never written and
            // reads 0.
            Assert.StartsWith("11 12 13 0", Console(() => scene.gameObject.SendMessage("LogMapData")));

            // When out-of-bounds cells count as matches, cell 0,0 has matching cells to its left,
            // above and to its right, and only the 5 below does not match, so it gets midBottom.
            TileSetUtil.Parse(tileSet, layout, 9, scene.Game);
            Assert.Equal(14, scene.Game.MGet(0, 0));
        }

        [Fact]
        public void SoundsPlayMusicIsNotRestartedAndAnUnknownIdWarns()
        {
            var scene = new TestScene().Start();
            scene.Draw(g => { g.Sfx(0); g.Music(0); });
            // The second frame asks for music 0 while it is already playing and for sfx 7, which
            // the content does not have, as it only holds id 0.
            string output = Console(() => scene.Draw(g => { g.Music(0); g.Sfx(7); }));

            // Each played list has one entry: the repeated music request did not restart the song,
            // and the unknown sound played nothing.
            Assert.Equal(new[] { "beep" }, scene.gameData.audioData.sfxSource.played.ConvertAll(clip => clip.name));
            Assert.Equal(new[] { "song" }, scene.gameData.audioData.musicSource.played.ConvertAll(clip => clip.name));
            Assert.Contains("Warning: AudioController.PlaySoundEffect failed", output);
        }

        [Fact]
        public void SavedValuesGoThroughPlayerPrefsAndReadZeroWithoutPersistence()
        {
            var scene = new TestScene().Start();
            // With no dataPersistence set, the value is not kept and DGet reads 0.
            scene.Game.DSet(1, 42);
            Assert.Equal(0, scene.Game.DGet(1));

            scene.parameters.dataPersistence = new PlayerPrefsDataPersistance("SavedValuesTest");
            scene.Game.DSet(1, 42);
            Assert.Equal(42, scene.Game.DGet(1));
            // The saved key is the persistence prefix, an underscore and the slot index.
            Assert.Contains("SavedValuesTest_1=42", System.IO.File.ReadAllText("PlayerPrefs.txt"));
        }

        [Fact]
        public void TrackReachesTheTracking()
        {
            var scene = new TestScene();
            scene.parameters.tracking = new PlaceholderRetroBoxTracking();
            scene.Start();

            // The placeholder tracking writes the event name to the console as Track[name].
            Assert.Contains("Track[level_won]", Console(() => scene.Game.Track("level_won")));
        }

        [Fact]
        public void DrawRateLimitDrawsEveryNthFrame()
        {
            var scene = new TestScene().Start();
            int draws = 0;
            scene.Game.draw = g => draws++;
            scene.Game.EnableDrawRateLimit(3);
            // With a limit of 3, six ticks give two draws, one in every three ticks.
            scene.Tick(6);
            Assert.Equal(2, draws);

            scene.Game.DisableDrawRateLimit();
            // Once the limit is off, each of the two ticks draws, for four in all.
            scene.Tick(2);
            Assert.Equal(4, draws);
        }

        [Fact]
        public void HostHooksCullDrawingChooseTheTextureAndHearOfInitialization()
        {
            var scene = new TestScene();
            var hooks = new HostHooks { CanDraw = false, UseFilteredTexture = true };
            scene.parameters.cullDraw = hooks;
            scene.parameters.filteredTexture = hooks;
            GameData initialized = null;
            scene.parameters.gameInitializeCompleteCallback = gameData => initialized = gameData;
            scene.Start();
            // The callback runs during Start and gets the scene's game data.
            Assert.Same(scene.gameData, initialized);

            // Culled: the sound still plays, the screen is not drawn.
            scene.Draw(g => { g.Cls(3); g.Sfx(0); });
            Assert.Single(scene.gameData.audioData.sfxSource.played);
            // The sound from the culled frame is in the played list, but the pixel never took
            // colour 3.
            Assert.NotEqual(Color(3), scene.Pixel(0, 0));

            hooks.CanDraw = true;
            scene.Draw(g => g.Cls(3));
            Assert.Equal(Color(3), scene.Pixel(0, 0));
            var block = new MaterialPropertyBlock();
            scene.gameData.screenRenderer.GetPropertyBlock(block);
            // With UseFilteredTexture on, the renderer shows the filtered texture, which is set to
            // bilinear filtering.
            Assert.Same(scene.gameData.filteredScreenTexture, block.GetTexture("_MainTex"));
            Assert.Equal(FilterMode.Bilinear, scene.gameData.filteredScreenTexture.filterMode);
        }

        [Fact]
        public void GameDataHandsOutItsGameCodeAndResets()
        {
            var scene = new TestScene().Start();
            scene.Tick(3);
            Assert.Same(scene.Game, scene.gameData.GetGameCode<TestGame>());
            // Asking for any type other than TestGame, even its GameCode base, throws.
            Assert.Throws<TypeAccessException>(() => scene.gameData.GetGameCode<GameCode>());

            scene.Game.Camera(50, 50);
            scene.gameData.ResetGame();
            Assert.Equal(0UL, scene.gameData.framesExecuted);
            scene.Draw(g => g.FillRect(0, 0, 1, 1, 6));
            // After the reset the frame count is 0 and a rectangle at 0,0 lands on pixel 0,0, so
            // the 50,50 camera offset was cleared as well.
            Assert.Equal(Color(6), scene.Pixel(0, 0));
        }
    }
}
