// Stand-in for UnityEngine's AudioClip and AudioSource: holders that keep samples and play state, with no sound device.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[Math.Max(0, lengthSamples * channels)]
            };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0) return false;
            int start = offsetSamples * channels;
            int count = Math.Min(data.Length, this.data.Length - start);
            if (count <= 0) return false;
            Array.Copy(data, 0, this.data, start, count);
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private float startedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public bool playOnAwake { get; set; } = true;

        // Playing lasts the clip's length at the set pitch, in real time.
        public bool isPlaying
        {
            get
            {
                if (startedAt < 0f || clip == null || pitch == 0f) return false;
                return Time.realtimeSinceStartup - startedAt < clip.length / Math.Abs(pitch);
            }
        }

        /// <summary>
        /// Play only records the start time here, so no sound is produced, and a source never
        /// starts by itself on Awake even though playOnAwake defaults to true, unlike Unity.
        /// </summary>
        public void Play() { startedAt = Time.realtimeSinceStartup; }

        public void Stop() { startedAt = -1f; }
    }
}
