/*
 * Drives the menu handler with hand-built menu items, and the sound manager with music files
 * written at run time, reading the printed cue lines. Each test begins from a fresh start, and
 * most first save MusicOn off so the start's own music does not mix with the cues being counted.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using TalmeLix;
using Xunit;
using static Orbital.Tests.GameRun;

namespace Orbital.Tests
{
    /// <summary>
    /// OrbitalGame.HandleMenuResults, and the SoundManager's effects and music.
    /// </summary>
    public class MenuAndSoundTests
    {
        static int PuckCount()
        {
            return OrbitalLogic.Get().ObjectList.Count(o => o.Type == OrbitalLogic.GameObject.EType.Puck);
        }

        [Fact]
        public void SetActionsSplitTheirDataAtTheFirstColon()
        {
            Begin();
            Run();
            // Each Set action splits at the first colon only, so LeftPlayer gets a:b; BlurOn:False
            // is read as a bool.
            Choose("SetInt", "ScoreLimit:7", "SetBool", "BlurOn:False", "SetString", "LeftPlayer:a:b");
            Assert.Equal(7, DataCollector.Get().GetInt("ScoreLimit"));
            Assert.False(DataCollector.Get().GetBool("BlurOn"));
            Assert.Equal("a:b", DataCollector.Get().GetString("LeftPlayer"));
        }

        [Fact]
        public void MenuNamesThatNoMenuHasAreIgnored()
        {
            Begin();
            Run();
            Menu main = (Menu)Private(TheGame, "CurrentMenu");
            // Unknown menu names leave the current menu and its sub-menu as they were.
            Choose("NewMenu", "Nowhere", "SwitchMenu", "Nowhere", "SubMenu", "Nowhere", "Break", "");
            Assert.Same(main, Private(TheGame, "CurrentMenu"));
            Assert.Null(main.SubMenu);
        }

        [Fact]
        public void ASettingTakesEffectAtTheNextReset()
        {
            Begin(null, OrbitalGame.GameState.PLAYING);
            Run();
            // Start keeps the 2 default pucks; the new PuckCount shows only after Reset.
            Choose("SetInt", "PuckCount:3", "Start", "");
            Assert.Equal(2, PuckCount());
            Choose("Reset", "");
            Assert.Equal(3, PuckCount());
        }

        static string MusicFile(string xml)
        {
            // The file is rewritten on each call, so each test loads only its own XML.
            string path = Path.Combine(AppContext.BaseDirectory, "TestMusic.xml");
            File.WriteAllText(path, xml);
            return path;
        }

        static string Updates(int count)
        {
            return Output(() =>
            {
                for (int i = 0; i < count; ++i)
                    SoundManager.Get().Update(new GameTime());
            });
        }

        [Fact]
        public void ASongPlaysItsSectionsInOrderThenLoopsFromLoopStart()
        {
            Begin(d => d.SetValue("MusicOn", false));
            Run();
            SoundManager.Get().LoadMusic(MusicFile(
                "<Music><Section Cue=\"orphan\" /><Song Name=\"TestSong\"><Section Cue=\"a\" /><LoopStart /><Section Cue=\"b\" /><Section Cue=\"c\" /></Song></Music>"));
            // The section outside any song never plays. a plays once at the start, and after
            // LoopStart, b and c repeat, one section every 120 updates.
            string output = Output(() => SoundManager.Get().PlayMusic("TestSong"));
            output += Updates(3 * 120);
            Assert.Equal("cue a\ncue b\ncue c\ncue b\n", output);
        }

        [Fact]
        public void ARandomSongPlaysIntroMainTransitionMainAndStopsOrSwitches()
        {
            Begin(d => d.SetValue("MusicOn", false));
            Run();
            SoundManager.Get().LoadMusic(MusicFile(
                "<Music><RandomSong Name=\"TestRandom\"><RandomSegment Name=\"x\" /></RandomSong></Music>"));
            Choose("SetMusic", "TestRandom");
            // A random song with one segment plays its intro, its main part, the transition from x
            // into x, then the main part again, across 361 updates.
            Assert.Equal("cue x_intro\ncue x_main\ncue x_into_x\ncue x_main\n", Updates(3 * 120 + 1));

            // None stops the music for 240 updates, and choosing the song again restarts it from
            // its intro.
            Choose("SetMusic", "None");
            Assert.Equal("", Updates(240));
            Choose("SetMusic", "TestRandom");
            Assert.Equal("cue x_intro\n", Updates(1));
            // Switching to the playlist cues its intro at once and its theme 120 updates later.
            Assert.Equal("cue orbital_intro\n", Output(() => Choose("SetMusic", "OrbitalPlaylist")));
            Assert.Equal("cue orbital_theme\n", Updates(120));
        }

        [Fact]
        public void StopSoundStopsTheSoundThatPlaySoundStarted()
        {
            Begin(d => d.SetValue("MusicOn", false));
            Run();
            // The engine's list of playing cues is read directly to see what PlaySound added and
            // StopSound removed.
            var playing = (System.Collections.Generic.List<Microsoft.Xna.Framework.Audio.Cue>)Private(Private(SoundManager.Get(), "Engine"), "Playing");
            Output(() => SoundManager.Get().PlaySound("ting3"));
            Assert.Contains(playing, c => c.Name == "ting3");
            SoundManager.Get().StopSound("ting3");
            Assert.DoesNotContain(playing, c => c.Name == "ting3");
        }

        [Fact]
        public void SoundEnabledOffSilencesEffectsAndMusic()
        {
            Begin(d => d.SetValue("SoundEnabled", false));
            // With sound disabled, no cue is printed by the start, the effect, the music or the
            // later updates.
            string output = Run("");
            output += Output(() =>
            {
                SoundManager.Get().PlaySound("blip2");
                SoundManager.Get().PlayMusic("OrbitalPlaylist");
            });
            output += Updates(240);
            Assert.DoesNotContain("cue", output);
        }
    }
}
