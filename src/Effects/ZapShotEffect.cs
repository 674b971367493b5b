using System;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // The Zapper's shots: each shot gets a zap bolt attached, and each volley plays a zap cue and a spark at the muzzle.
    public sealed class ZapShotEffect : MayhemEffect
    {
        protected override void Begin() { Pipeline.Modify += Mod; Pipeline.AfterVolley += OnVolley; }
        protected override void End()
        {
            // Tolerates an effect ended without a pipeline; each handler removed is the same
            // method subscribed in Begin.
            if (Pipeline == null) { return; }
            Pipeline.Modify -= Mod; Pipeline.AfterVolley -= OnVolley;
        }

        private void Mod(ShotContext c)
        {
            ZapBolt.Attach(c.Bullet, c.Bullet.transform, true, 1f);
        }

        private void OnVolley()
        {
            // Skips the cue once the effect has ended.
            if (Dead) { return; }
            Sfx.Cue("zap", Pipeline.Muzzle, 0.45f, 0.9f + UnityEngine.Random.value * 0.3f);
            Vfx.Burst(Pipeline.Muzzle, Kind.Star, new Color(0.6f, 0.85f, 1f), 4, 7f, 0.25f, 0.5f);
        }
    }

    public sealed class ZapMark : MonoBehaviour { }

    // ---- shared burn-beam material (no asset bundle — a material built from a built-in shader) ---------------
    internal static class BeamMat
    {
        private static Material mat; private static bool tried;
        public static Material Get()
        {
            if (!tried)
            {
                // Set before the attempt, so a missing shader or a failure is not retried and Get
                // keeps returning null.
                tried = true;
                try
                {
                    Shader sh = Shader.Find("Legacy Shaders/Particles/Additive") ?? Shader.Find("Sprites/Default"); // additive so the beams glow
                    if (sh != null) { mat = new Material(sh); }
                }
                catch (Exception ex) { Guard.Report("beam material", ex); }
            }
            return mat;
        }
    }
}
