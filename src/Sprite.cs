/*
 * A textured game object with a position, an angle in degrees and a speed, moved a fixed step each
 * Update and drawn centred on its origin. The constructor computes the origin as half the size.
 * Both Draw and collisionRect use it, so the position marks the sprite's centre. Subclasses
 * override Update and Draw, calling base.Update to keep the movement. The get and set methods
 * expose the protected state to other code.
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
    class Sprite
    {
        protected Texture2D textureImage;
        public Vector2 position;
        protected float speed;
        public float angle;
        protected Point size;
        protected Vector2 origin;
        protected Color color;
        protected int collisionOffset;
        protected Vector2 direction;
        protected float scale = 1.0f;

        // Constructor
        public Sprite(
            Texture2D textureImage,
            Vector2 position,
            Point size,
            Color color,
            float angle,
            float speed,
            Vector2 direction,
            int collisionOffset)
        {
            this.textureImage = textureImage;
            this.position = position;
            this.size = size;
            this.angle = angle;
            this.speed = speed;

            // Integer division happens before the assignment, so a 5x5 sprite gets an origin of
            // (2, 2), not (2.5, 2.5).
            origin.X = this.size.X / 2;
            origin.Y = this.size.Y / 2;

            this.color = color;
            this.collisionOffset = collisionOffset;
            this.direction = direction;

        }

        public virtual Rectangle collisionRect
        {
            get
            {
                // The box is centred on position and shrunk by collisionOffset on each side. A
                // 32x32 sprite at (100, 100) with an offset of 4 gives a rectangle at (88, 88)
                // sized 24x24.
                return new Rectangle(
                    (int)position.X + collisionOffset - (int)origin.X,
                    (int)position.Y + collisionOffset - (int)origin.Y,
                    size.X - (2 * collisionOffset),
                    size.Y - (2 * collisionOffset));
            }
        }
        public virtual void Update(GameTime gametime, Rectangle clientBounds)
        {
            // Angle is measured clockwise from straight up, with screen Y growing downward. Each
            // quadrant splits speed linearly between X and Y rather than with sine and cosine, so
            // the two step sizes add up to speed: at 45 degrees and speed 1 the sprite moves 0.5
            // right and 0.5 up. Only angles from 0 up to but not including 360 match a branch.
            if (angle < 90.0f)
            {
                position.X += (float)(angle / 90.0 * speed);
                position.Y -= (float)((1.0 - angle / 90.0) * speed);
            }
            if (angle >= 90.0f && angle < 180.0f)
            {
                position.X += (float)((1.0 - (angle - 90.0) / 90.0) * speed);
                position.Y += (float)((angle - 90.0) / 90.0 * speed);
            }
            if (angle >= 180.0f && angle < 270.0f)
            {
                position.X -= (float)((angle - 180.0) / 90.0 * speed);
                position.Y += (float)((1.0 - (angle - 180.0) / 90.0) * speed);
            }
            if (angle >= 270.0f && angle < 360.0f)
            {
                position.X -= (float)((1.0 - (angle - 270.0) / 90.0) * speed);
                position.Y -= (float)((angle - 270.0) / 90.0 * speed);
            }
        }


         // This is the default Draw method which you can override if you have
          // special needs.
            public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Each sprite opens and closes its own batch, so draws are not combined across
            // sprites; one scale applies to both axes.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
            spriteBatch.Draw(textureImage, position, null, color,
               MathHelper.ToRadians(angle), origin, scale, SpriteEffects.None, 0.0f);
            spriteBatch.End();
        }

        // This method will be used if we need to set the position of our sprite.
        public void setPosition(Vector2 pos)
        {
            position = pos;
        }
        public Vector2 getPosition()
        {
            return position;
        }

        public float getAngle()
        {
            return angle;
        }
        public float getSpeed()
        {
            return speed;
        }

        public void setSpeed(float sp)
        {
            speed = sp;
        }

        public Color getColor()
        {
            return color;
        }
        public void setColor(Color col)
        {
            color = col;
        }

        public Vector2 getOrigin()
        {
            return origin;
        }
        public Point getSize()
        {
            return size;
        }

        public Texture2D getTexture()
        {
            return textureImage;
        }
    }
}
