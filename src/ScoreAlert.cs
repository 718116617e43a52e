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
    /// A score pop-up that counts down from its life, fading out and growing each update; it holds
    /// its value as text and has no texture of its own.
    /// </summary>
    class ScoreAlert
    {
        // To keep track of our sprite
        // Texture that will be drawn to represent our sprite
        protected Texture2D textureImage;
        public Vector2 position;
        protected float speed;
        public float angle;

        protected Point size;
        protected Vector2 origin;

        // The color the alert will be drawn in.
        // Altering this field will let you tint the alerts.
        // White is the neutral (ie. no tint) color.
        public Color color;

        protected int collisionOffset;
        protected Vector2 direction;
        public int life;
        public int age;
        public float scale = 1f;
        protected float alphaMultiplier;
        bool enableRotate;
        string value = "0";

        // This is the constructor that will be used when we create our alerts
        public ScoreAlert(
            string value,
            Vector2 position,
            Point size,
            Color color,
            float angle,
            float speed,
            Vector2 direction,
            int collisionOffset,
            int life)
        {
            this.value = value;
            this.position = position;
            this.size = size;
            this.angle = angle;
            this.speed = speed;

            // Integer division on the size, so an odd size rounds the centre down: a 5x5 size
            // gives an origin of (2, 2).
            origin.X = this.size.X / 2;
            origin.Y = this.size.Y / 2;

            // The alerts color
            this.color = color;

            // This is the collision offset we want for our alert.
            this.collisionOffset = collisionOffset;

            // The direction the alert is going in
            this.direction = direction;
            this.life = life;
            // Age starts at life and counts down, so it is the number of updates left rather than
            // the number elapsed.
            this.age = life;

            // Making sure our angle is in the 0-360 degree range
            if (this.angle > 360.0f)
                this.angle -= 360.0f;

            // Calculating the alpha multiplier that will make our alert 
            // fade out over it's life
            alphaMultiplier = 255f / this.life;
        }



        // Our overriden Update function
        public void Update(GameTime gametime, Rectangle clientBounds)
        {
            // Alpha falls in step with age: with a life of 50 the multiplier is 5.1, so after 10
            // updates the alpha is byte(40 * 5.1) = 204. Scale grows by 0.2 each update, reaching
            // 11 after 50 updates from 1.
            age--;
            color.A = (byte)(age * alphaMultiplier);
            scale += 0.2f;
        }
        public string getValue()
        {
            return value;
        } 
        public float getScale()
        {
            return scale;
        }

        // Method that gets called when the alert is to be drawn.
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The batch is begun and ended with nothing drawn in between, so the value text is not
            // rendered here.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
            spriteBatch.End();
        }


    }
    }
