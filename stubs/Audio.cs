// Stands in for the XNA Framework 3.1's XACT audio, which does not run here. A cue that plays
// prints its name on standard output (once for a run of repeats of the same name), lasts
// CueUpdates (120) calls of AudioEngine.Update unless stopped, and then reports IsStopped.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        AsAuthored
    }

    public class AudioEngine
    {
        public const int CueUpdates = 120;
        internal List<Cue> Playing = new List<Cue>();
        internal static string LastPrinted;

        public AudioEngine(string settingsFile)
        {
        }

        public void Update()
        {
            foreach (Cue cue in Playing.ToArray())
            {
                if (--cue.UpdatesLeft <= 0)
                    cue.Stop(AudioStopOptions.AsAuthored);
            }
        }

        internal static void Print(string name)
        {
            if (name != LastPrinted)
                Console.Out.WriteLine("cue " + name);
            LastPrinted = name;
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }
    }

    public class SoundBank
    {
        private AudioEngine Engine;

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            Engine = audioEngine;
        }

        public Cue GetCue(string name)
        {
            return new Cue(Engine, name);
        }

        public void PlayCue(string name)
        {
            GetCue(name).Play();
        }
    }

    public class Cue
    {
        private AudioEngine Engine;
        internal int UpdatesLeft;
        public string Name { get; private set; }
        public bool IsStopped { get; private set; }

        internal Cue(AudioEngine engine, string name)
        {
            Engine = engine;
            Name = name;
        }

        public void Play()
        {
            AudioEngine.Print(Name);
            UpdatesLeft = AudioEngine.CueUpdates;
            IsStopped = false;
            Engine.Playing.Add(this);
        }

        public void Stop(AudioStopOptions options)
        {
            IsStopped = true;
            Engine.Playing.Remove(this);
        }

        public void Dispose()
        {
            Stop(AudioStopOptions.AsAuthored);
        }
    }
}
