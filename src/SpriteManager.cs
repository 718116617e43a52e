using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace matrixx
{
    /// <summary>
    /// Game component that owns the sparks: it creates them, advances them, draws them and drops
    /// them once their age runs out.
    /// </summary>
    public class SpriteManager : DrawableGameComponent
    {
        private byte[] map = new byte[(50 * 50)];
        private int mx;
        private int my;

        // Through this SpriteBatch all out sprites will get drawn
        private SpriteBatch spriteBatch;
        private List<Sprite> spriteList = new List<Sprite>();
        private List<Spark> sparkList = new List<Spark>();

        // An offset for our screen
        private Vector2 screenOffset;
        private Random rand = new Random();

        public SpriteManager(Game game)
            : base(game)
        {
        }

        // Execution of the method that initializes our DrawableGameComponent
        public override void Initialize()
        {
            base.Initialize();
        }

        // Execution of the method that loads our game content
        protected override void LoadContent()
        {
            // Initializing our spriteBatch
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            base.LoadContent();
        }

        public void addSpark(int x, int y, Color color)
        {
            // The texture is requested from the content manager on every call; each spark is 5x5,
            // moves 1 unit per update at a random whole-degree heading from 0 to 359, and lasts
            // 500 updates.
            sparkList.Add(
            new Spark(
               Game.Content.Load<Texture2D>("square32"),
                  new Vector2(x, y),
                  new Point(5, 5),
                  color,
                  rand.Next(0, 360),
                  1,
                  Vector2.Zero,
                  0,
               500, // The sprite is alive while age > 0
               false));
        }
        // Execution of the update method
        public override void Update(GameTime gameTime)
        {
            // Update our sparks
            foreach (Spark spark in sparkList) spark.Update(
                 gameTime,
                 Game.Window.ClientBounds);

            // Removing sprites no longer alive
            for (int i = sparkList.Count - 1; i >= 0; i--)
            {

                // Removing sprites when their life becomes less than 1
                if (sparkList[i].age < 1)
                {
                    // The loop walks backwards so removing an entry does not shift the indices
                    // still to be visited. Sparks are updated before this pass, so a spark is
                    // removed in the same frame its age drops below 1.
                    sparkList.Remove(sparkList[i]);
                }
            }
            base.Update(gameTime);
        }

        // Execution of the Draw method
        public override void Draw(GameTime gameTime)
        {
            // Draw all our sprites
            foreach (Sprite sprite in spriteList) sprite.Draw(gameTime, spriteBatch);

            // Draw our sparks
            foreach (Spark spark in sparkList) spark.Draw(
                         gameTime,
                         spriteBatch);
             
            // Sprites are drawn before sparks; every Draw call begins and ends its own batch, so
            // the FrontToBack sort only orders within one sprite's draw.
            base.Draw(gameTime);
        }
    }
}
