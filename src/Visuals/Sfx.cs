/*
 * Synthesises sound effects in code, builds each clip once on first use and plays it through a
 * fixed pool of 2D audio sources created lazily on a persistent object. PlayAt and Cue both derive
 * a stereo pan and a volume cut from a screen position, then either start the clip right away or
 * queue it with a due time. A Runner component, created when the first delayed sound is queued,
 * starts queued entries in its Update. Enum sounds are built by Build from per-sound formulas and
 * cached in Clips, while card sounds come from CardSounds.Build and are cached per card id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MildMayhem.Visuals
{
    /// <summary>
    /// Synthesised sound effects, each built once, played through a small shared pool of audio sources
    /// with a stereo pan and a softer level taken from the position on screen.
    /// </summary>
    internal static class Sfx
    {
        /// <summary>
        /// Sample rate used both to synthesise samples and to create the clips, so a clip's length
        /// in samples is Rate times its duration.
        /// </summary>
        private const int Rate = 44100;
        /// <summary>
        /// At most this many sounds play at once; a further sound takes over a playing source.
        /// </summary>
        private const int PoolSize = 12;

        /// <summary>
        /// One built clip per enum value, reused for every later play.
        /// </summary>
        private static readonly Dictionary<Snd, AudioClip> Clips = new Dictionary<Snd, AudioClip>();
        /// <summary>
        /// Delayed enum sounds, each with an absolute due time in unscaled seconds.
        /// </summary>
        private static readonly List<Pending> Queue = new List<Pending>();
        /// <summary>
        /// Last unscaled time each card id was cued, used to drop quick repeats.
        /// </summary>
        private static readonly Dictionary<string, float> CueTimes = new Dictionary<string, float>();
        private static readonly Dictionary<string, AudioClip> CardClips = new Dictionary<string, AudioClip>();
        private static readonly List<PendingClip> PendingClips = new List<PendingClip>();
        private static AudioSource[] pool;
        /// <summary>
        /// Index where the search for an idle source starts; it moves past each source used so the
        /// pool is handed out in turn.
        /// </summary>
        private static int next;
        /// <summary>
        /// Created only when a delayed sound is first queued.
        /// </summary>
        private static Runner runner;

        /// <summary>Plays a sound without a position.</summary>
        public static void Play(Snd sound, float volume = 0.6f, float pitch = 1f)
        {
            PlayAt(sound, null, volume, pitch);
        }

        /// <summary>Plays a sound; delayed sounds wait in the runner.</summary>
        public static void PlayAt(Snd sound, Vector3? pos, float volume = 0.6f, float pitch = 1f, float delay = 0f)
        {
            // These switches are checked only when the call is made; a sound already queued still
            // starts when due.
            if (Vfx.Off || !Plugin.SoundOn) return;
            try
            {
                float pan = 0f;
                if (pos.HasValue)
                {
                    // Pan example: with a view 1920 wide centred at 960, x = 1440 gives 480 / 960
                    // = 0.5, so pan = 0.35; the 0.7 factor keeps every pan short of hard left or
                    // right.
                    Rect view = GameApi.ViewRect();
                    pan = Mathf.Clamp((pos.Value.x - view.center.x) / Mathf.Max(1f, view.width * 0.5f), -1f, 1f) * 0.7f;
                    // The larger of the horizontal and vertical offsets, in half-view units,
                    // drives the volume: up to 0.6 there is no cut, and at 1.6 or beyond the
                    // volume drops to 0.55 of its value; e.g. a largest offset of 0.9 gives
                    // Lerp(1, 0.55, 0.3) = 0.865.
                    float off = Mathf.Abs(pos.Value.x - view.center.x) / Mathf.Max(1f, view.width * 0.5f);
                    float offY = Mathf.Abs(pos.Value.y - view.center.y) / Mathf.Max(1f, view.height * 0.5f);
                    volume *= Mathf.Lerp(1f, 0.55f, Mathf.Clamp01(Mathf.Max(off, offY) - 0.6f));
                }
                // Delays of about a millisecond or less play at once.
                if (delay <= 0.001f)
                {
                    Start(sound, volume, pitch, pan);
                }
                else
                {
                    EnsureRunner();
                    // The due time uses unscaled time, so the delay still runs out while the
                    // game's time scale is zero.
                    Queue.Add(new Pending { At = Time.unscaledTime + delay, Sound = sound, Volume = volume, Pitch = pitch, Pan = pan });
                }
            }
            catch (Exception error)
            {
                Guard.Report("sound", error);
            }
        }

        /// <summary>A card's own sound, built once per card id; the same id is ignored again within 0.12 s.</summary>
        public static void Cue(string id, Vector3? pos = null, float volume = 0.6f, float pitch = 1f, float delay = 0f)
        {
            if (Vfx.Off || !Plugin.SoundOn || string.IsNullOrEmpty(id)) return;
            try
            {
                // A repeat within 0.12 s returns here without refreshing the stored time, so the
                // window counts from the cue that passed.
                if (CueTimes.TryGetValue(id, out float last) && Time.unscaledTime - last < 0.12f) return;
                // Recorded before the clip is built, so even a cue that produces no clip blocks
                // repeats for 0.12 s.
                CueTimes[id] = Time.unscaledTime;
                string key = "card:" + id;
                // A null entry counts as missing, so an id whose clip could not be built is tried
                // again on its next cue.
                if (!CardClips.TryGetValue(key, out AudioClip clip) || clip == null)
                {
                    clip = CardSounds.Build(id, Rate);
                    CardClips[key] = clip;
                }
                if (clip == null) return;
                float pan = 0f;
                if (pos.HasValue)
                {
                    // Same pan and volume rule as in PlayAt.
                    Rect view = GameApi.ViewRect();
                    pan = Mathf.Clamp((pos.Value.x - view.center.x) / Mathf.Max(1f, view.width * 0.5f), -1f, 1f) * 0.7f;
                    float off = Mathf.Abs(pos.Value.x - view.center.x) / Mathf.Max(1f, view.width * 0.5f);
                    float offY = Mathf.Abs(pos.Value.y - view.center.y) / Mathf.Max(1f, view.height * 0.5f);
                    volume *= Mathf.Lerp(1f, 0.55f, Mathf.Clamp01(Mathf.Max(off, offY) - 0.6f));
                }
                if (delay <= 0.001f)
                {
                    StartClip(clip, volume, pitch, pan);
                }
                else
                {
                    EnsureRunner();
                    PendingClips.Add(new PendingClip { At = Time.unscaledTime + delay, Clip = clip, Volume = volume, Pitch = pitch, Pan = pan });
                }
            }
            catch (Exception error)
            {
                Guard.Report("card sound", error);
            }
        }

        /// <summary>A layered explosion; bigger sizes are louder and lower.</summary>
        public static void Explosion(Vector3 pos, float size)
        {
            // Sizes outside 0.4 to 2 are clamped; e.g. size 1 gives the Boom volume 0.7 at pitch
            // 1, size 2 gives volume 0.7 at pitch 0.75, and size 0.4 gives volume 0.49 at pitch
            // 1.15.
            size = Mathf.Clamp(size, 0.4f, 2f);
            PlayAt(Snd.Boom, pos, 0.7f * Mathf.Min(1f, 0.5f + size * 0.5f), Mathf.Lerp(1.25f, 0.75f, size / 2f));
            PlayAt(Snd.Impact, pos, 0.45f, Mathf.Lerp(1.3f, 0.8f, size / 2f));
            PlayAt(Snd.Crack, pos, 0.25f, 0.75f + 0.2f * UnityEngine.Random.value);
            // The thump follows 0.1 s later through the queue.
            PlayAt(Snd.Thump, pos, 0.3f, 0.6f, 0.1f);
        }

        public static void MeteorImpact(Vector3 pos)
        {
            // Random pitch keeps repeated impacts from sounding identical; the thump follows 0.06
            // s later.
            PlayAt(Snd.Impact, pos, 0.7f, 0.8f + 0.2f * UnityEngine.Random.value);
            PlayAt(Snd.Boom, pos, 0.5f, 0.95f + 0.15f * UnityEngine.Random.value);
            PlayAt(Snd.Thump, pos, 0.3f, 0.55f, 0.06f);
        }

        private static void Start(Snd sound, float volume, float pitch, float pan)
        {
            // Creates the pool if needed, as EnsurePool does, before the clip lookup.
            if (pool == null)
            {
                GameObject holder = new GameObject("MildMayhem_Audio");
                UnityEngine.Object.DontDestroyOnLoad(holder);
                pool = new AudioSource[PoolSize];
                for (int index = 0; index < PoolSize; index++)
                {
                    AudioSource source = holder.AddComponent<AudioSource>();
                    source.spatialBlend = 0f;   // 2D: the pan is applied in the script, stereo audio
                    source.playOnAwake = false;
                    pool[index] = source;
                }
            }
            // Null counts as missing, so a clip destroyed by Unity is rebuilt.
            if (!Clips.TryGetValue(sound, out AudioClip clip) || clip == null)
            {
                clip = Build(sound);
                Clips[sound] = clip;
            }
            StartClip(clip, volume, pitch, pan);
        }

        private static void EnsurePool()
        {
            if (pool != null) return;
            GameObject holder = new GameObject("MildMayhem_Audio");
            UnityEngine.Object.DontDestroyOnLoad(holder);
            pool = new AudioSource[PoolSize];
            for (int index = 0; index < PoolSize; index++)
            {
                AudioSource source = holder.AddComponent<AudioSource>();
                source.spatialBlend = 0f;
                source.playOnAwake = false;
                pool[index] = source;
            }
        }

        private static void StartClip(AudioClip clip, float volume, float pitch, float pan)
        {
            EnsurePool();
            AudioSource chosen = null;
            // Round-robin scan of all slots starting at next; the first idle source is taken and
            // next moves to the slot after it.
            for (int step = 0; step < PoolSize; step++)
            {
                AudioSource candidate = pool[(next + step) % PoolSize];
                if (!candidate.isPlaying)
                {
                    chosen = candidate;
                    next = (next + step + 1) % PoolSize;
                    break;
                }
            }
            // Every slot busy: the oldest one is reused rather than dropping the new sound.
            if (chosen == null)
            {
                chosen = pool[next];
                next = (next + 1) % PoolSize;
            }
            // Stopping first lets a busy source be taken over for the new clip.
            chosen.Stop();
            chosen.clip = clip;
            // Pitch is kept between 0.3 and 3, and the volume is scaled by the global sound volume
            // and kept within 0 to 1.
            chosen.pitch = Mathf.Clamp(pitch, 0.3f, 3f);
            chosen.volume = Mathf.Clamp01(volume * Plugin.SoundVolume);
            chosen.panStereo = pan;
            chosen.Play();
        }

        private static void EnsureRunner()
        {
            if (runner != null) return;
            // The runner lives on its own object kept across scene loads.
            GameObject holder = new GameObject("MildMayhem_AudioQueue");
            UnityEngine.Object.DontDestroyOnLoad(holder);
            runner = holder.AddComponent<Runner>();
        }

        /// <summary>
        /// Durations in seconds. The default gives Tick, and any unlisted value, 0.1 s.
        /// </summary>
        private static float Len(Snd s)
        {
            switch (s)
            {
                case Snd.Boom: return 1.5f;
                case Snd.Crack: return 0.35f;
                case Snd.Ding: return 0.6f;
                case Snd.Thump: return 0.5f;
                case Snd.Whoosh: return 0.55f;
                case Snd.Zap: return 0.55f;
                case Snd.BrimCharge: return 0.6f;
                case Snd.BrimBeam: return 1.0f;
                case Snd.MeteorFall: return 1.0f;
                case Snd.Impact: return 0.9f;
                case Snd.Moo: return 0.9f;
                case Snd.Pop: return 0.25f;
                case Snd.Coin: return 0.5f;
                case Snd.Magic: return 0.8f;
                case Snd.Buzz: return 0.5f;
                case Snd.Chime: return 0.7f;
                case Snd.Boing: return 0.45f;
                default: return 0.1f;    // Tick
            }
        }

        /// <summary>A plain sawtooth between -1 and 1.</summary>
        private static float Saw(float phase)
        {
            // Wraps at each half-integer: phase 0.25 gives 0.5, phase 0.5 gives -1, phase 1 gives
            // 0.
            return 2f * (phase - Mathf.Floor(phase + 0.5f));
        }

        private static AudioClip Build(Snd sound)
        {
            // Sample count is Rate times the duration, e.g. Boom at 1.5 s gives 66150 samples.
            float seconds = Len(sound);
            int count = (int)(Rate * seconds);
            float[] data = new float[count];
            // Seeded from the sound's enum value, so each sound gets the same noise every time it
            // is built.
            System.Random rnd = new System.Random(1234 + (int)sound * 17);
            // State for one-pole low-pass filters (x += (input - x) * a, where a larger a lets
            // more high frequency through) and for phase accumulators, which let frequency change
            // smoothly from sample to sample.
            float lpf = 0f;
            float lpf2 = 0f;
            float ph1 = 0f;
            float ph2 = 0f;
            for (int i = 0; i < count; i++)
            {
                float t = (float)i / Rate;
                // Runs from 0 at the first sample toward 1 at the end, for shapes tied to the
                // whole clip rather than to seconds.
                float env = t / seconds;
                float noise = (float)(rnd.NextDouble() * 2.0 - 1.0);
                float value = 0f;
                switch (sound)
                {
                    case Snd.Boom:
                        lpf += (noise - lpf) * 0.05f;
                        // The second filter smooths the first, giving the slower rumble layer.
                        lpf2 += (lpf - lpf2) * 0.20f;
                        // A falling low tone, low-passed noise as the body, a short noise burst and a slower rumble.
                        float bodyTone = Mathf.Sin(6.2831853f * (62f - 38f * Mathf.Min(1f, t * 1.2f)) * t);
                        float body = lpf * 2.2f * Mathf.Exp(-t * 3.2f);
                        float sub = noise * Mathf.Exp(-t * 40f) * 0.9f;
                        float rumble = lpf2 * 1.6f * Mathf.Exp(-t * 2.2f);
                        value = Mathf.Clamp(bodyTone * 1.10f * Mathf.Exp(-t * 2.6f) + body + sub + rumble * 0.6f, -1f, 1f);
                        // One soft limiter for everything above.
                        value = (float)System.Math.Tanh(value * 1.8f) * 0.85f;
                        break;
                    case Snd.Crack:
                        value = noise * Mathf.Exp(-t * 30f)
                                + Mathf.Sin(6.2831853f * 1900f * t) * 0.3f * Mathf.Exp(-t * 55f)
                                + Mathf.Sin(6.2831853f * 420f * t) * 0.4f * Mathf.Exp(-t * 25f);
                        break;
                    case Snd.Ding:
                        value = (Mathf.Sin(6.2831853f * 880f * t) + 0.5f * Mathf.Sin(6.2831853f * 1320f * t) + 0.25f * Mathf.Sin(6.2831853f * 2640f * t)) * 0.45f * Mathf.Exp(-t * 6f);
                        break;
                    case Snd.Thump:
                        value = Mathf.Sin(6.2831853f * (90f - 50f * Mathf.Min(1f, t * 3f)) * t) * Mathf.Exp(-t * 9f) + noise * 0.25f * Mathf.Exp(-t * 35f);
                        break;
                    case Snd.Whoosh:
                        // Noise through a low-pass that opens and closes with the swell.
                        float a = 0.02f + 0.35f * Mathf.Sin(Mathf.PI * env);
                        lpf += (noise - lpf) * a;
                        value = lpf * Mathf.Sin(Mathf.PI * env) * 1.8f;
                        break;
                    case Snd.Zap:
                        // Falls from 1610 Hz at the start toward 110 Hz.
                        float freq = 1500f * Mathf.Exp(-t * 6f) + 110f;
                        ph1 += freq / Rate;
                        value = (Saw(ph1) * 0.45f + noise * 0.55f * Mathf.Exp(-t * 14f)) * Mathf.Exp(-t * 7f);
                        value += Mathf.Sin(6.2831853f * 60f * t) * 0.6f * Mathf.Exp(-t * 9f);
                        break;
                    case Snd.BrimCharge:
                        // One note building up: a rising saw plus a sine about a fifth above, with an
                        // accelerating tremolo and noise, growing louder.
                        float rise = 70f + 900f * env * env;
                        ph1 += rise / Rate;
                        ph2 += (rise * 1.503f) / Rate;    // roughly a fifth above
                        float tremolo = 0.75f + 0.25f * Mathf.Sin(6.2831853f * (10f + 30f * env) * t);
                        lpf += (noise - lpf) * 0.1f;
                        value = (Saw(ph1) * 0.4f + Mathf.Sin(6.2831853f * ph2) * 0.25f + lpf * 0.3f) * tremolo * Mathf.Lerp(0.15f, 1f, env * env);
                        break;
                    case Snd.BrimBeam:
                        // A held chord (a wobbling 52 Hz saw under a 156 Hz saw), a 41 Hz sine,
                        // noise on top, soft-limited.
                        float sustain = Mathf.Clamp01(t * 40f) * Mathf.Exp(-t * 1.4f);
                        ph1 += (52f + 6f * Mathf.Sin(t * 30f)) / Rate;
                        ph2 += 156f / Rate;
                        lpf += (noise - lpf) * 0.12f;
                        float beamChord = Saw(ph1) * 0.55f + Saw(ph2) * 0.2f;
                        float beamVibrato = Mathf.Sin(6.2831853f * 41f * t) * 0.7f;
                        float beamAir = noise * 0.35f * Mathf.Exp(-t * 18f) + lpf * 0.3f;
                        value = (float)System.Math.Tanh((beamChord + beamVibrato + beamAir) * 1.6f) * sustain;
                        break;
                    case Snd.MeteorFall:
                        // A whistle falling from 2200 Hz to 300 Hz, under it the air it cuts.
                        float falling = 2200f - 1900f * env;
                        ph1 += falling / Rate;
                        lpf += (noise - lpf) * 0.15f;
                        value = (Mathf.Sin(6.2831853f * ph1) * 0.35f + lpf * 0.55f) * Mathf.Sin(Mathf.PI * Mathf.Min(1f, env * 1.05f)) * (0.3f + 0.7f * env);
                        break;
                    case Snd.Impact:
                        // A deep falling thud plus a dull low rumble and a short noise burst, soft-limited.
                        lpf += (noise - lpf) * 0.070f;
                        float firstHit = Mathf.Sin(6.2831853f * (75f - 45f * Mathf.Min(1f, t * 4f)) * t) * Mathf.Exp(-t * 5f);
                        float tail = (noise * 0.5f + lpf) * Mathf.Exp(-t * 7f) * (0.6f + 0.4f * Mathf.Sin(t * 90f));
                        value = (float)System.Math.Tanh((firstHit * 1.6f + tail * 1.2f + noise * Mathf.Exp(-t * 60f)) * 1.4f) * 0.9f;
                        break;
                    case Snd.Moo:
                        // Low sawtooth through a low-pass, slight vibrato; pitch falls over the call.
                        float mooFreq = 118f - 38f * env + 6f * Mathf.Sin(t * 28f);
                        ph1 += mooFreq / Rate;
                        float saw = Saw(ph1);
                        // Two low-pass poles for a steep rolloff, so the note is smooth instead of fizzing.
                        lpf += (saw - lpf) * 0.07f;
                        lpf2 += (lpf - lpf2) * 0.09f;
                        float airy = Mathf.Sin(6.2831853f * 620f * t) * 0.08f;
                        // The power of 0.7 moves the swell's peak before the middle of the call,
                        // to about 37% of its length.
                        value = (lpf2 * 2.4f + airy) * Mathf.Sin(Mathf.PI * Mathf.Pow(env, 0.7f));
                        break;
                    case Snd.Pop:
                        value = (noise * 0.5f + Mathf.Sin(6.2831853f * (900f - 600f * env) * t)) * Mathf.Exp(-t * 40f);
                        break;
                    case Snd.Coin:
                        // A second, higher tone starts 0.07 s in, each tone with its own decay.
                        value = Mathf.Sin(6.2831853f * 1318f * t) * Mathf.Exp(-t * 18f) * 0.5f
                                + (t > 0.07f ? Mathf.Sin(6.2831853f * 1760f * (t - 0.07f)) * Mathf.Exp(-(t - 0.07f) * 9f) * 0.5f : 0f);
                        break;
                    case Snd.Magic:
                        // Five quick rising notes (C, E, G, then C and E an octave up).
                        float[] notes = { 523f, 659f, 784f, 1046f, 1318f };
                        // Note index is t / 0.11, e.g. t = 0.25 picks the third note at 784 Hz,
                        // 0.03 s into it; from 0.44 s on the last note holds until the clip ends.
                        int which = Mathf.Min(notes.Length - 1, (int)(t / 0.11f));
                        float localT = t - which * 0.11f;
                        value = Mathf.Sin(6.2831853f * notes[which] * localT) * 0.4f * Mathf.Exp(-localT * 8f) * (1f - env * 0.4f);
                        break;
                    case Snd.Buzz:
                        ph1 += (210f + 40f * Mathf.Sin(t * 50f)) / Rate;
                        value = Saw(ph1) * 0.35f * Mathf.Sin(Mathf.PI * env);
                        break;
                    case Snd.Chime:
                        value = (Mathf.Sin(6.2831853f * 1046f * t) + 0.6f * Mathf.Sin(6.2831853f * 1568f * t) + 0.3f * Mathf.Sin(6.2831853f * 2093f * t)) * 0.3f * Mathf.Exp(-t * 5f);
                        break;
                    case Snd.Boing:
                        // Pitch swells from 180 Hz to 560 Hz and back within the first 62.5% of
                        // the clip, then stays at 180 Hz.
                        ph1 += (180f + 380f * Mathf.Sin(Mathf.PI * Mathf.Min(1f, env * 1.6f))) / Rate;
                        value = Mathf.Sin(6.2831853f * ph1) * 0.6f * Mathf.Exp(-t * 7f);
                        break;
                    default:    // Tick
                        value = Mathf.Sin(6.2831853f * 1200f * t) * Mathf.Exp(-t * 60f);
                        break;
                }
                // Clamped to -1..1 before normalising.
                data[i] = Mathf.Clamp(value, -1f, 1f);
            }
            // Normalised to a peak of 0.5.
            float peak = 0.0001f;
            for (int i = 0; i < count; i++) if (Mathf.Abs(data[i]) > peak) peak = Mathf.Abs(data[i]);
            float norm = 0.5f / peak;
            for (int i = 0; i < count; i++) data[i] *= norm;
            // One channel, not streamed, at the synthesis rate.
            AudioClip clip = AudioClip.Create("mm_" + sound.ToString(), count, 1, Rate, false);
            clip.SetData(data, 0);
            return clip;
        }

        /// <summary>Starts delayed sounds once their time has come.</summary>
        private sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                // Walks backwards so RemoveAt does not skip entries; each due entry is removed
                // before it starts, so one that throws is reported once and dropped rather than
                // retried each frame. Card clips are started before enum sounds in the same frame.
                for (int index = PendingClips.Count - 1; index >= 0; index--)
                {
                    if (Time.unscaledTime < PendingClips[index].At) continue;
                    PendingClip item = PendingClips[index];
                    PendingClips.RemoveAt(index);
                    try
                    {
                        StartClip(item.Clip, item.Volume, item.Pitch, item.Pan);
                    }
                    catch (Exception error)
                    {
                        Guard.Report("sound queue", error);
                    }
                }
                for (int index = Queue.Count - 1; index >= 0; index--)
                {
                    if (Time.unscaledTime < Queue[index].At) continue;
                    Pending item = Queue[index];
                    Queue.RemoveAt(index);
                    try
                    {
                        Start(item.Sound, item.Volume, item.Pitch, item.Pan);
                    }
                    catch (Exception error)
                    {
                        Guard.Report("sound queue", error);
                    }
                }
            }
        }

        /// <summary>
        /// A queued enum sound; At is an absolute time in unscaled seconds.
        /// </summary>
        private struct Pending
        {
            public float At;
            public Snd Sound;
            public float Volume;
            public float Pitch;
            public float Pan;
        }

        /// <summary>
        /// A queued card clip, already built when it was queued.
        /// </summary>
        private struct PendingClip
        {
            public float At;
            public AudioClip Clip;
            public float Volume;
            public float Pitch;
            public float Pan;
        }
    }
}
