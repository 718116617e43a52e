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
    /// Background object that fades out over its life like a spark, draws at an integer scale, and
    /// can optionally show its rotation.
    /// </summary>
    class bgObj : Sprite
    {
        public int life;
        public int age;
        protected float alphaMultiplier;
        bool enableRotate;
        public new int scale = 1;

        public bgObj(
            Texture2D textureImage,
            Vector2 position,
            Point size,
            Color color,
            float angle,
            float speed,
            Vector2 direction,
            int collisionOffset,
            int life,
            bool enableRotate) 
            : base(textureImage, position, size, color, angle, speed, direction, collisionOffset)
        {
            this.enableRotate = enableRotate;
            this.life = life;
            this.age = life;

            // Making sure our angle is in the 0-360 degree range
            if (this.angle > 360.0f)
                this.angle -= 360.0f;

            // Calculating the alpha multiplier that will make our object 
            // fade out over it's life
            alphaMultiplier = 255f / this.life;
            // Scale is derived from life alone: a life of 90 gives a scale of 10, and a life of
            // 99 or more keeps the normal scale of 1.
            scale = System.Math.Max(1, 100 - this.life);
        }

        // Our overriden Update function
        public override void Update
             (GameTime gametime, Rectangle clientBounds)
        {
            // Alpha is age times 255 / life, so it starts at 255 and falls linearly to 0 when age
            // reaches 0; further updates push age negative and the byte cast no longer follows
            // that line.
            age--;

            color.A = (byte)(age * alphaMultiplier);

            //makes the sprite in motion
            base.Update(gametime, clientBounds);
        }
 

        // Our overriden Draw method
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // When rotation is off the object still moves along its angle but is drawn unrotated.
            if (this.enableRotate)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
                spriteBatch.Draw(textureImage, position, null, color,
                        MathHelper.ToRadians(angle), origin, scale, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            } else
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
                spriteBatch.Draw(textureImage, position, null, color,
                       0.0f, origin, scale, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            }
        }
    }
}
