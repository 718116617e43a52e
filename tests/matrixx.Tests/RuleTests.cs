/*
 * Checks single rules on the shared game. Each test either sets cells and fields and calls private
 * methods through the fixture, or steps ticks after Play has put a fresh board past "GO!". Cells
 * hold block codes: left blocks move toward column 10 and right ones toward column 13, and codes
 * over 200 settle to the code minus 200. Three resting 2s or 4s clear, while three 10s stay. The
 * last tests build the sprite classes directly, with null as the first argument.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace matrixx.Tests
{
    /// <summary>The rules the jobs rest on, each run through the game's own methods on a fresh first-level board.</summary>
    [Collection("game")]
    public class RuleTests
    {
        readonly GameFixture g;

        public RuleTests(GameFixture fixture)
        {
            g = fixture;
        }

        /// <summary>
        /// Cast&lt;byte&gt; walks the two-dimensional board cell by cell, so every cell is counted
        /// once.
        /// </summary>
        int Count(byte code)
        {
            return g.Board.Cast<byte>().Count(b => b == code);
        }

        /// <summary>A fresh board in play, past "GO!", two players so no computer launches.</summary>
        void Play()
        {
            g.NewBoard(false, 2);
            g.Set("gameState", 1);
            // 302 is the count WaitForGo waits for, so the board takes input at once.
            g.Set("preGameCount", 302);
        }

        [Fact]
        public void MatchNeedsTwoLikeRestingNeighboursAndACodeBelowTen()
        {
            g.NewBoard(false, 1);
            byte[,] m = g.Board;
            // Three 2s resting against the left wall clear.
            m[8, 0] = m[9, 0] = m[10, 0] = 2;
            // Only two 2s, so they stay.
            m[9, 2] = m[10, 2] = 2;
            // Three 10s in the same shape stay.
            m[8, 4] = m[9, 4] = m[10, 4] = 10;
            // (9, 6) rests on a 3 and has a like block below, resting, and one above that floats.
            m[10, 6] = m[10, 7] = 3;
            m[9, 5] = m[9, 6] = m[9, 7] = 1;
            // The right side mirrors the left, with blocks resting at column 13.
            m[13, 1] = m[14, 1] = m[15, 1] = 4;
            m[13, 3] = m[14, 3] = 4;

            g.Call("updatePLeft");
            g.Call("updatePRight");

            Assert.Equal(0, m[8, 0] + m[9, 0] + m[10, 0]);
            Assert.Equal(2, Count(2));
            Assert.Equal(3, Count(10));
            // Only (9, 6) and (9, 7) rest, on the 3s at column 10; (9, 5) has an empty cell there,
            // so the run of resting 1s is two and all three stay.
            Assert.Equal(3, Count(1));
            Assert.Equal(0, m[13, 1] + m[14, 1] + m[15, 1]);
            Assert.Equal(2, Count(4));
            Assert.True(g.Get<long>("pLeftScore") > 0);
            Assert.True(g.Get<long>("pRightScore") > 0);
        }

        [Fact]
        public void AGroupSpreadsOverRestingBlocksScoresWithTheMultiplierAndSendsUnstableBlocks()
        {
            g.NewBoard(false, 1);
            byte[,] m = g.Board;
            int sparks = g.Get<List<Spark>>("sparkList").Count;
            // Three 3s in row 0 plus one at (10, 1) make an L of four, all resting at column 10.
            m[8, 0] = m[9, 0] = m[10, 0] = m[10, 1] = 3;
            // Touches the group but floats, so the spread passes it by.
            m[8, 1] = 3;

            g.Call("updatePLeft");

            Assert.Equal(1, Count(3));
            // Four blocks, the multiplier rising by two with each.
            Assert.Equal(10L * (1 * 2 + 2 * 4 + 3 * 6 + 4 * 8), g.Get<long>("pLeftScore"));
            // The pop-up shows 320, that is 4 blocks × 10 × the last multiplier of 8, while the
            // score is 10 × 60 = 600.
            Assert.Equal((4 * 10 * 8).ToString(), g.Get<List<ScoreAlert>>("scoreAlertList").Last().getValue());
            // Eight sparks are added for each cleared block.
            Assert.Equal(sparks + 4 * 8, g.Get<List<Spark>>("sparkList").Count);
            int edge = g.Get<int>("matrWidth") - 1;
            // Sent blocks appear at the right edge, column 23, with codes over 200; one to three
            // of them are expected.
            int sent = Enumerable.Range(0, g.Get<int>("matrHeight")).Count(y => m[edge, y] > 200);
            Assert.InRange(sent, 1, 3);
        }

        [Fact]
        public void BlocksFallOneCellATickAndUnstableOnesSettleAtRest()
        {
            Play();
            byte[,] m = g.Board;
            m[0, 7] = 203;
            m[23, 2] = 205;
            g.Ticks(1);
            // One tick moves each block one cell toward the middle.
            Assert.Equal(203, m[1, 7]);
            Assert.Equal(0, m[0, 7]);
            Assert.Equal(205, m[22, 2]);
            g.Ticks(10);
            // Ten more ticks cover the 9 cells each block still has to go. At rest 203 becomes 3
            // and 205 becomes 5, and Count(3) shows that no copy is left behind.
            Assert.Equal(3, m[10, 7]);
            Assert.Equal(5, m[13, 2]);
            Assert.Equal(1, Count(3));
        }

        [Fact]
        public void TheLaunchAfterAddRowAtPushesTheOtherSideOneColumn()
        {
            Play();
            byte[,] m = g.Board;
            int addRowAt = g.Get<int>("addRowAt");
            // With both counters at addRowAt, the next launch brings the push.
            g.Set("pLeftAddRowCount", addRowAt);
            g.Set("pRightAddRowCount", addRowAt);
            m[13, 3] = 5;
            m[10, 2] = 4;
            g.Ticks(1, Keys.Z);
            // Both sides shift one column outward, 13 to 14 and 10 to 9. The freed cell takes
            // whatever column 12 or 11 holds in that row, and both counters restart at 1.
            Assert.Equal(5, m[14, 3]);
            Assert.Equal(m[12, 3], m[13, 3]);
            Assert.Equal(4, m[9, 2]);
            Assert.Equal(m[11, 2], m[10, 2]);
            Assert.Equal(1, g.Get<int>("pLeftAddRowCount"));
            Assert.Equal(1, g.Get<int>("pRightAddRowCount"));
        }

        [Fact]
        public void AnIdleLauncherCountsDownAndFiresAfterForceLaunchAtTicks()
        {
            Play();
            int forceLaunchAt = g.Get<int>("forceLaunchAt");
            // Set 31 short of forceLaunchAt, one tick brings a "3" countdown pop-up.
            g.Set("pLeftForceLaunchCount", forceLaunchAt - 31);
            g.Ticks(1);
            Assert.Equal("3", g.Get<List<ScoreAlert>>("scoreAlertList").Last().getValue());
            // Set one short, the left outer cell in the launcher's row is still empty after one
            // tick. After the next tick it holds a block, and the count is back at 0.
            g.Set("pLeftForceLaunchCount", forceLaunchAt - 1);
            g.Ticks(1);
            Assert.Equal(0, g.Board[0, g.Get<int>("pLeftLauncherPos")]);
            g.Ticks(1);
            Assert.NotEqual(0, g.Board[0, g.Get<int>("pLeftLauncherPos")]);
            Assert.Equal(0, g.Get<int>("pLeftForceLaunchCount"));
        }

        [Fact]
        public void HighScoresInsertBelowHigherOnesAndAboveEqualOnes()
        {
            g.NewBoard(false, 1);
            long[] scores = new long[30];
            string[] names = Enumerable.Repeat("", 30).ToArray();
            // A table of 500, 300 and 100; P1 scores 200 and the computer 300.
            scores[0] = 500;
            scores[1] = 300;
            scores[2] = 100;
            g.Set("highscores", scores);
            g.Set("highscorenames", names);
            g.Set("pLeftScore", 200L);
            g.Set("pRightScore", 300L);
            g.Set("pLeftLives", 1);
            // With one life left and pLeftGameOver set, nextLevel ends the game in state 3.
            g.Set("pLeftGameOver", 1);
            g.Call("nextLevel");
            // The old 300 keeps index 1, and the computer's equal 300 goes in at index 2. These
            // asserts read the local arrays, so they rely on nextLevel writing into the arrays
            // passed in rather than replacing them.
            Assert.Equal(new long[] { 500, 300, 300, 200, 100, 0 }, scores.Take(6));
            Assert.Equal(new[] { "", "CPU", "", "P1", "", "" }, names.Take(6));
            Assert.Equal(3, g.State);
        }

        [Fact]
        public void ARoundWonMovesALifeOverExceptInSurvival()
        {
            g.NewBoard(false, 1);
            g.Set("pRightGameOver", 1);
            g.Call("nextLevel");
            Assert.Equal(1, g.Get<int>("pLeftGames"));
            // In versus the winner takes a life from the loser: 3 each becomes 4 and 2.
            Assert.Equal(4, g.Get<int>("pLeftLives"));
            Assert.Equal(2, g.Get<int>("pRightLives"));

            g.NewBoard(true, 1);
            g.Set("pRightGameOver", 1);
            g.Call("nextLevel");
            Assert.Equal(2, g.Get<int>("pLeftGames"));
            // In survival the left keeps 3 lives, and the right is set to 255.
            Assert.Equal(3, g.Get<int>("pLeftLives"));
            Assert.Equal(255, g.Get<int>("pRightLives"));
        }

        [Fact]
        public void TheComputerPicksTheRowWhereItsBlockJoinsALikeOne()
        {
            g.NewBoard(false, 1);
            byte[] supply = g.Get<byte[]>("pRightSupply");
            int next = g.Get<int>("pRightSupplyPos");
            // The next two launches bring one colour.
            supply[next + 1] = supply[next];
            // Launched into row 1, the block lands right below the like one; every other row rates less.
            g.Board[13, 0] = supply[next];
            g.Call("cpuTurn");
            Assert.Equal(1, g.Get<int>("targetRow"));
        }

        [Theory]
        [InlineData(0f, 0f, -10f)]
        [InlineData(45f, 5f, -5f)]
        [InlineData(135f, 5f, 5f)]
        [InlineData(225f, -5f, 5f)]
        [InlineData(315f, -5f, -5f)]
        [InlineData(360f, 0f, 0f)]
        public void ASpriteMovesAlongItsHeadingByQuarters(float angle, float dx, float dy)
        {
            // The angle is in degrees from straight up (negative y). At the 10 passed after the
            // angle, a diagonal moves 5 on each axis rather than about 7.07, and 360 gives no
            // move. Positions are compared to three decimals.
            Sprite sprite = new Sprite(null, new Vector2(100, 100), new Point(5, 5), Color.White, angle, 10, Vector2.Zero, 0);
            sprite.Update(null, Rectangle.Empty);
            Assert.Equal(100 + dx, sprite.position.X, 3);
            Assert.Equal(100 + dy, sprite.position.Y, 3);
        }

        [Fact]
        public void SparksAndPopUpsFadeAndAreDroppedWhenTheirLifeEnds()
        {
            Spark spark = new Spark(null, Vector2.Zero, new Point(5, 5), Color.White, 0, 0, Vector2.Zero, 0, 60, true);
            ScoreAlert alert = new ScoreAlert("20", Vector2.Zero, Point.Zero, Color.Red, 0, 0, Vector2.Zero, 0, 60);
            spark.Update(null, Rectangle.Empty);
            alert.Update(null, Rectangle.Empty);
            // One Update at life 60 leaves alpha strictly between 0 and 255 and the pop-up scaled
            // above 1.
            Assert.InRange(spark.getColor().A, 1, 254);
            Assert.InRange(alert.color.A, 1, 254);
            Assert.True(alert.getScale() > 1);

            Play();
            List<Spark> sparks = g.Get<List<Spark>>("sparkList");
            List<ScoreAlert> alerts = g.Get<List<ScoreAlert>>("scoreAlertList");
            sparks.Clear();
            alerts.Clear();
            // Entries with life 1 are removed by the game's next frame, while the alert already
            // updated once at life 60 stays; SuppressDraw skips drawing that frame.
            sparks.Add(new Spark(null, Vector2.Zero, new Point(5, 5), Color.White, 0, 0, Vector2.Zero, 0, 1, true));
            alerts.Add(new ScoreAlert("20", Vector2.Zero, Point.Zero, Color.Red, 0, 0, Vector2.Zero, 0, 1));
            alerts.Add(alert);
            g.Game.SuppressDraw();
            g.Game.RunOneFrame();
            Assert.Empty(sparks);
            Assert.Equal(new[] { alert }, alerts);
        }

        [Fact]
        public void BackgroundObjectsAndPopUpSetupsKeepWhatTheyAreGiven()
        {
            bgObj background = new bgObj(null, Vector2.Zero, new Point(5, 5), Color.White, 0, 0, Vector2.Zero, 0, 100, false);
            Assert.Equal(1, background.scale);

            ScoreAlert44 alert = new ScoreAlert44();
            // An angle of 370 reads back as 10.
            alert.ScoreAlert(20, new Vector2(3, 4), new Point(5, 5), Color.Red, 370, 0, Vector2.Zero, 0, 60);
            Assert.Equal(new Vector2(3, 4), alert.position);
            Assert.Equal(10, alert.angle);
        }
    }
}
