// Stands in for the XNA Framework 3.1's graphics, which do not run here. Nothing is drawn:
// textures, targets and effects are blank placeholders, and SpriteBatch only keeps XNA's
// Begin/End rules and records the texts drawn with DrawString for Game.Run to print.
// Every effect parameter takes any value and reports ArrayElements (15) elements.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color
    }

    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    public enum SpriteEffects
    {
        None
    }

    public enum PrimitiveType
    {
        LineStrip
    }

    public class PresentationParameters
    {
        public int BackBufferWidth;
        public int BackBufferHeight;
        public SurfaceFormat BackBufferFormat = SurfaceFormat.Color;
    }

    public class GraphicsDevice
    {
        public PresentationParameters PresentationParameters { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        internal GraphicsDevice(int width, int height)
        {
            PresentationParameters = new PresentationParameters();
            PresentationParameters.BackBufferWidth = width;
            PresentationParameters.BackBufferHeight = height;
        }

        public void Clear(Color color)
        {
        }

        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount)
        {
        }
    }

    public class Texture2D
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        internal Texture2D(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(width, height)
        {
        }
    }

    public class RenderTarget2D
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            Width = width;
            Height = height;
        }

        public Texture2D GetTexture()
        {
            return new Texture2D(Width, Height);
        }
    }

    public class SpriteFont
    {
    }

    public class SpriteBatch
    {
        internal static List<string> FrameTexts = new List<string>();
        private bool Begun;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend);
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (Begun)
                throw new InvalidOperationException("Begin cannot be called again until End has been called.");
            Begun = true;
        }

        public void End()
        {
            CheckBegun("End");
            Begun = false;
        }

        private void CheckBegun(string call)
        {
            if (!Begun)
                throw new InvalidOperationException("Begin must be called before " + call + ".");
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            CheckBegun("Draw");
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            CheckBegun("Draw");
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            CheckBegun("Draw");
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            CheckBegun("Draw");
        }

        /// <summary>
        /// A null font or null text is not checked here and is simply recorded. XNA's DrawString
        /// throws ArgumentNullException for either.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            CheckBegun("DrawString");
            FrameTexts.Add(text + " @ " + position.X + "," + position.Y + " " + color);
        }
    }

    public class EffectParameter
    {
        public const int ArrayElements = 15;
        public object Value;
        public List<EffectParameter> Elements = new List<EffectParameter>();

        internal EffectParameter(bool isElement)
        {
            for (int i = 0; !isElement && i < ArrayElements; ++i)
                Elements.Add(new EffectParameter(true));
        }

        public void SetValue(float value) { Value = value; }
        public void SetValue(float[] value) { Value = value; }
        public void SetValue(Vector2[] value) { Value = value; }
        public void SetValue(Texture2D value) { Value = value; }
    }

    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> Parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                // An unknown name creates a new parameter here. XNA's collection gives null for a
                // name the effect does not declare.
                if (!Parameters.ContainsKey(name))
                    Parameters[name] = new EffectParameter(false);
                return Parameters[name];
            }
        }
    }

    public class EffectPass
    {
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectTechnique
    {
        public List<EffectPass> Passes = new List<EffectPass> { new EffectPass() };
    }

    public class EffectPool
    {
    }

    public class Effect
    {
        public EffectParameterCollection Parameters = new EffectParameterCollection();
        public List<EffectTechnique> Techniques = new List<EffectTechnique> { new EffectTechnique() };
        /// <summary>
        /// This always returns the first technique and cannot be set. XNA's CurrentTechnique also
        /// starts at the first technique, but the game can assign it.
        /// </summary>
        public EffectTechnique CurrentTechnique { get { return Techniques[0]; } }

        internal Effect()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class BasicEffect : Effect
    {
        public bool LightingEnabled;
        public bool VertexColorEnabled;
        public bool TextureEnabled;
        public Vector3 EmissiveColor;
        public Vector3 DiffuseColor;
        public Matrix World;
        public Matrix View;
        public Matrix Projection;

        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
        {
        }
    }

    public struct VertexElement
    {
    }

    /// <summary>
    /// Both elements are blank structs, and there is no TextureCoordinate field. XNA's vertex
    /// declares a position and a texture coordinate.
    /// </summary>
    public struct VertexPositionTexture
    {
        public static readonly VertexElement[] VertexElements = new VertexElement[2];
        public Vector3 Position;
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }
}
