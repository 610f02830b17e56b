// Stands in for the XNA Framework 3.1's content pipeline, which does not run here. Load reads no
// file: it gives a blank texture of TextureSize (128) pixels square, a font or an effect.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        public const int TextureSize = 128;
        public string RootDirectory = "";

        internal ContentManager()
        {
        }

        public T Load<T>(string assetName)
        {
            if (typeof(T) == typeof(Texture2D))
                return (T)(object)new Texture2D(TextureSize, TextureSize);
            if (typeof(T) == typeof(SpriteFont))
                return (T)(object)new SpriteFont();
            if (typeof(T) == typeof(Effect))
                return (T)(object)new Effect();
            throw new NotSupportedException("No placeholder for " + typeof(T).Name + " (" + assetName + ").");
        }
    }
}
