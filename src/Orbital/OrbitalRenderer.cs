/*
 * Draws the game each frame through one shared renderer: spheres and orbit rings from the logic's
 * object list as additive sprites, short-lived shader effects queued by the Notify methods, and
 * the score text. LoadContent must run before Update or Draw, because it creates the textures,
 * effects, buffers and effect list they use. Update moves each queued effect's alpha and drops the
 * ones that finish. When the logic has blur on, Draw blurs the back buffer before drawing, draws
 * the new frame, then adds the blurred old frame to it so moving objects leave a fading trail.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using TalmeLix;
using static Orbital.OrbitalGame;

namespace Orbital
{
    public class OrbitalRenderer
    {
        /// <summary>
        /// Logical view size. World positions are centred on the origin, so half of each is added
        /// to reach sprite coordinates, and the orbit projection spans the same size.
        /// </summary>
        public const int ViewWidth = 1280;
        public const int ViewHeight = 720;
        /// <summary>
        /// Rings are drawn only for spheres within this distance of the player, and fade linearly
        /// to nothing at the limit.
        /// </summary>
        public const float OrbitDrawRange = 600;
        public const float OrbitScaleRange = 300;
        /// <summary>
        /// Orbit radii up to this size draw at full brightness, falling linearly over the next 200
        /// units; a radius of 200 gives half brightness.
        /// </summary>
        public const float OrbitScaleUnit = 100;
        /// <summary>
        /// A sphere at zero health is still drawn at this fraction of its colour: health 0 gives
        /// 0.2, 0.5 gives 0.6 and 1 gives 1.0.
        /// </summary>
        public const float MinHealthFactor = 0.2f;
        public const int BorderSize = 16;
        /// <summary>
        /// One queued shader effect: its centred world position, its slot in HeightTextures and
        /// EffectDurations, and an alpha that Update moves toward 1 or 0.
        /// </summary>
        private struct ShiftEffect
        {
            public ShiftEffect(Vector2 pos, int index, float alpha)
            {
                Pos = pos;
                Index = index;
                Alpha = alpha;
            }
            public Vector2 Pos;
            public int Index;
            public float Alpha;
        };
        /// <summary>
        /// Slots in the four-element HeightTextures and EffectDurations arrays.
        /// </summary>
        private const int EffectBounce = 0;
        private const int EffectScore = 1;
        private const int EffectDamage = 2;
        private const int EffectDeath = 0;
        private const int EffectHeal = 0;
        private const int EffectGravity = 0;
        private const int EffectPlayer = 3;
        private const int EffectCount = 4;
        /// <summary>
        /// When false, the bounce, damage and score notifications queue nothing and play no sound;
        /// the death notification ignores it.
        /// </summary>
        public bool EffectsEnabled = true;
        public float EffectDuration = 2f;
        

        /// <summary>
        /// Multiplier on each effect texture's size when it is drawn centred on its position.
        /// </summary>
        public float EffectScale = 2f;

        /// <summary>
        /// Vertex count of the line-strip circle; the first and last vertices coincide, so 99
        /// segments close the ring.
        /// </summary>
        public const int OrbitIterations = 100;

        /// <summary>
        /// The single instance returned by Get.
        /// </summary>
        private static OrbitalRenderer Self;

       
        private Texture2D CircleTemplate;
        private Texture2D StretchTex;
        private Texture2D StageTex;
        private GraphicsDevice Device;
        private SpriteBatch Sprites;
        
        //OrbitDisplay
        public bool OrbitVisible = true;
        /// <summary>
        /// True draws rings as the stretched orbit texture; false draws the unit-circle line strip
        /// through OrbitEffect.
        /// </summary>
        bool OrbitIsTex = true;
        private Texture2D OrbitTemplate;
        private VertexDeclaration OrbitVertexDeclaration;
        private BasicEffect OrbitEffect;
        /// <summary>
        /// Unit circle in the XY plane, scaled and moved onto each ring through OrbitEffect.World.
        /// </summary>
        private VertexPositionTexture[] OrbitData;

        //Healthbar
        private Color LeftColor;
        /// <summary>
        /// A sphere's HealCharge blends between LeftColor and this colour.
        /// </summary>
        private Color RightColor;

        //Effects
        private Effect ShapeShiftEffect;
        private Texture2D ProfileTex;
        Texture2D[] HeightTextures;
        List<ShiftEffect> EffectList;
        /// <summary>
        /// Seconds each effect type takes for its alpha to cross from 0 to 1; a negative value
        /// makes the alpha fall instead, so that effect fades out from 1.
        /// </summary>
        public float[] EffectDurations;

        //Blurring
        private Effect GaussianBlur;
        /// <summary>
        /// Full-size copies of the back buffer: OldBackBuffer is taken before the sprites are drawn
        /// and NewBackBuffer after.
        /// </summary>
        private ResolveTexture2D NewBackBuffer;
        private ResolveTexture2D OldBackBuffer;
        /// <summary>
        /// Half-resolution targets for the two blur passes, horizontal into the first and vertical
        /// into the second.
        /// </summary>
        private RenderTarget2D RenderTarget1;
        private RenderTarget2D RenderTarget2;
        /// <summary>
        /// Blurred result of the last BlurBackbuffer, drawn under the new frame in BlendBuffers.
        /// </summary>
        private Texture2D TargetTexture;
        private Vector2[] SampleOffsetsHoriz;
        private Vector2[] SampleOffsetsVert;
        private Rectangle FullScreenRect;
        private Rectangle HalfScreenRect;
        public float BlurAmount = 1f;
        /// <summary>
        /// These and BlurAmount only take effect when RefreshBlurParams runs.
        /// </summary>
        public float OldFrameSurvival = 0.96f;
        public float NewFrameSurvival = 0.50f;
        private Color OldFrameColor;
        private Color NewFrameColor;


        /// <summary>
        /// Scratch values shared by the draw methods; each sets only the parts it needs, so the
        /// rest keep what an earlier draw left.
        /// </summary>
        private Color DrawColor; //reusable
        private Vector3 DrawPos; //reusable
        private Vector2 SpriteCenter; //reusable
        private Rectangle DestRect; //reusable
        private Rectangle SourceRect; //reusable

        //Singleton
        private OrbitalRenderer()
        {

        }

        /// <summary>
        /// Creates the renderer on the first call and returns the same one after; nothing is loaded
        /// here, so LoadContent still has to run.
        /// </summary>
        public static OrbitalRenderer Get()
        {
            if (Self == null) Self = new OrbitalRenderer();
            return Self;
        }

        #region Content & Loading


        /// <summary>
        /// Loads textures and effects through the game's content manager and builds the buffers;
        /// the back-buffer size and format read here fix the size of the blur buffers.
        /// </summary>
        public void LoadContent()
        {
            ContentManager Content = Program.GetGame().Content;
            CircleTemplate = Content.Load<Texture2D>("Textures\\CircleTemplate");
            OrbitTemplate = Content.Load<Texture2D>("Textures\\OrbitTemplate");
            StretchTex = Content.Load<Texture2D>("Textures\\Stretch");
            StageTex = Content.Load<Texture2D>("Textures\\Stage");
            Sprites = Program.GetGame().SpriteBatch;
            Device = Program.GetGame().Graphics.GraphicsDevice;

            DestRect = new Rectangle(0, 0, CircleTemplate.Width, CircleTemplate.Height);
            SourceRect = new Rectangle(0, 0, CircleTemplate.Width, CircleTemplate.Height);
            SpriteCenter = Vector2.Zero;
            //Circle Constants
            LeftColor = new Color(200, 100, 25, 100);
            RightColor = new Color(120, 70, 220, 100);

            // Four slots, indexed by the effect constants above.
            HeightTextures = new Texture2D[4];
            EffectDurations = new float[4];
            EffectList = new List<ShiftEffect>();

            ProfileTex = Content.Load<Texture2D>("Textures\\EffectProfile");
            HeightTextures[OrbitalRenderer.EffectBounce] = Content.Load<Texture2D>("Textures\\EffectHeight2");
            HeightTextures[OrbitalRenderer.EffectScore] = Content.Load<Texture2D>("Textures\\EffectHeight3");
            HeightTextures[OrbitalRenderer.EffectDamage] = Content.Load<Texture2D>("Textures\\EffectHeight4");
            HeightTextures[OrbitalRenderer.EffectPlayer] = Content.Load<Texture2D>("Textures\\Player");
            EffectDurations[OrbitalRenderer.EffectBounce] = 2f;
            EffectDurations[OrbitalRenderer.EffectScore] = 2f;
            EffectDurations[OrbitalRenderer.EffectDamage] = 2f;
            // Negative, so the death effect, queued at alpha 1, fades until its alpha drops below
            // 0.
            EffectDurations[OrbitalRenderer.EffectPlayer] = -2f;
            ShapeShiftEffect = Content.Load<Effect>("Effects\\ShapeShifter");
            ShapeShiftEffect.Parameters["HeightField"].SetValue(HeightTextures[0]);
            ShapeShiftEffect.Parameters["Profile"].SetValue(ProfileTex);
            ShapeShiftEffect.Parameters["Alpha"].SetValue(0.5f);
            ShapeShiftEffect.Parameters["Range"].SetValue(0.2f);
            ShapeShiftEffect.Parameters["VOffset"].SetValue(0f);

            //Orbit Pre-Setup
            OrbitVertexDeclaration = new VertexDeclaration(Device, VertexPositionTexture.VertexElements);
            // Unlit and untextured with a black diffuse colour, so the line colour comes from
            // EmissiveColor alone.
            OrbitEffect = new BasicEffect(Device, null);
            OrbitEffect.LightingEnabled = false;
            OrbitEffect.VertexColorEnabled = false;
            OrbitEffect.TextureEnabled = false;
            OrbitEffect.EmissiveColor = Vector3.One;
            OrbitEffect.DiffuseColor = Vector3.Zero;
            OrbitEffect.World = Matrix.Identity;
            OrbitEffect.View = Matrix.Identity;
            // Orthographic view of the full view size centred on the origin, so world positions
            // are used directly with Y negated.
            OrbitEffect.Projection = Matrix.CreateOrthographic(ViewWidth, ViewHeight, -100, 100);

            OrbitData = new VertexPositionTexture[OrbitIterations];
            for(int i = 0; i < OrbitIterations; i++)
            {
                // The angle runs from 0 to 2π in 99 steps, so i = 0 and i = 99 both give (1, 0).
                OrbitData[i].Position.X = (float)Math.Cos((i / (float)(OrbitIterations-1)) * Math.PI * 2.0);
                OrbitData[i].Position.Y = (float)Math.Sin((i / (float)(OrbitIterations-1)) * Math.PI * 2.0);
                OrbitData[i].Position.Z = 0f;
            }

            //Effects
            GaussianBlur = Content.Load<Effect>("Effects\\GaussianBlur");
            PresentationParameters pp = Device.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            // Blur targets are half the back buffer in each dimension; a 1280x720 buffer gives
            // 640x360.
            int blurX = width / 2;
            int blurY = height / 2;
            SurfaceFormat format = pp.BackBufferFormat;
            NewBackBuffer = new ResolveTexture2D(Device, width, height, 1, format);
            OldBackBuffer = new ResolveTexture2D(Device, width, height, 1, format);
            RenderTarget1 = new RenderTarget2D(Device, blurX, blurY, 1, format);
            RenderTarget2 = new RenderTarget2D(Device, blurX, blurY, 1, format);

            FullScreenRect = new Rectangle(0, 0, width, height);
            HalfScreenRect = new Rectangle(0, 0, blurX, blurY);
            
            // Runs after RenderTarget1 exists, because the sample offsets are divided by its size.
            RefreshBlurParams();



        }

        /// <summary>
        /// Recomputes the blur kernel and turns each survival factor into a grey tint with the same
        /// alpha; 0.96 gives about 245 in every channel.
        /// </summary>
        public void RefreshBlurParams()
        {
            ComputeBlurParameters();
            OldFrameColor = new Color(new Vector4(OldFrameSurvival, OldFrameSurvival, OldFrameSurvival, OldFrameSurvival));
            NewFrameColor = new Color(new Vector4(NewFrameSurvival, NewFrameSurvival, NewFrameSurvival, NewFrameSurvival));
        }
        #endregion

        /// <summary>
        /// i advances only when an effect is kept, because RemoveAt shifts the next effect into
        /// slot i.
        /// </summary>
        public void Update(GameTime time)
        {
            for (int i = 0; i < EffectList.Count; )
            {
                ShiftEffect effect = EffectList[i];
                // With a 2-second duration and a 1/60 s frame, alpha changes by about 0.0083 per
                // frame, so the effect is removed after about 2 seconds.
                effect.Alpha += (float)(time.ElapsedGameTime.TotalSeconds
                / EffectDurations[effect.Index]);
                if (effect.Alpha > 1.0f || effect.Alpha < 0f)
                {
                    EffectList.RemoveAt(i);
                }
                else
                {
                    // ShiftEffect is a struct, so the changed copy has to be written back into the
                    // list.
                    EffectList[i] = effect;

                    i++;
                }
            }
        }

        /// <summary>
        /// Order matters: the back buffer is blurred before DrawSprites clears it, and BlendBuffers
        /// must come after so it captures the newly drawn frame.
        /// </summary>
        public void Draw(GameTime time)
        {
           
            if (OrbitalLogic.Get().BlurOn)
                BlurBackbuffer(time);
            DrawSprites(time);
            if(OrbitalLogic.Get().BlurOn)
            BlendBuffers(time);
        }

        private void DrawSprites(GameTime time)
        {
            Device.Clear(Color.Black);
            // Additive blending makes overlapping spheres and rings brighten each other instead of
            // covering them.
            Sprites.Begin(SpriteBlendMode.Additive);
            
           
            foreach (OrbitalLogic.GameObject o in OrbitalLogic.Get().ObjectList)
            {
                if (o is OrbitalLogic.SphereObject)
                    DrawSphere(o as OrbitalLogic.SphereObject, time);
                if (o is OrbitalLogic.Player && OrbitVisible)
                    DrawOrbit(o as OrbitalLogic.Player, time);
            }
            // Stage overlay drawn over the whole screen in the same additive batch.
            Sprites.Draw(StageTex, FullScreenRect, Color.White);

            Sprites.End();

            //Shader Shifters
            int LastIndex = -1;
            // Each effect gets its own immediate batch, so the parameters set just before it apply
            // to that sprite alone.
            for (int i = 0; i < EffectList.Count; i++)
            {
                ShiftEffect effect = EffectList[i];
                Vector2 screenPos = effect.Pos;
                screenPos.X += ViewWidth / 2;
                screenPos.Y += ViewHeight / 2;
                // The texture's vertical offset comes from the effect's horizontal position
                // relative to SeparationBuffer, clamped to ±0.9 and mapped into 0..1; a position
                // of half the buffer gives 0.5, then 0.75.
                float heightval = effect.Pos.X / OrbitalLogic.Get().SeparationBuffer;

                heightval = MathHelper.Clamp(heightval, -0.9f, 0.9f);
                heightval = (heightval + 1f) / 2f; //  (x + 1) / 2

                ShapeShiftEffect.Parameters["VOffset"].SetValue(heightval);
                ShapeShiftEffect.Parameters["Alpha"].SetValue(effect.Alpha);
                // HeightField is rebound only when the effect type differs from the one drawn just
                // before.
                if (effect.Index != LastIndex)
                {
                    ShapeShiftEffect.Parameters["HeightField"].SetValue(HeightTextures[effect.Index]);
                    
                    LastIndex = effect.Index;
                }
                Sprites.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                ShapeShiftEffect.Begin();

                ShapeShiftEffect.CurrentTechnique.Passes[0].Begin();
                // Centres the scaled texture on the effect: a 64-pixel texture at scale 2 covers
                // 128 pixels, starting 64 left of centre.
                DestRect.X = (int)(screenPos.X - (HeightTextures[effect.Index].Width * EffectScale / 2));
                DestRect.Y = (int)(screenPos.Y - (HeightTextures[effect.Index].Height * EffectScale / 2));
                DestRect.Width = (int)(HeightTextures[effect.Index].Width * EffectScale);
                DestRect.Height = (int)(HeightTextures[effect.Index].Height * EffectScale);

                Sprites.Draw(HeightTextures[effect.Index], DestRect, Color.White);                
                // An immediate batch takes the shader begun after it, and ends inside the pass.
                Sprites.End();
                ShapeShiftEffect.CurrentTechnique.Passes[0].End();


                ShapeShiftEffect.End();
                
            }
            //Draw Score
            MenuManager.Get().GetFrame("ScoreFrame").DisplayText = "Score:";
            foreach (int score in GameModeLogic.Score.Scores)
                MenuManager.Get().GetFrame("ScoreFrame").DisplayText += " " + score;
            MenuManager.Get().GetFrame("ScoreFrame").Draw(time);
    }

        /// <summary>
        /// Tints the circle template by HealCharge and health. With VelocityScale off it draws one
        /// scaled circle; otherwise it draws a capsule of two half circles joined by a stretched
        /// middle along the velocity.
        /// </summary>
        public void DrawSphere(OrbitalLogic.SphereObject theSphere, GameTime time)
        {
            Vector2 pos = theSphere.Pos;
            float rad = theSphere.Radius * 128f / 119f; //compensate radius to draw bounding box
            // Converts the centred world position to the sprite's top-left corner on screen.
            pos.X += ViewWidth / 2 - rad;
            pos.Y += ViewHeight / 2 - rad;
            float scaleAmt = (rad * 2) / CircleTemplate.Width;
            // HealCharge from -1 to 1 maps to a blend factor from 0 to 1: -1 gives LeftColor, 1
            // gives RightColor and 0 an even mix.
            float healcharge = (theSphere.HealCharge + 1f) / 2f;
            float healthScale = theSphere.Health * (1f - MinHealthFactor) + MinHealthFactor;
            // Each channel is blended, then darkened by the health factor; the alpha of DrawColor
            // is not set here.
            DrawColor.R = (byte) ((RightColor.R * healcharge + LeftColor.R * (1f-healcharge))*healthScale);
            DrawColor.G = (byte)((RightColor.G * healcharge + LeftColor.G * (1f - healcharge)) * healthScale);
            DrawColor.B = (byte)((RightColor.B * healcharge + LeftColor.B * (1f - healcharge)) * healthScale);
            if (!OrbitalLogic.Get().VelocityScale)
            {
                Sprites.Draw(CircleTemplate, pos, null, DrawColor, 0, Vector2.Zero, scaleAmt, SpriteEffects.None, 0.0f);
                return;
            }
            // otherpos is the sphere's centre on screen; both half circles turn about it.
            Vector2 otherpos = pos;
            otherpos.X += rad;
            otherpos.Y += rad;
            Vector2 normalvel = theSphere.Velocity;
            // A zero velocity normalises to NaN components, so the angle is reset to 0 below.
            normalvel.Normalize();
            float rotamt = (float)Math.Atan2(normalvel.Y, normalvel.X);
            if (float.IsNaN(rotamt)) rotamt = 0f;
            Vector2 Stretch = Vector2.Zero;
            // The middle piece is as long as the distance moved this frame and as tall as the
            // sphere's diameter.
            Stretch.X = (theSphere.Velocity.Length() * (float)time.ElapsedGameTime.TotalSeconds) / StretchTex.Width;
            Stretch.Y = (rad * 2) / StretchTex.Height;

            SourceRect.Height = CircleTemplate.Height;
            // The source is half of the template; the right half is drawn first, pivoting at its
            // left edge, as the leading cap at the current centre.
            SourceRect.Width = CircleTemplate.Width / 2;
            SpriteCenter.Y = CircleTemplate.Height / 2;

            SourceRect.X = CircleTemplate.Width / 2;
            SpriteCenter.X = 0f;
            Sprites.Draw(CircleTemplate, otherpos, SourceRect, DrawColor, rotamt, SpriteCenter, scaleAmt, SpriteEffects.None, 0.1f);

            SourceRect.X = 0;
            SpriteCenter.X = CircleTemplate.Width / 2;
            // The left half, pivoting at its right edge, is drawn one frame's travel back as the
            // trailing cap.
            otherpos -= theSphere.Velocity*(float)time.ElapsedGameTime.TotalSeconds;
            Sprites.Draw(CircleTemplate, otherpos, SourceRect, DrawColor, rotamt, SpriteCenter, scaleAmt, SpriteEffects.None, 0.1f);

            SpriteCenter.X = StretchTex.Width / 2;
            SpriteCenter.Y = StretchTex.Height / 2;
            // Midpoint between the two caps, where the stretch texture is centred.
            otherpos += theSphere.Velocity * (float)time.ElapsedGameTime.TotalSeconds / 2f;

            Sprites.Draw(StretchTex,otherpos,null,DrawColor,
                rotamt,SpriteCenter,Stretch,SpriteEffects.None,0.1f);
        }


        /// <summary>
        /// For one player, draws a ring for each sphere within range that is not a player, using
        /// the radius from GetOrbitRadius, centred on the player and dimmed by distance and by ring
        /// size.
        /// </summary>
        public void DrawOrbit(OrbitalLogic.Player thePlayer, GameTime time)
        {
            foreach (OrbitalLogic.GameObject o in OrbitalLogic.Get().ObjectList)
            {
                if (o is OrbitalLogic.SphereObject && !(o is OrbitalLogic.Player))
                {
                    OrbitalLogic.SphereObject theSphere = o as OrbitalLogic.SphereObject;
                    float dist = (theSphere.Pos - thePlayer.Pos).Length();
                    if (dist > OrbitDrawRange) continue;

                    float fRadius = OrbitalLogic.Get().GetOrbitRadius(thePlayer, theSphere);
                    DrawColor = Color.White;

                    // A sphere 300 away with a radius of 200 gives 0.5 × 0.5, so the ring draws at
                    // quarter brightness.
                    float fDrawPercent = (OrbitDrawRange - dist) / OrbitDrawRange;
                    float scalePercent = 1f - MathHelper.Clamp((fRadius - OrbitScaleUnit) / 200f, 0f, 1f);
                    fDrawPercent *= scalePercent;
                    DrawColor.R = (byte)(DrawColor.R * fDrawPercent);
                    DrawColor.G = (byte)(DrawColor.G * fDrawPercent);
                    DrawColor.B = (byte)(DrawColor.B * fDrawPercent);

                    if (!OrbitIsTex)
                    {
                        DrawPos = Vector3.Zero;
                        DrawPos.X = thePlayer.Pos.X;
                        // Y is negated because the orthographic projection has Y up, while sprite
                        // coordinates have Y down.
                        DrawPos.Y = -thePlayer.Pos.Y;
                        DrawPos.Z = 0;
                        // Scales the unit circle to the orbit radius, then moves it onto the
                        // player.
                        OrbitEffect.World = Matrix.CreateScale(fRadius) *
                            Matrix.CreateTranslation(DrawPos);

                        OrbitEffect.EmissiveColor = Vector3.One * fDrawPercent;


                        Device.VertexDeclaration = OrbitVertexDeclaration;
                        OrbitEffect.Begin();
                        foreach (EffectPass pass in OrbitEffect.Techniques[0].Passes)
                        {
                            pass.Begin();
                            // 99 line segments over 100 vertices.
                            Device.DrawUserPrimitives(PrimitiveType.LineStrip, OrbitData, 0,
                                OrbitIterations - 1);
                            pass.End();
                        }
                        OrbitEffect.End();
                    }
                    else
                    {
                        // The orbit texture is stretched to a square with sides of 2 × radius,
                        // centred on the player.
                        DestRect.X = (int)(thePlayer.Pos.X + ViewWidth / 2 - fRadius);
                        DestRect.Y = (int)(thePlayer.Pos.Y + ViewHeight / 2 - fRadius);
                        DestRect.Width = (int)(fRadius * 2);
                        DestRect.Height = (int)(fRadius * 2);

                        Sprites.Draw(OrbitTemplate, DestRect, DrawColor);
                    }

                }
            }
        }



        //Notifications

        public void NotifyBounce(Vector2 Pos, GameTime time)
        {

            // Queues the effect at alpha 0, so Update fades it in over its duration, then plays
            // its sound.
            if (!EffectsEnabled)
                return;
            ShiftEffect s;
            s.Alpha = 0f;
            s.Index = OrbitalRenderer.EffectBounce;
            s.Pos = Pos;
            EffectList.Add(s);
            TalmeLix.SoundManager.Get().PlaySound("ting3");   

        }

        public void NotifyHeal(Vector2 Pos, GameTime time)
        {
        }

        public void NotifyDamage(Vector2 Pos, GameTime time)
        {
            if (!EffectsEnabled)
                return;
            ShiftEffect s;
            s.Alpha = 0f;
            s.Index = OrbitalRenderer.EffectDamage;
            s.Pos = Pos;
            EffectList.Add(s);
            TalmeLix.SoundManager.Get().PlaySound("blip3"); 
        }

        public void NotifyScore(Vector2 Pos, GameTime time)
        {
            if (!EffectsEnabled)
                return;
            ShiftEffect s;
            s.Alpha = 0f;
            s.Index = OrbitalRenderer.EffectScore;
            s.Pos = Pos;
            EffectList.Add(s);
            TalmeLix.SoundManager.Get().PlaySound("score2"); 
        }

        /// <summary>
        /// Queued whatever EffectsEnabled says, at alpha 1 with the player texture, so the negative
        /// duration fades it out.
        /// </summary>
        public void NotifyDeath(Vector2 Pos)
        {
            ShiftEffect s;
            s.Alpha = 1f;
            s.Index = OrbitalRenderer.EffectPlayer;
            s.Pos = Pos;
            EffectList.Add(s);
            TalmeLix.SoundManager.Get().PlaySound("score2"); 
        }

        public void NotifySpawn(Vector2 Pos)
        {
        }

        public void NotifyGravityStart(OrbitalLogic.SphereObject center)
        {
        }

        public void NotifyGravityEnd(OrbitalLogic.SphereObject center)
        {
        }

        #region Effects

        /// <summary>
        /// Resolves the back buffer before this frame's sprites are drawn, then blurs it in two
        /// separable passes: horizontal into RenderTarget1, then vertical from that into
        /// RenderTarget2, whose texture BlendBuffers uses.
        /// </summary>
        private void BlurBackbuffer(GameTime gametime)
        {
            
            
            Device.ResolveBackBuffer(OldBackBuffer);

            //Blur
            GaussianBlur.Parameters["SampleOffsets"].SetValue(SampleOffsetsHoriz);
            Device.SetRenderTarget(0, RenderTarget1);
            DrawFullScreenQuadEffect(OldBackBuffer, RenderTarget1, GaussianBlur);
            GaussianBlur.Parameters["SampleOffsets"].SetValue(SampleOffsetsVert);
            Device.SetRenderTarget(0, RenderTarget2);
            DrawFullScreenQuadEffect(RenderTarget1.GetTexture(), RenderTarget2, GaussianBlur);
            // Makes the back buffer the target again before the frame is drawn.
            Device.SetRenderTarget(0, null);
            TargetTexture = RenderTarget2.GetTexture();
            

        }

        /// <summary>
        /// Captures the new frame and redraws the screen as the blurred old frame plus the new
        /// frame, each scaled by its survival tint; the next frame's blur starts from this blended
        /// result, so the trail decays over frames.
        /// </summary>
        private void BlendBuffers(GameTime gametime)
        {
            Device.ResolveBackBuffer(NewBackBuffer);
            Device.Clear(Color.Black);
            Sprites.Begin(SpriteBlendMode.Additive);
            // The half-size blur result is stretched back over the full screen.
            Sprites.Draw(TargetTexture, FullScreenRect, OldFrameColor);
            Sprites.Draw(NewBackBuffer, Vector2.Zero, NewFrameColor);
            Sprites.End();
        }

        /// <summary>
        /// Draws a texture through the first pass of the effect into whichever render target is
        /// currently set.
        /// </summary>
        private void DrawFullScreenQuadEffect(Texture2D texture, RenderTarget2D target, Effect effect)
        {

            Sprites.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            // Sources are drawn into the half-size rectangle, which scales the full screen down
            // into the half-resolution target. The batch ends inside the pass, so the blur applies.
            Sprites.Draw(texture, HalfScreenRect, Color.White);
            Sprites.End();
            effect.CurrentTechnique.Passes[0].End();

            effect.End();
        }

        /// <summary>
        /// Builds a symmetric kernel sized by the shader's SampleWeights array: slot 0 is the
        /// centre, followed by pairs at plus and minus each offset with equal weights, and all
        /// weights are divided by their sum so they total 1.
        /// </summary>
        private void ComputeBlurParameters()
        {
            // Returns early when called before the blur effect is loaded.
            if (GaussianBlur == null) return;
            int nSamples = GaussianBlur.Parameters["SampleWeights"].Elements.Count;
            float[] sampleWeights = new float[nSamples];
            SampleOffsetsHoriz = new Vector2[nSamples];
            SampleOffsetsVert = new Vector2[nSamples];

            sampleWeights[0] = ComputeGaussian(0);
            SampleOffsetsHoriz[0] = new Vector2(0f);
            SampleOffsetsVert[0] = new Vector2(0f);

            float sum = sampleWeights[0];

            // With 15 samples this fills 7 pairs in slots 1 to 14.
            for (int i = 0; i < nSamples / 2; i++)
            {
                float weight = ComputeGaussian(i + 1);
                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                sum += 2 * weight;

                // Offsets of 1.5, 3.5, 5.5 and so on texels, turned into texture coordinates of
                // the half-size target; 1.5 / 640 is about 0.0023.
                float offset = i * 2 + 1.5f;

                SampleOffsetsHoriz[i * 2 + 1].X = offset / RenderTarget1.Width;
                SampleOffsetsHoriz[i * 2 + 1].Y = 0;
                SampleOffsetsVert[i * 2 + 1].X = 0;
                SampleOffsetsVert[i * 2 + 1].Y = offset / RenderTarget1.Height;

                SampleOffsetsHoriz[i * 2 + 2] = -SampleOffsetsHoriz[i * 2 + 1];
                SampleOffsetsVert[i * 2 + 2] = -SampleOffsetsVert[i * 2 + 1];
            }

            // Normalize sample weights
            for (int i = 0; i < sampleWeights.Length; i++)
                sampleWeights[i] /= sum;

            GaussianBlur.Parameters["SampleWeights"].SetValue(sampleWeights);
            GaussianBlur.Parameters["SampleOffsets"].SetValue(SampleOffsetsHoriz);

        }

        private float ComputeGaussian(float n)
        {
            // Gaussian in n with BlurAmount as the width in the exponent; the leading factor is
            // the same for every n, so normalisation cancels it. With BlurAmount 1, n = 0 gives
            // about 0.399 and n = 1 about 0.242.
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * BlurAmount)) * Math.Exp(-(n * n) / (2 * (BlurAmount * BlurAmount))));
        }
        #endregion


    }
}
