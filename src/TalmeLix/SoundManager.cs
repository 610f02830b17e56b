/*
 * Owns the audio engine with separate effect and music banks, plays one-shot effects and drives
 * background music. There are two kinds of music. A linear song steps through a cue list and then
 * loops from a marked index. A random song moves from an intro into a main section, then through a
 * transition cue into a randomly chosen section's main. LoadMusic fills the song lists from XML,
 * and PlayMusic picks a song by name. Update must then run every frame so the next cue starts when
 * the current one stops. Playback is gated on the SoundEnabled setting read through DataCollector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace TalmeLix
{
    /// <summary>
    /// Progress is the index into Cues of the cue now playing; after the last cue it wraps to
    /// LoopIndex.
    /// </summary>
    class SongData
    {
        public string Name;
        public List<string> Cues;
        public int LoopIndex;
        public int Progress;
    }

    /// <summary>
    /// CurrentIndex -1 means the song has not started or was stopped. Transitioning is true while
    /// an intro or transition cue plays, so the next cue must be a main.
    /// </summary>
    class RandomSongData
    {
        public string Name;
        public List<string> SectionNames;
        public int CurrentIndex = -1;
        public int NextIndex;
        public bool Transitioning;
    }

    class SoundManager
    {
        static SoundManager Self;

        AudioEngine Engine;
        WaveBank Waves;
        WaveBank MusicWaves;
        SoundBank Sounds;
        SoundBank MusicSounds;

        List<SongData> Songs;
        List<RandomSongData> RandomSongs;

        SongData CurrentSong;
        RandomSongData RandomSong;

        Cue CurrentMusicCue;
        List<Cue> SoundCues;

        Random Randomizer;

        /// <summary>
        /// Loads the engine and banks from fixed content paths; this happens on the first call to
        /// Get.
        /// </summary>
        private SoundManager()
        {
            Engine = new AudioEngine("Content\\Audio\\OrbitalSoundProject.xgs");
            Waves = new WaveBank(Engine, "Content\\Audio\\Wave Bank.xwb");
            Sounds = new SoundBank(Engine, "Content\\Audio\\Sound Bank.xsb");
            MusicWaves = new WaveBank(Engine, "Content\\Audio\\Music Bank.xwb");
            MusicSounds = new SoundBank(Engine, "Content\\Audio\\Music Bank.xsb");

            Songs = new List<SongData>();
            RandomSongs = new List<RandomSongData>();
            SoundCues = new List<Cue>();

            Randomizer = new Random();
        }

        public static SoundManager Get()
        {
            if (Self == null)
            {
                Self = new SoundManager();
            }

            return Self;
        }

        public void Update(GameTime time)
        {
            if (DataCollector.Get().GetBool("SoundEnabled"))
            {
                Engine.Update();
                // Drops the finished effect cues; PlaySound keeps cues in this list so StopSound
                // can find them.
                SoundCues.RemoveAll(c => c.IsStopped);

                if (CurrentSong != null)
                {
                    // A linear song takes priority: when its cue ends, this block advances and
                    // returns, so the random-song block below does nothing while CurrentSong is
                    // set.
                    if (CurrentMusicCue == null || CurrentMusicCue.IsStopped)
                    {
                        CurrentSong.Progress++;
                        // Example: Cues [a, b, c] with LoopIndex 1 play a, b, c, then b, c, b, c
                        // and so on.
                        if (CurrentSong.Progress >= CurrentSong.Cues.Count)
                        {
                            CurrentSong.Progress = CurrentSong.LoopIndex;
                        }

                        CurrentMusicCue = MusicSounds.GetCue(CurrentSong.Cues[CurrentSong.Progress]);
                        if (CurrentMusicCue != null)
                        {
                            CurrentMusicCue.Play();
                        }

                        return;
                    }
                }

                if (RandomSong != null)
                {
                    if (CurrentMusicCue == null || CurrentMusicCue.IsStopped)
                    {
                        // The branches below form a cycle: section_intro, then section_main, then
                        // current_into_next, then next_main, and back to a transition. With
                        // sections [calm, tense] the cues might run calm_intro, calm_main,
                        // calm_into_tense, tense_main, tense_into_tense. SectionNames must not be
                        // empty: Random.Next(0, 0) returns 0, and indexing the empty list then
                        // throws.
                        if (!RandomSong.Transitioning && RandomSong.CurrentIndex != -1)
                        {
                            // Transition
                            string currentName = RandomSong.SectionNames[RandomSong.CurrentIndex];
                            // The next section is drawn uniformly and may be the current one; its
                            // name forms the second half of the transition cue's name.
                            RandomSong.NextIndex = Randomizer.Next(0, RandomSong.SectionNames.Count);
                            string nextName = RandomSong.SectionNames[RandomSong.NextIndex];

                            string transitionName = currentName + "_into_" + nextName;

                            CurrentMusicCue = MusicSounds.GetCue(transitionName);
                            if (CurrentMusicCue != null)
                            {
                                CurrentMusicCue.Play();
                            }
                            
                            RandomSong.Transitioning = true;

                            return;
                        }
                        else if (RandomSong.CurrentIndex != -1)
                        {
                            // Main Loop
                            RandomSong.CurrentIndex = RandomSong.NextIndex;
                            // Entering the main section makes the chosen NextIndex current, so the
                            // next transition starts from it.
                            string mainName = RandomSong.SectionNames[RandomSong.CurrentIndex];
                            mainName += "_main";

                            CurrentMusicCue = MusicSounds.GetCue(mainName);
                            if (CurrentMusicCue != null)
                            {
                                CurrentMusicCue.Play();
                            }

                            RandomSong.Transitioning = false;
                        }
                        else
                        {
                            // Beginning
                            RandomSong.NextIndex = Randomizer.Next(0, RandomSong.SectionNames.Count);
                            // The first section is picked at random. Transitioning is set to true
                            // so that the next stop plays that section's main cue rather than a
                            // transition.
                            RandomSong.CurrentIndex = RandomSong.NextIndex;

                            string introName = RandomSong.SectionNames[RandomSong.NextIndex];
                            introName += "_intro";

                            CurrentMusicCue = MusicSounds.GetCue(introName);
                            if (CurrentMusicCue != null)
                            {
                                CurrentMusicCue.Play();
                            }

                            RandomSong.Transitioning = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when sound is disabled in the settings. The cue is kept until Update finds
        /// it stopped, so StopSound can reach it.
        /// </summary>
        public void PlaySound(string sound)
        {
            if (DataCollector.Get().GetBool("SoundEnabled"))
            {
                Cue cue = Sounds.GetCue(sound);
                cue.Play();
                SoundCues.Add(cue);
            }
        }

        /// <summary>
        /// Stops and releases every cue of this name that PlaySound started.
        /// </summary>
        public void StopSound(string sound)
        {
            // FindAll returns a separate list, so removing cues from SoundCues inside this loop is
            // allowed.
            foreach (Cue cue in SoundCues.FindAll(c => c.Name == sound))
            {
                cue.Stop(AudioStopOptions.AsAuthored);
                cue.Dispose();
                SoundCues.Remove(cue);
            }
        }

        public void PlayMusic(string songName)
        {
            if (DataCollector.Get().GetBool("SoundEnabled"))
            {
                // Linear songs are searched first, and the first name match wins; PlayMusic
                // returns before any random song with the same name is checked.
                foreach (SongData song in Songs)
                {
                    if (song.Name == songName)
                    {
                        if (CurrentMusicCue != null)
                        {
                            CurrentMusicCue.Stop(AudioStopOptions.AsAuthored);
                        }

                        CurrentSong = song;
                        // Progress is reset so the song restarts from its first cue even if it was
                        // played earlier.
                        CurrentSong.Progress = 0;

                        CurrentMusicCue = MusicSounds.GetCue(song.Cues[CurrentSong.Progress]);
                        if (CurrentMusicCue != null)
                        {
                            CurrentMusicCue.Play();
                        }

                        return;
                    }
                }

                // Without a break, the last random song with a matching name wins. A linear song
                // would keep priority in Update, so it is stopped first.
                foreach (RandomSongData song in RandomSongs)
                {
                    if (song.Name == songName)
                    {
                        if (CurrentSong != null)
                        {
                            StopMusic();
                        }
                        // The random song starts only when Update finds the current music cue
                        // stopped; if another random song's cue is still playing, it runs to its
                        // end first.
                        RandomSong = song;
                    }
                }
            }
        }

        /// <summary>
        /// Not gated on SoundEnabled, so music can be stopped after sound has been turned off.
        /// </summary>
        public void StopMusic()
        {
            if (CurrentMusicCue != null)
            {
                CurrentMusicCue.Stop(AudioStopOptions.AsAuthored);
            }

            CurrentSong = null;
            if (RandomSong != null)
            {
                // Resetting CurrentIndex makes a later PlayMusic of this random song start again
                // from an intro.
                RandomSong.CurrentIndex = -1;
            }
            RandomSong = null;
        }

        public void LoadMusic(string filename)
        {
            using System.Xml.XmlTextReader rdr = new System.Xml.XmlTextReader(filename);
            // With XmlResolver set to null, the reader does not fetch external resources that the
            // file refers to.
            rdr.XmlResolver = null;
            SongData song = null;
            RandomSongData randomSong = null;

            while (rdr.Read())
            {
                if (rdr.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Elements are read flat, without tracking nesting: Section and LoopStart
                    // attach to the most recent Song, and RandomSegment to the most recent
                    // RandomSong. Each call appends to the lists already loaded.
                    if (rdr.Name == "Song")
                    {
                        // Create a new song
                        song = new SongData();
                        song.Cues = new List<string>();
                        while (rdr.MoveToNextAttribute())
                        {
                            if (rdr.Name == "Name")
                            {
                                song.Name = rdr.Value;
                            }
                        }

                        // A song with no LoopStart keeps LoopIndex 0 and loops over all its cues.
                        // Example: Section a, LoopStart, Section b gives Cues [a, b] with
                        // LoopIndex 1.
                        Songs.Add(song);
                    }
                    else if (rdr.Name == "LoopStart" && song != null)
                    {
                        // The next item will be the start of the loop
                        song.LoopIndex = song.Cues.Count;
                    }
                    else if (rdr.Name == "Section" && song != null)
                    {
                        while (rdr.MoveToNextAttribute())
                        {
                            if (rdr.Name == "Cue")
                            {
                                song.Cues.Add(rdr.Value);
                            }
                        }
                    }
                    else if (rdr.Name == "RandomSong")
                    {
                        // Create a new rand song
                        randomSong = new RandomSongData();
                        randomSong.SectionNames = new List<string>();
                        while (rdr.MoveToNextAttribute())
                        {
                            if (rdr.Name == "Name")
                            {
                                randomSong.Name = rdr.Value;
                            }
                        }

                        RandomSongs.Add(randomSong);
                    }
                    else if (rdr.Name == "RandomSegment" && randomSong != null)
                    {
                        while (rdr.MoveToNextAttribute())
                        {
                            if (rdr.Name == "Name")
                            {
                                randomSong.SectionNames.Add(rdr.Value);
                            }
                        }
                    }
                }
            }
        }
    }
}
