using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace matrixx.Tests
{
    /// <summary>
    /// One Game1 for all tests, built as Program builds it (MonoGame allows one game at a time).
    /// Frames are stepped with RunOneFrame; held keys go in through MonoGame's keyboard list, so
    /// the game's own Keyboard.GetState reads them. Private state is read and set by reflection.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public readonly Game1 Game = new Game1();
        readonly List<Keys> held = new List<Keys>();

        public GameFixture()
        {
            // One Update and one Draw a frame, however long a frame takes here.
            Game.IsFixedTimeStep = false;
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { held });
            Game.RunOneFrame();
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Game1).GetField(field, All).GetValue(Game);
        }

        public void Set(string field, object value)
        {
            typeof(Game1).GetField(field, All).SetValue(Game, value);
        }

        public void Call(string method)
        {
            typeof(Game1).GetMethod(method, All).Invoke(Game, null);
        }

        public int State
        {
            get { return Get<int>("gameState"); }
        }

        public byte[,] Board
        {
            get { return Get<byte[,]>("matr"); }
        }

        /// <summary>Steps frames with the keys held; only every 30th and the last are drawn, to save time.</summary>
        public void Frames(int count, params Keys[] keys)
        {
            Until(() => false, count, keys);
        }

        /// <summary>One logic tick of play is eight frames.</summary>
        public void Ticks(int count, params Keys[] keys)
        {
            Frames(8 * count, keys);
        }

        /// <summary>Steps frames until the condition holds, at most max of them, and says whether it did.</summary>
        public bool Until(Func<bool> condition, int max, params Keys[] keys)
        {
            held.Clear();
            held.AddRange(keys);
            bool met = false;
            for (int i = 0; i < max && !met; i++)
            {
                if (i < max - 1 && i % 30 != 29)
                {
                    Game.SuppressDraw();
                }
                Game.RunOneFrame();
                met = condition();
            }
            held.Clear();
            return met;
        }

        /// <summary>Picks a menu entry as a player does and waits through the start screen into play.</summary>
        public void StartFromMenu(int menuPos)
        {
            Set("gameState", 0);
            Set("menudelay", 51);
            Set("menuPos", menuPos);
            Frames(1, Keys.Z);
            Assert.True(Until(() => State == 7, 100));
            Frames(1, Keys.Z);
            Assert.True(Until(() => State == 1, 100));
        }

        /// <summary>Waits out "Ready..." and "GO!" until the board takes input.</summary>
        public void WaitForGo()
        {
            Assert.True(Until(() => Get<int>("preGameCount") >= 302, 300));
        }

        /// <summary>A fresh 24 by 10 first-level board, as startGame and nextLevel build it.</summary>
        public void NewBoard(bool survival, int players)
        {
            Set("survival", survival);
            Set("players", players);
            Call("startGame");
            Call("nextLevel");
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
