/*
 * A sprite that fades toward transparent over a set number of updates while moving along its angle
 * like any Sprite. The constructor sets age equal to life and precomputes the alpha step. Update
 * lowers age and recomputes alpha before moving. Draw chooses between rotated and upright drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace matrixx
{
    class Spark : Sprite
    {
        public int life;
        public int age;
        protected float alphaMultiplier;
        bool enableRotate;


        public Spark(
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

            // Calculating the alpha multiplier that will make our spark 
            // fade out over it's life
            alphaMultiplier = 255f / this.life;
        }

        // Our overriden Update function
        public override void Update
             (GameTime gametime, Rectangle clientBounds)
        {
            // Age counts down once per Update; SpriteManager removes the spark once age drops
            // below 1.
            age--;

            // Alpha falls linearly with age. With a life of 500 the multiplier is 0.51, so at age
            // 250 alpha is 127.5, truncated to 127, and it reaches 0 when age does.
            color.A = (byte)(age * alphaMultiplier);

            //makes the sprite in motion
            base.Update(gametime, clientBounds);
        }
 

        // Our overriden Draw method
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // When rotation is off, the angle still steers movement in Update, but the texture is
            // drawn upright.
            if (this.enableRotate)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
                spriteBatch.Draw(textureImage, position, null, color,
                        MathHelper.ToRadians(angle), origin, scale, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            } else { 
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
                spriteBatch.Draw(textureImage, position, null, color,
                       0.0f, origin, scale, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            }
        }
    }
}
