// The XNA 3.1 forms that MonoGame (the later 4.0 surface) lacks: the sprite batch's blend and
// save-state modes and the sound effect's play forms that return their instance. Each hands on
// to MonoGame.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        AlphaBlend,
    }

    public enum SaveStateMode
    {
        None,
    }

    public static class SpriteBatchXna31
    {
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            Begin(spriteBatch, blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode,
            SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            // AlphaBlend, the only mode, blended as 3.1 did: with straight (not premultiplied) alpha.
            spriteBatch.Begin(sortMode, BlendState.NonPremultiplied);
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public static class SoundEffectXna31
    {
        public static SoundEffectInstance Play(this SoundEffect soundEffect, float volume)
        {
            return Play(soundEffect, volume, 0f, 0f, false);
        }

        public static SoundEffectInstance Play(this SoundEffect soundEffect, float volume,
            float pitch, float pan, bool loop)
        {
            SoundEffectInstance instance = soundEffect.CreateInstance();
            instance.Volume = volume;
            instance.Pitch = pitch;
            instance.Pan = pan;
            instance.IsLooped = loop;
            instance.Play();
            return instance;
        }
    }
}
