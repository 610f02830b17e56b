/*
 * Runs the game as an XNA Game subclass whose Update and Draw branch on a four-value state: live
 * play, main menu, pause menu and results. LoadContent fills the DataCollector settings store,
 * loads menus and music, and builds the field through the OrbitalLogic singleton. Settings are
 * then read back from that store each frame or whenever the field is rebuilt. During play, Update
 * advances the simulation in fixed steps and calls the static GameModeLogic hooks around them. In
 * the menu states it passes the chosen MenuItem to HandleMenuResults, which runs its action
 * strings in order and can change the state, the current menu or stored settings.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TalmeLix;

namespace Orbital
{
    public class OrbitalGame : Game
    {
        /// <summary>
        /// Selects which branch Update and Draw take; MAIN_MENU is the starting value.
        /// </summary>
        public enum GameState : int
        {
            PLAYING,
            MAIN_MENU,
            PAUSE_MENU,
            RESULTS,
        }

        public GameState State = GameState.MAIN_MENU;

        /// <summary>
        /// Button state from the last poll, carried between frames by passing it by ref to
        /// Utilities.CheckExtraButtons; cleared in the constructor.
        /// </summary>
        public Utilities.PadState PreviousState;

        public GraphicsDeviceManager Graphics;
        public SpriteBatch SpriteBatch;

        /// <summary>
        /// Static so that OrbitalLogic.ApplyDamage can add death points to Score without a
        /// reference to the game; created in LoadContent.
        /// </summary>
        public static GameModeLogicBase GameModeLogic;

        /// <summary>
        /// Menu that receives Update and Draw in the non-playing states; a pushed menu keeps a
        /// PreviousMenu link back to the one it replaced.
        /// </summary>
        private Menu CurrentMenu = null;
        /// <summary>
        /// True while CurrentMenu has a SubMenu opened by a SubMenu action, so that Break closes
        /// the submenu before leaving the menu.
        /// </summary>
        private bool InSubMenu = false;

        public OrbitalGame()
        {
            Graphics = new GraphicsDeviceManager(this);
            // The back buffer matches the renderer's view size, the same dimensions OrbitalLogic
            // uses to place walls and pucks.
            Graphics.PreferredBackBufferHeight = OrbitalRenderer.ViewHeight;
            Graphics.PreferredBackBufferWidth = OrbitalRenderer.ViewWidth;
            Content.RootDirectory = "Content";

            PreviousState.Reset();
            State = GameState.MAIN_MENU;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            // The defaults from InitDataCollector are written between LoadContent and LoadData, so
            // any values LoadData brings in are written after them.
            DataCollector.Get().LoadContent();
            InitDataCollector();
            DataCollector.Get().LoadData();
            SoundManager.Get().LoadMusic("Content/Audio/MusicData.xml");

            MenuManager.Get().LoadContent(Content, Graphics.GraphicsDevice);
            MenuManager.Get().LoadMenus("Content/Menu/MainMenu.xml");
            
            // MainMenu.xml must define this menu, because Update and Draw use CurrentMenu without
            // a null check.
            CurrentMenu = MenuManager.Get().GetMenu("MainMenu");
            CurrentMenu.Reset();

            // Builds players, pucks and walls from the settings, so it has to run after
            // InitDataCollector and LoadData.
            OrbitalLogic.Get().LoadContent();
            OrbitalRenderer.Get().LoadContent();

            // Init is also called by the Reset menu action to start a match over.
            GameModeLogic = new GameModeLogicBasic();
            GameModeLogic.Init();

            if (DataCollector.Get().GetBool("MusicOn"))
                SoundManager.Get().PlayMusic("OrbitalPlaylist");
        }

        /// <summary>
        /// Writes the default settings. Integer values are scaled when OrbitalLogic.LoadContent
        /// reads them: CollisionDamping 50 becomes 50/255 ≈ 0.196, RespawnDelay 128 becomes about
        /// 0.5 seconds, DamageScalar 3 becomes 0.0003 and BlurAmount 100 becomes 1.0. LeftPlayer
        /// and RightPlayer name a Player class that CreatePlayer finds by reflection.
        /// </summary>
        void InitDataCollector()
        {
            DataCollector data = DataCollector.Get();
            data.SetValue("PuckCount", 2);
            data.SetValue("SimSteps", 60);
            data.SetValue("ConstantGravity", false);
            data.SetValue("PlayerGravity", 30000000);
            data.SetValue("PlayerSpeed", 5000);
            data.SetValue("InitialVelocity", 100);
            data.SetValue("ClampVelocity", 600);
            data.SetValue("ClampStrength", 80);
            data.SetValue("ScoreOnLeftRightHit", true);
            data.SetValue("PuckRestartOnLeftRightHit", true);
            data.SetValue("RoundRestartOnLeftRightHit", false);
            data.SetValue("CollisionDamping", 50);
            data.SetValue("RespawnDelay", 128);
            data.SetValue("DamageOnCollide", true);
            data.SetValue("DamageScalar", 3);
            data.SetValue("HealScalar", 255);
            data.SetValue("ChargeRate", 255);
            data.SetValue("SeparationBuffer", 100);
            data.SetValue("DeathPoints", 1);

            data.SetValue("SoundEnabled", true);
            data.SetValue("VelocityScale", true);
            data.SetValue("BlurOn", true);
            data.SetValue("OrbitOn", true);
            data.SetValue("MusicOn", true);
            data.SetValue("BlurAmount", 100);
            data.SetValue("BlurOldFrame", 96);
            data.SetValue("BlurNewFrame", 50);
            data.SetValue("DrawOrbit", true);
            data.SetValue("LeftPlayer", "HumanPlayer");
            data.SetValue("RightPlayer", "HumanPlayer");
            data.SetValue("ScoreLimit", 20);
        }

        protected override void UnloadContent()
        {
        }
        
        protected override void Update(GameTime time)
        {
            base.Update(time);
            SoundManager.Get().Update(time);

            if (State == GameState.PLAYING)
            {
                // Check for win condition
                int scoreLimit = DataCollector.Get().GetInt("ScoreLimit");
                // Score index 0 belongs to the left player and index 1 to the right, matching how
                // ApplyDamage awards death points. Reaching ScoreLimit on either side ends the
                // match.
                if (GameModeLogic.Score.Scores[0] >= scoreLimit || GameModeLogic.Score.Scores[1] >= scoreLimit)
                {
                    State = GameState.RESULTS;
                    CurrentMenu = MenuManager.Get().GetMenu("ResultsMenu");
                    CurrentMenu.Reset();
                    // Returning here skips input, simulation and the renderer update for this
                    // frame.
                    return;
                }

                // Check for menu hotkeys
                bool pause, back, leftBumper, rightBumper;
                // Only controller 0 is polled for the pause, back and bumper buttons.
                Utilities.CheckExtraButtons(0, out pause, out back, out leftBumper, out rightBumper, ref PreviousState);

                // extra test actions
                if (pause || back)
                {
                    State = GameState.PAUSE_MENU;
                    CurrentMenu = MenuManager.Get().GetMenu("PauseMenu");
                    SoundManager.Get().PlaySound("blip2");
                    CurrentMenu.Reset();
                    
                }
                if (leftBumper)
                {
                    OrbitalRenderer.Get().NotifyDeath(Vector2.UnitX * -200);
                }

                // Orbital Updates
                double seconds = time.ElapsedGameTime.TotalSeconds;
                // Frame time is capped at 0.05 s so that a long frame cannot queue many steps. At
                // the default 60 SimSteps each step is 1/60 s, which gives about three steps at
                // most. Any leftover below one step is dropped rather than carried to the next
                // frame.
                seconds = Math.Min(seconds, 0.05);
                int simSteps = DataCollector.Get().GetInt("SimSteps");
                float deltaTime = 1f / simSteps;
                bool reloadField;

                // In this loop "reloadField" is true when a point was scored or the hooks asked for
                // a stop. It ends the steps for this frame and reloads the field below.
                reloadField = !GameModeLogic.PreUpdate(time);
                while (!reloadField && seconds >= deltaTime)
                {
                    seconds -= deltaTime;
                    OrbitalLogic.Get().Update(deltaTime, time);
                    reloadField = !GameModeLogic.PostSimulationTick(deltaTime, time); // it returns false if a point was scored.
                }
                if (!reloadField)
                    reloadField = !GameModeLogic.PostUpdate(time);
                if (reloadField)
                    OrbitalLogic.Get().LoadContent();
                        
            }
            else if (State == GameState.MAIN_MENU || State == GameState.PAUSE_MENU)
            {
                // A non-null MenuItem means an entry was chosen this frame.
                MenuItem action = CurrentMenu.Update(time);
                if (action != null)
                {
                    HandleMenuResults(action, time);
                }               
             }
            else if (State == GameState.RESULTS)
            {
                MenuItem action = CurrentMenu.Update(time);
                if (action != null)
                {
                    HandleMenuResults(action, time);
                }   
            }
            
            
            // Runs in every state, so the renderer keeps updating behind menus.
            OrbitalRenderer.Get().Update(time);
        }

        protected override void Draw(GameTime time)
        {
            OrbitalRenderer.Get().Draw(time);

            // Menus are drawn after the field so they appear over it.
            if (State == GameState.MAIN_MENU || State == GameState.PAUSE_MENU || State == GameState.RESULTS)
            {
                CurrentMenu.Draw(time);
            }
        }

        /// <summary>
        /// Actions and Datas are parallel lists: Datas[i] is the argument of Actions[i]. All
        /// actions of one item run in order, so a single entry can, for example, store a value and
        /// then switch menus.
        /// </summary>
        void HandleMenuResults(MenuItem item, GameTime time)
        {
            for (int i = 0; i < item.Actions.Count; ++i)
            {
                // just to make the code easier to understand
                string action = item.Actions[i];
                string data = item.Datas[i];

                if (action == "Start")
                {
                    // Start changes only the state and keeps the field and scores, so it also
                    // resumes play from the pause menu. A full restart comes from the Reset
                    // action.
                    State = OrbitalGame.GameState.PLAYING;
                }
                else if (action == "Quit")
                {
                    // Settings are saved before Exit ends the game loop.
                    DataCollector.Get().SaveData();
                    Exit();
                }
                else if (action == "Reset")
                {
                    OrbitalLogic.Get().LoadContent();
                    GameModeLogic.Init();
                }
                else if (action == "MainMenu")
                {
                    State = OrbitalGame.GameState.MAIN_MENU;
                    CurrentMenu = MenuManager.Get().GetMenu("MainMenu");
                    SoundManager.Get().PlaySound("blip2");
                    CurrentMenu.Reset();
                }
                else if (action == "NewMenu")
                {
                    Menu menu = MenuManager.Get().GetMenu(data);
                    if (menu != null)
                    {
                        // NewMenu pushes a menu: its PreviousMenu points at the current one, so
                        // Break returns there.
                        menu.PreviousMenu = CurrentMenu;
                        CurrentMenu = menu;
                    }
                }
                else if (action == "SwitchMenu")
                {
                    Menu menu = MenuManager.Get().GetMenu(data);
                    if (menu != null)
                    {
                        // SwitchMenu replaces the current menu at the same depth. Copying its
                        // PreviousMenu makes Break go back past the menu that was replaced.
                        menu.PreviousMenu = CurrentMenu.PreviousMenu;
                        CurrentMenu = menu;
                    }
                }
                else if (action == "SubMenu")
                {
                    Menu menu = MenuManager.Get().GetMenu(data);
                    if (menu != null)
                    {
                        CurrentMenu.SubMenu = menu;
                        InSubMenu = true;
                    }
                }
                else if (action == "Break")
                {
                    // Break closes an open submenu first. Otherwise it goes back one level, and at
                    // a menu with no PreviousMenu it does nothing.
                    if (InSubMenu)
                    {
                        InSubMenu = false;
                        CurrentMenu.SubMenu = null;
                    }
                    else if (CurrentMenu.PreviousMenu != null)
                    {
                        CurrentMenu = CurrentMenu.PreviousMenu;
                    }
                }
                else if (action == "SetInt")
                {
                    // Data has the form name:value and is split at the first colon; for example,
                    // ScoreLimit:10 stores the integer 10 under ScoreLimit. Most simulation
                    // settings are read only by OrbitalLogic.LoadContent, so they take effect when
                    // the field is next rebuilt.
                    int index = data.IndexOf(':');
                    string name = data.Substring(0, index);
                    int value = Convert.ToInt32(data.Substring(index + 1));
                    DataCollector.Get().SetValue(name, value);
                }
                else if (action == "SetBool")
                {
                    int index = data.IndexOf(':');
                    string name = data.Substring(0, index);
                    bool value = Convert.ToBoolean(data.Substring(index + 1));
                    DataCollector.Get().SetValue(name, value);
                }
                else if (action == "SetString")
                {
                    int index = data.IndexOf(':');
                    string name = data.Substring(0, index);
                    string value = data.Substring(index + 1);
                    DataCollector.Get().SetValue(name, value);
                }
                else if (action == "SetMusic")
                {
                    SoundManager.Get().StopMusic();
                    // An empty string or None only stops the music.
                    if (data != "" && data != "None")
                    {
                        SoundManager.Get().PlayMusic(data);
                    }
                }
                else if (action == "ResetSaveData")
                {
                    // Clearing the store removes every setting, so the defaults are written again
                    // straight afterwards.
                    DataCollector.Get().ResetData();
                    InitDataCollector();
                }
            }
        }
    }
}
