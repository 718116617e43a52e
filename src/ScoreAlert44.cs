/*
 * Holds a score popup's position, motion settings and fade state. ScoreAlert sets them up, then
 * each Update call counts age down by one, lowers the color's alpha in step with the remaining age
 * and enlarges the scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace matrixx
{
    class ScoreAlert44
    {
        public int life;
        public int age;

        protected float alphaMultiplier;

        private bool enableRotate;

        protected Texture2D textureImage;

        public Vector2 position;

        protected float speed;
        public float angle;
        protected Point size;
        protected Vector2 origin;
        protected Color color;
        protected float scale = 1.0f;
        protected int collisionOffset;
        protected Vector2 direction;

        public void ScoreAlert(int value,
           Vector2 position, Point size, Color color, float angle,
           float speed, Vector2 direction, int collisionOffset, int life)
        {
            this.position = position;
            this.size = size;
            this.color = color;
            this.angle = angle;
            this.speed = speed;
            this.direction = direction;
            this.collisionOffset = collisionOffset;
            this.life = life;
            this.age = life;

            // Subtracts 360 only once, so 400 becomes 40 but 800 becomes 440.
            if (this.angle > 360)
                this.angle -= 360;

            // Maps the remaining age linearly onto alpha 0–255; for example, life 51 gives 5, so
            // after one Update age 50 yields alpha 250.
            alphaMultiplier = 255f / this.life;
        }

        public void Update(GameTime gametime,
           Rectangle clientBounds)
        {
            age--;

            color.A = ((byte)(age * alphaMultiplier));

            // Scale grows by 0.2 per call with no limit, reaching 3.0 after ten updates.
            scale += 0.2f;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);

            spriteBatch.End();
        }
    }
}
