/*
 * Plays whole sessions through Program's game, feeding one input line per frame and reading back
 * the printed frames, sound cues, saved settings and the logic's objects and scores. Each test
 * calls Begin, which clears the save file and may write settings that the next Run loads, so a
 * test's first Run is also the start that reads them. Pucks and Scores read the live logic after a
 * run, and players are read by index, the left one at 0 and the right one at 1.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using TalmeLix;
using Xunit;
using static Orbital.Tests.GameRun;

namespace Orbital.Tests
{
    /// <summary>
    /// One test for each job in shared/JOBS.md, through the game as Program runs it.
    /// </summary>
    public class JobTests
    {
        static OrbitalLogic.SphereObject[] Pucks()
        {
            // Only sphere objects typed as pucks count; walls and players are skipped.
            return OrbitalLogic.Get().ObjectList.OfType<OrbitalLogic.SphereObject>().Where(o => o.Type == OrbitalLogic.GameObject.EType.Puck).ToArray();
        }

        static System.Collections.Generic.List<int> Scores { get { return OrbitalGame.GameModeLogic.Score.Scores; } }

        [Fact]
        public void StartLoadsTheSaveAndShowsTheMainMenuScoreAndMusic()
        {
            // The score limit comes back from the save file, while PuckCount keeps its default of
            // 2.
            Begin(d => d.SetValue("ScoreLimit", 7));
            string output = Run("");
            Assert.Equal(7, DataCollector.Get().GetInt("ScoreLimit"));
            Assert.Equal(2, DataCollector.Get().GetInt("PuckCount"));
            Assert.Contains("cue orbital_intro", output);
            Assert.Contains("Score: 0 0 @", output);
            Assert.Contains("Play @", output);
            Assert.Equal(OrbitalGame.GameState.MAIN_MENU, TheGame.State);

            // With music off in the save, the first frame prints no cue at all.
            Begin(d => d.SetValue("MusicOn", false));
            Assert.DoesNotContain("cue ", Run(""));
        }

        [Fact]
        public void MenusMoveWithKeysAndPadsAndFollowTheirActions()
        {
            Begin();
            // Options; up over the top to "More options"; Back from the second page; Quit's
            // confirmation; No.
            string output = Run(Presses("Down", "A", "Pad1.DPadUp", "Pad1.Stick=0,1", "Pad1.A", "Up", "Pad2.A",
                "Down", "A", "Down", "A"));
            // The assertions below show pages passed on the way: the first options page, the
            // second one, and the Quit confirmation.
            Assert.Contains("Left player: Human @", output);
            Assert.Contains("Constant gravity: On @", output);
            Assert.Contains("Quit: Yes @", output);
            // After No, the last frame is the main menu again, with Quit listed and no
            // confirmation text.
            Assert.Contains("Quit @ 560,364 #FFFF00FF", LastScreen(output));
            Assert.DoesNotContain("Quit: No", LastScreen(output));
            Assert.Equal(OrbitalGame.GameState.MAIN_MENU, TheGame.State);
        }

        [Fact]
        public void SettingsChosenInTheOptionsHoldInTheNextPlay()
        {
            Begin();
            string[] eightDowns = Presses(Frames(8, "Down"));
            // Options are changed and then Play is chosen; the new play must start with a computer
            // on the left and three pucks.
            Run(Join(Presses("Down", "A", "Down", "A"), eightDowns, Presses("A"), eightDowns, Presses("A", "Up", "A")));
            Assert.Equal(OrbitalGame.GameState.PLAYING, TheGame.State);
            Assert.IsType<AIPlayer>(OrbitalLogic.Get().ObjectList[0]);
            Assert.Equal(3, Pucks().Length);
        }

        [Fact]
        public void QuitSavesTheSettingsTheNextStartLoadsThemAndResetBringsDefaults()
        {
            Begin();
            // Options, "Score limit: 5", up over the top to Back, Quit, Yes.
            Run(Presses("Down", "A", "Down", "Down", "Down", "Down", "A", "Up", "Up", "Up", "Up", "Up", "A", "Down", "A", "A"));
            // Choosing Yes writes the save file, and the frame-only Run after it reloads the file
            // and finds the limit of 5.
            Assert.True(File.Exists(SavePath));
            Run("");
            Assert.Equal(5, DataCollector.Get().GetInt("ScoreLimit"));

            // Options, "More options", "Reset save data".
            Run(Presses("Down", "A", "Up", "Up", "A", "Up", "Up", "Up", "A"));
            // Reset removes the file and puts the default limit of 20 back at once.
            Assert.False(File.Exists(SavePath));
            Assert.Equal(20, DataCollector.Get().GetInt("ScoreLimit"));
        }

        [Fact]
        public void PadsDriveThePlayersAndASphereHitDestroysAPlayerForAPoint()
        {
            Begin(null, OrbitalGame.GameState.PLAYING);
            // Over twenty frames pad 1 pushes its stick and holds A while pad 2 pushes right. The
            // left player rises below Y -10 with gravity on and the gravity cue plays, while the
            // right one passes X 330 from its start at 320.
            string output = Run(Frames(20, "Pad1.Stick=0,1 Pad1.A Pad2.Stick=1,0"));
            OrbitalLogic.Player left = (OrbitalLogic.Player)OrbitalLogic.Get().ObjectList[0];
            OrbitalLogic.Player right = (OrbitalLogic.Player)OrbitalLogic.Get().ObjectList[1];
            Assert.True(left.Pos.Y < -10 && left.GravityOn);
            Assert.True(right.Pos.X > 330 && !right.GravityOn);
            Assert.Contains("cue gravity1b", output);
            Assert.All(Pucks(), p => Assert.NotEqual(0, p.Pos.X));

            // One puck, sent straight at a player, and damage that destroys at once.
            Begin(d => { d.SetValue("PuckCount", 1); d.SetValue("DamageScalar", 100000); }, OrbitalGame.GameState.PLAYING);
            output = Run(Frames(200));
            // Within 200 frames the lone puck meets a player and the huge damage scalar destroys
            // it, so exactly one point is scored and the blip3 cue plays.
            Assert.Equal(1, Scores.Sum());
            Assert.Contains("cue blip3", output);
        }

        [Fact]
        public void AComputerPlayerPlaysItsSide()
        {
            Begin(d => d.SetValue("LeftPlayer", "AIPlayer"), OrbitalGame.GameState.PLAYING);
            // The computer on the left leaves its start at -320, while the idle human on the right
            // stays at 320.
            Run(Frames(30));
            Assert.IsType<AIPlayer>(OrbitalLogic.Get().ObjectList[0]);
            Assert.NotEqual(new Vector2(-320, 0), ((OrbitalLogic.Player)OrbitalLogic.Get().ObjectList[0]).Pos);
            Assert.Equal(new Vector2(320, 0), ((OrbitalLogic.Player)OrbitalLogic.Get().ObjectList[1]).Pos);

            // Pucks that start at rest: the computer still heads for one.
            Begin(d => { d.SetValue("LeftPlayer", "AIPlayer"); d.SetValue("InitialVelocity", 0); }, OrbitalGame.GameState.PLAYING);
            Run(Frames(30));
            // Even with pucks at rest, the computer moves right from -320.
            Assert.True(((OrbitalLogic.Player)OrbitalLogic.Get().ObjectList[0]).Pos.X > -320);
        }

        [Fact]
        public void GoalsOnTheSideWallsScoreOrRestartTheRound()
        {
            // The two pucks reach the side walls after about 370 frames; goals are on by default.
            Begin(null, OrbitalGame.GameState.PLAYING);
            // By frame 420 each side has one point, the score cue has played and both pucks are
            // back near the centre.
            string output = Run(Frames(420));
            Assert.Equal(new[] { 1, 1 }, Scores);
            Assert.Contains("cue score2", output);
            Assert.Equal(2, Pucks().Length);
            Assert.All(Pucks(), p => Assert.InRange(p.Pos.X, -100, 100));

            Begin(d => { d.SetValue("PuckRestartOnLeftRightHit", false); d.SetValue("RoundRestartOnLeftRightHit", true); },
                OrbitalGame.GameState.PLAYING);
            // When the round restarts instead, no one scores and the pucks are again near the
            // centre.
            Run(Frames(400));
            Assert.Equal(new[] { 0, 0 }, Scores);
            Assert.All(Pucks(), p => Assert.InRange(p.Pos.X, -100, 100));
        }

        [Fact]
        public void EnterEscapeStartOrBackPauseAndThePauseMenuWorks()
        {
            Begin(null, OrbitalGame.GameState.PLAYING);
            // Enter, Escape, pad 1 Back and pad 2 Start each pause the game, and each A in between
            // leaves the pause menu; the run ends paused, with Resume drawn.
            string output = Run(Presses("Enter", "A", "Escape", "A", "Pad1.Back", "A", "Pad2.Start"));
            Assert.Equal(OrbitalGame.GameState.PAUSE_MENU, TheGame.State);
            Assert.Contains("Resume @ 560,300 #FFFF00FF", LastScreen(output));

            Begin(null, OrbitalGame.GameState.PLAYING);
            // Three Down presses and A pick the pause item that leads back to the main menu.
            output = Run(Presses("Enter", "Down", "Down", "Down", "A"));
            Assert.Equal(OrbitalGame.GameState.MAIN_MENU, TheGame.State);
            Assert.Contains("Play @", LastScreen(output));
        }

        [Fact]
        public void ReachingTheScoreLimitShowsTheResultsAndPlayAgainStartsAfresh()
        {
            Begin(d => { d.SetValue("ScoreLimit", 1); d.SetValue("PuckCount", 1); d.SetValue("DamageScalar", 100000); },
                OrbitalGame.GameState.PLAYING);
            // One point reaches the limit of 1 and the results show Play Again; A on it starts a
            // new play with both scores at 0.
            string output = Run(Join(Frames(200), Presses("A")));
            Assert.Contains("Play Again @", output);
            Assert.Equal(OrbitalGame.GameState.PLAYING, TheGame.State);
            Assert.Equal(new[] { 0, 0 }, Scores);
        }

        [Fact]
        public void EachFrameDrawsTheScoreAndLeftControlShowsTheDeathEffect()
        {
            Begin(null, OrbitalGame.GameState.PLAYING);
            // Ten frames of A, then LeftControl, leave one effect in the renderer's list and play
            // the score cue; the score text is drawn at 40,20.
            string output = Run(Join(Frames(10, "Pad1.A"), new[] { "LeftControl" }));
            Assert.Single((System.Collections.IList)Private(OrbitalRenderer.Get(), "EffectList"));
            Assert.Contains("cue score2", output);
            Assert.Contains("Score: 0 0 @ 40,20", output);

            // The effect fades out over two seconds.
            output = Run(Join(new[] { "", "Pad1.LeftShoulder" }, Frames(125)));
            // The LeftShoulder press plays the score cue again, and after 125 more frames no
            // effect is left in the list.
            Assert.Contains("cue score2", output);
            Assert.Empty((System.Collections.IList)Private(OrbitalRenderer.Get(), "EffectList"));
        }
    }
}
