// Plain stand-in for the Unity engine: audio makes no sound; a source keeps its settings and
// reports isPlaying from Play until Stop or Pause, or for the clip's length when it does not loop.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float spatialBlend { get; set; }

        public bool isPlaying
        {
            get { return playing && (loop || clip == null || Time.time - startTime < clip.length); }
        }

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
    }
}
