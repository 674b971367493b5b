using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // One watch per thrown player, attached at the throw. When a fast fall
    // suddenly loses most of its speed, the player has struck a surface and
    // takes damage scaled by the speed they had just before. The watch gives up
    // after 1.6 seconds.
    public sealed class SlamWatch : MonoBehaviour
    {
        private Player victim;
        private Player source;
        private Vector3 prev;
        private float prevSpeed;
        private float age;
        private bool started;

        public static void Start(Player victim, Player source)
        {
            // At most one watch per player. A new throw replaces the old watch.
            SlamWatch old = victim.GetComponent<SlamWatch>();
            if (old != null) Destroy(old);
            SlamWatch w = victim.gameObject.AddComponent<SlamWatch>();
            w.victim = victim;
            w.source = source;
        }

        private void Update()
        {
            if (victim == null) { Destroy(this); return; }
            // Floored so a zero frame time cannot divide by zero.
            float dt = Mathf.Max(0.0001f, Time.deltaTime);
            age += dt;
            Vector3 at = victim.transform.position;
            // Speed in the plane, taken from how far the position moved.
            float speed = started ? ((Vector2)(at - prev)).magnitude / dt : 0f;
            prev = at;
            started = true;

            // The first 0.08 s are ignored. A slam needs more than 18 units a second falling to
            // under 35%. For example, 30 must fall below 10.5.
            if (age > 0.08f && prevSpeed > 18f && speed < prevSpeed * 0.35f)
            {
                Slam(prevSpeed, at);
                Destroy(this);
                return;
            }
            prevSpeed = speed;
            if (age > 1.6f) Destroy(this);
        }

        private void Slam(float speed, Vector3 pos)
        {
            // 12% of max health at speed 0, rising to 30% at 50 and above. A slam needs over 18,
            // so it does at least about 18.5%. Speed 25 gives 21%.
            float frac = Mathf.Clamp01(speed / 50f);
            float pct = GameApi.MaxHealthOf(victim) * Mathf.Lerp(0.12f, 0.3f, frac);
            Net.Damage(victim, Vector2.down * pct, pos, source, true);
            Vfx.Explosion(pos, 1.8f, 0.8f, false);
            Fx.Pop(pos + Vector3.up * 1.4f, "SLAM!", new Color(1f, 0.5f, 0.3f));
            Sfx.Cue("slam", pos, 0.8f, 1f);
            ShakeFx.Kick(0.3f, 0.3f);
        }
    }
}
