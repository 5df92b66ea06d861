// Stands in for the Unity engine's sprites, audio and microphone. Sprites are blank placeholders,
// nothing is played, and the microphone hears the samples that the host put in Engine.MicrophoneSamples.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public void Play()
        {
            // No sound device here.
        }
    }

    public class AudioClip : Object
    {
        internal float[] samples = new float[0];
        internal int length, frequency;

        /// <summary>Copies the clip's samples from offsetSamples on, wrapping at its end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int at = (offsetSamples + i) % length;
                data[i] = at < samples.Length ? samples[at] : 0;
            }
            return true;
        }
    }

    public static class Microphone
    {
        public static readonly string[] devices = { "Stand-in microphone" };

        static AudioClip recording;
        static float startTime;

        /// <summary>A clip of that length holding what is heard from now on: the host's samples, then silence.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            startTime = Time.time;
            return recording = new AudioClip { samples = Engine.MicrophoneSamples ?? new float[0], length = lengthSec * frequency, frequency = frequency };
        }

        /// <summary>The number of samples recorded since Start, wrapping at the clip's length.</summary>
        public static int GetPosition(string deviceName) =>
            recording == null ? 0 : (int)((Time.time - startTime) * recording.frequency) % recording.length;

        public static void End(string deviceName) => recording = null;
    }
}
