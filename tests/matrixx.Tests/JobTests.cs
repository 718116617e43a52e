/*
 * Plays each job of the game as a player would, through the one shared GameFixture: keys are held
 * for counted frames or eight-frame ticks, Until waits for a field or state to change, and private
 * fields are read by reflection. Because every test shares one Game1, each test first sets the
 * fields it relies on or goes through StartFromMenu. The row fillers end a round for one side, and
 * LaunchLeft spaces launches by the reload counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace matrixx.Tests
{
    /// <summary>One test for each job of the game, played through the keys from where a player starts it.</summary>
    [Collection("game")]
    public class JobTests
    {
        readonly GameFixture g;

        public JobTests(GameFixture fixture)
        {
            g = fixture;
        }

        /// <summary>
        /// Throws if the field is missing or is not an int, since Get finds it by name and unboxes
        /// it.
        /// </summary>
        int Field(string name)
        {
            return g.Get<int>(name);
        }

        bool AlertShown(string text)
        {
            return g.Get<List<ScoreAlert>>("scoreAlertList").Any(a => a.getValue() == text);
        }

        /// <summary>Fills one row of a side, outer edge to wall, with blocks that never match.</summary>
        void FillRow(int from, int to)
        {
            for (int x = from; x <= to; x++)
            {
                // The board is indexed [column, row], so only row 0 is written.
                g.Board[x, 0] = 11;
            }
        }

        void FillLeftRow()
        {
            FillRow(0, Field("matrWidth") / 2 - 1);
        }

        void FillRightRow()
        {
            // For a width of 24, FillLeftRow fills columns 0 to 11 and this fills 13 to 23,
            // leaving column 12 as it was.
            FillRow(Field("matrWidth") / 2 + 1, Field("matrWidth") - 1);
        }

        /// <summary>Launches from the left with Z held for one tick, then waits until it can launch again.</summary>
        void LaunchLeft()
        {
            g.Ticks(1, Keys.Z);
            // Waiting for pLeftReloadCount to reach 0 leaves the launcher ready when the next call
            // holds Z.
            Assert.True(g.Until(() => Field("pLeftReloadCount") == 0, 400));
        }

        [Fact]
        public void StartPlaysTheIntroSoundWaitsForZAndFadesToTheMenuMusic()
        {
            g.Set("playing", 0);
            g.Set("gameState", 20);
            g.Frames(1);
            Assert.Equal(SoundState.Playing, g.Get<SoundEffectInstance>("fxInstance").State);
            // 400 idle frames must carry state 20 on to 21, which then needs Z to reach the menu,
            // state 0.
            g.Frames(400);
            Assert.Equal(21, g.State);
            g.Frames(1, Keys.Z);
            Assert.True(g.Until(() => g.State == 0, 400));
            g.Frames(1);
            Assert.Equal("intro", MediaPlayer.Queue.ActiveSong.Name);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }

        [Fact]
        public void MenuMovesBetweenItsEndsPicksTwoPlayersAndExits()
        {
            g.Set("gameState", 0);
            g.Set("menuPos", 0);
            g.Set("menudelay", 51);
            // With menudelay at 51, a single frame of A already moves the cursor and plays a
            // sound.
            g.Frames(1, Keys.A);
            Assert.Equal(1, Field("menuPos"));
            Assert.Equal(SoundState.Playing, g.Get<SoundEffectInstance>("fxInstance").State);
            // Held for 200 frames, A ends on entry 4 and Q ends on entry 0.
            g.Frames(200, Keys.A);
            Assert.Equal(4, Field("menuPos"));
            g.Frames(200, Keys.Q);
            Assert.Equal(0, Field("menuPos"));
            // Presses are spaced by idle frames; A then Z picks entry 1, two-player versus, which
            // gives state 6.
            g.Frames(30);
            g.Frames(1, Keys.A);
            g.Frames(30);
            g.Frames(1, Keys.Z);
            Assert.Equal(6, g.State);
            Assert.Equal(2, Field("players"));
            Assert.False(g.Get<bool>("survival"));

            // The handler cancels the exit so the shared game keeps running for later tests; it
            // only records that entry 3 asked to close.
            bool exiting = false;
            EventHandler<ExitingEventArgs> onExiting = (sender, args) =>
            {
                exiting = true;
                args.Cancel = true;
            };
            g.Game.Exiting += onExiting;
            g.Set("gameState", 0);
            g.Set("menuPos", 3);
            g.Set("menudelay", 51);
            g.Frames(1, Keys.Z);
            g.Game.Exiting -= onExiting;
            Assert.True(exiting);
        }

        [Fact]
        public void VersusCpuLaunchesClearsScoresAndMovesALifeOverAtAFullRow()
        {
            g.StartFromMenu(0);
            Assert.True(g.Until(() => AlertShown("Ready..."), 200));
            Assert.True(g.Until(() => AlertShown("GO!"), 200));
            g.WaitForGo();
            Assert.Equal(1, Field("players"));

            // The computer gets no three of a colour in its first launches, so it sends nothing over.
            byte[] cpuSupply = g.Get<byte[]>("pRightSupply");
            // Entries 0 to 99 become 1, 2, 3, 4, 1, … so no three launches in a row share a
            // colour.
            for (int i = 0; i < 100; i++)
            {
                cpuSupply[i] = (byte)(1 + i % 4);
            }
            // The coming colour is copied to the next two entries, so three launches in a row
            // bring one colour.
            byte[] supply = g.Get<byte[]>("pLeftSupply");
            int next = Field("pLeftSupplyPos");
            byte colour = supply[next];
            supply[next + 1] = colour;
            supply[next + 2] = colour;
            int row = Field("pLeftLauncherPos");
            // wall is 11 for a width of 24; a launched block slides along its row and stops at
            // column 10.
            int wall = Field("matrWidth") / 2 - 1;

            LaunchLeft();
            Assert.Equal(colour, g.Board[wall - 1, row]);
            for (int x = 0; x < wall - 1; x++)
            {
                Assert.Equal(0, g.Board[x, row]);
            }
            LaunchLeft();
            Assert.Equal(colour, g.Board[wall - 2, row]);
            Assert.Equal(0L, g.Get<long>("pLeftScore"));
            // The third launch makes three alike, and the run clears with a score; pRightSupplyPos
            // past 0 shows the computer launched in the meantime.
            LaunchLeft();
            Assert.Equal(0, g.Board[wall - 1, row]);
            Assert.Equal(0, g.Board[wall - 2, row]);
            Assert.Equal(0, g.Board[wall - 3, row]);
            Assert.True(g.Get<long>("pLeftScore") > 0);
            Assert.True(Field("pRightSupplyPos") > 0);

            // A long level runs through the whole supply: both sides go on from its start.
            g.Set("pLeftSupplyPos", 998);
            g.Set("pRightSupplyPos", 998);
            // From 998, two launches give 0, so the position wraps once it passes 999.
            LaunchLeft();
            LaunchLeft();
            Assert.Equal(0, Field("pLeftSupplyPos"));
            Assert.True(g.Until(() => Field("pRightSupplyPos") == 0, 400));

            // Losing the round takes the left from 3 lives to 2 and gives the right 4 lives and a
            // game won. Level 2 brings background 1 and the level2 song, the middle column keeps
            // its 11, and the left side starts empty.
            FillLeftRow();
            Assert.True(g.Until(() => Field("level") == 2, 800));
            Assert.Equal(2, Field("pLeftLives"));
            Assert.Equal(4, Field("pRightLives"));
            Assert.Equal(1, Field("pRightGames"));
            Assert.Equal(1, Field("background"));
            Assert.Equal("level2", MediaPlayer.Queue.ActiveSong.Name);
            Assert.Equal(1, g.State);
            Assert.Equal(11, g.Board[Field("matrWidth") / 2, 0]);
            Assert.Equal(0, g.Board[0, 0]);
        }

        [Fact]
        public void VersusTwoPlayersKeysDriveTheRightLauncherAndItsScoreCounts()
        {
            g.StartFromMenu(1);
            g.WaitForGo();
            Assert.Equal(2, Field("players"));
            Assert.False(g.Get<bool>("p2control"));
            int row = Field("pRightLauncherPos");
            // After one tick of A, both launchers must be on row + 1.
            g.Ticks(1, Keys.A);
            Assert.Equal(row + 1, Field("pRightLauncherPos"));
            Assert.Equal(row + 1, Field("pLeftLauncherPos"));

            row++;
            int wall = Field("matrWidth") / 2;
            byte colour = g.Get<byte[]>("pRightSupply")[Field("pRightSupplyPos")];
            // Two of the right side's next colour wait by the middle wall. After one tick, the
            // launched third is still at the far column, and the three must clear within 200
            // frames.
            g.Board[wall + 1, row] = colour;
            g.Board[wall + 2, row] = colour;
            g.Ticks(1, Keys.Z);
            Assert.Equal(colour, g.Board[Field("matrWidth") - 1, row]);
            Assert.True(g.Until(() => g.Get<long>("pRightScore") > 0, 200));
            Assert.Equal(0, g.Board[wall + 1, row]);
        }

        [Fact]
        public void SurvivalCpuWaitsItsDelayAndOnlyAWinMovesToTheNextLevel()
        {
            g.StartFromMenu(2);
            g.WaitForGo();
            Assert.True(g.Get<bool>("survival"));
            Assert.Equal(1, Field("pLeftGames"));

            // The first computer launch comes within 800 frames, then none comes in the next 240
            // (30 ticks), then one comes within 400 more, so its delay lies between 240 and 640
            // frames.
            int launched = Field("pRightSupplyPos");
            Assert.True(g.Until(() => Field("pRightSupplyPos") == launched + 1, 800));
            g.Ticks(30);
            Assert.Equal(launched + 1, Field("pRightSupplyPos"));
            Assert.True(g.Until(() => Field("pRightSupplyPos") == launched + 2, 400));

            FillRightRow();
            Assert.True(g.Until(() => Field("level") == 2, 800));
            Assert.Equal(2, Field("pLeftGames"));
            Assert.Equal(3, Field("pLeftLives"));

            // A loss on level 2 costs a life but keeps the level, the games count and the board
            // width.
            g.WaitForGo();
            int width = Field("matrWidth");
            FillLeftRow();
            Assert.True(g.Until(() => Field("pLeftLives") == 2, 800));
            Assert.Equal(2, Field("level"));
            Assert.Equal(2, Field("pLeftGames"));
            Assert.Equal(width, Field("matrWidth"));
        }

        [Fact]
        public void PauseContinuesOrQuitsToTheMenu()
        {
            g.StartFromMenu(0);
            g.WaitForGo();
            // Two ticks of H pause the game (state 2), and one frame of Z resumes play.
            g.Ticks(2, Keys.H);
            Assert.Equal(2, g.State);
            g.Frames(1, Keys.Z);
            Assert.Equal(1, g.State);
            g.Ticks(2);
            Assert.Equal(1, g.State);

            g.Ticks(2, Keys.H);
            Assert.Equal(2, g.State);
            // On the pause screen, A then Z quits to the menu.
            g.Frames(1, Keys.A);
            g.Frames(1, Keys.Z);
            Assert.Equal(0, g.State);
        }

        [Fact]
        public void GameOverShowsTheHighScoreTableInOrderThenTheMenu()
        {
            g.StartFromMenu(0);
            g.WaitForGo();
            g.Set("highscores", new long[30]);
            g.Set("highscorenames", Enumerable.Repeat("", 30).ToArray());
            // With one life left, the full left row ends the game in state 3, with the computer
            // ahead 1000 to 0.
            g.Set("pLeftLives", 1);
            g.Set("pLeftScore", 0L);
            g.Set("pRightScore", 1000L);
            FillLeftRow();
            Assert.True(g.Until(() => g.State == 3, 800));
            Assert.Equal(0, Field("pLeftLives"));

            // Z on the game-over screen reaches the table, state 11, within ten frames.
            g.Frames(1, Keys.Z);
            g.Frames(10);
            Assert.Equal(11, g.State);
            long[] scores = g.Get<long[]>("highscores");
            string[] names = g.Get<string[]>("highscorenames");
            Assert.Equal(g.Get<long>("pRightScore"), scores[0]);
            Assert.Equal("CPU", names[0]);
            Assert.Equal(g.Get<long>("pLeftScore"), scores[1]);
            Assert.Equal("P1", names[1]);
            g.Frames(60);
            g.Frames(1, Keys.Z);
            Assert.Equal(0, g.State);
        }

        [Fact]
        public void TrialOffersUnlockGoesThroughTheMarketplaceAndStopsAtLevelThree()
        {
            // Guide is static and outlives this test, so finally restores trial mode even if the
            // assert fails; without trial mode the menu ends at entry 3.
            Guide.IsTrialMode = false;
            try
            {
                g.Set("gameState", 0);
                g.Set("menuPos", 0);
                g.Set("menudelay", 51);
                g.Frames(200, Keys.A);
                Assert.Equal(3, Field("menuPos"));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }

            // In trial mode entry 4 appears; Z on it gives state 77, which holds until Z moves it
            // to 78 and then to the menu.
            g.Frames(30);
            g.Frames(30, Keys.A);
            Assert.Equal(4, Field("menuPos"));
            g.Frames(30);
            g.Frames(1, Keys.Z);
            Assert.Equal(77, g.State);
            g.Frames(40);
            Assert.Equal(77, g.State);
            g.Frames(1, Keys.Z);
            Assert.Equal(78, g.State);
            Assert.True(g.Until(() => g.State == 0, 200));
            Assert.True(Guide.IsTrialMode);

            g.StartFromMenu(0);
            g.WaitForGo();
            // A right-side win on level 2 moves play to level 3, where trial play stops in state
            // 77.
            g.Set("level", 2);
            g.Set("prevlevel", 2);
            FillRightRow();
            Assert.True(g.Until(() => g.State == 77, 800));
            Assert.Equal(3, Field("level"));
        }
    }
}
