// Stand-in for UnityEngine's AudioSource, AudioClip and AudioSettings: keep their values and play nothing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => false;

        public void Play() { }
        public void PlayScheduled(double time) { }
    }

    public static class AudioSettings
    {
        public static double dspTime => Time.time;
    }
}
