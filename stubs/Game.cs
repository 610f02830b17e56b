// Stands in for the XNA Framework 3.1's game loop, which does not run here. Run() plays one frame
// for each line of standard input (see Input.cs for what a line holds), with XNA's fixed step of
// 1/60 s, and prints the texts drawn in a frame whenever they differ from the previous frame's.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        /// <summary>
        /// Only ElapsedGameTime is kept here, as a field. XNA's GameTime exposes it as a property
        /// and also gives total and real times and IsRunningSlowly.
        /// </summary>
        public TimeSpan ElapsedGameTime;
    }

    public class GraphicsDeviceManager
    {
        public int PreferredBackBufferWidth = 800;
        public int PreferredBackBufferHeight = 600;
        public GraphicsDevice GraphicsDevice { get; private set; }

        public GraphicsDeviceManager(Game game)
        {
            game.DeviceManager = this;
        }

        internal void CreateDevice()
        {
            GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }

    public class Game
    {
        public const long FrameTicks = 166667;

        internal GraphicsDeviceManager DeviceManager;
        private bool ExitRequested;

        public ContentManager Content { get; private set; }
        public GraphicsDevice GraphicsDevice { get { return DeviceManager.GraphicsDevice; } }

        public Game()
        {
            Content = new ContentManager();
        }

        public void Run()
        {
            ExitRequested = false;
            Audio.AudioEngine.LastPrinted = null;
            DeviceManager.CreateDevice();
            Initialize();

            List<string> previousTexts = new List<string>();
            long frame = 0;
            string line;
            while (!ExitRequested && (line = Console.In.ReadLine()) != null)
            {
                InputLine.SetFrame(line);
                GameTime time = new GameTime();
                time.ElapsedGameTime = TimeSpan.FromTicks(FrameTicks);
                SpriteBatch.FrameTexts.Clear();
                Update(time);
                Draw(time);

                ++frame;
                if (!SpriteBatch.FrameTexts.SequenceEqual(previousTexts))
                {
                    Console.Out.WriteLine("-- frame " + frame + " --");
                    foreach (string text in SpriteBatch.FrameTexts)
                        Console.Out.WriteLine(text);
                    previousTexts = new List<string>(SpriteBatch.FrameTexts);
                }
            }
            UnloadContent();
        }

        public void Exit()
        {
            ExitRequested = true;
        }

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }
    }
}
