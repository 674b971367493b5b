using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>   Homing Bird: the clip shrinks to a single shot. The shot flies out looking
    /// for an enemy in clear sight; once it sees one it stops and flaps in place, then dives
    /// straight for the nearest enemy.                                            </summary>
    public sealed class HomingBirdEffect : MayhemEffect
    {
        /// <summary>
        /// Number of rounds taken away, so End gives back exactly those.
        /// </summary>
        private int cut;

        protected override void Begin()
        {
            // A clip already at one round is left alone and cut stays 0.
            if (Ammo != null && Ammo.maxAmmo > 1)
            {
                // The removed rounds are given back in End.
                cut = Ammo.maxAmmo - 1;
                Ammo.maxAmmo = 1;
                GameApi.SetAmmo(Ammo, 1);
            }
            Pipeline.Modify += Mod;
        }

        protected override void End()
        {
            // Adds back instead of assigning, so other changes to maxAmmo made meanwhile are kept.
            if (Ammo != null && cut > 0) Ammo.maxAmmo += cut;
            cut = 0;
            if (Pipeline != null) Pipeline.Modify -= Mod;
        }

        private void Mod(ShotContext c)
        {
            var bird = c.Bullet.AddComponent<HomingBirdBullet>();
            bird.Init(Owner, Synergy.Mult(Owner, Theme.Swarm));
            Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Bird, Color.white, 1.3f, 0f, 0f,
                Visuals.Kind.Dot, new Color(1f, 1f, 1f, 0.5f), 0.3f,
                Visuals.Kind.Puff, new Color(1f, 1f, 1f, 0.7f), 0, true, true);
            Visuals.Sfx.Cue("homing_bird", c.Bullet.transform.position, 0.45f);
        }
    }

    /// <summary>   Steers one bullet's flight: fly, hover once an enemy is spotted, then dive. </summary>
    public sealed class HomingBirdBullet : MonoBehaviour
    {
        private enum State { Fly, Hover, Done }
        private const float Sight = 12f;          // range to spot an enemy, straight line
        private const float HoverTime = 0.4f;     // seconds of visible hovering before the dive
        private const float DiveSpeed = 60f;

        private Player owner;
        private MoveTransform mt;
        private State state;
        private float timer;
        private Vector3 anchor;

        public void Init(Player o, float synergy)
        {
            owner = o;
            mt = GetComponentInChildren<MoveTransform>();
        }

        private void Update()
        {
            if (mt == null || owner == null) return;
            try
            {
                if (state == State.Fly) Look();
                else if (state == State.Hover) Hover();
            }
            catch (System.Exception e)
            {
                Guard.Report("homing bird", e);
                // Clearing mt makes every later Update return early, so a failing bullet stops
                // steering and reports once.
                mt = null;
            }
        }

        private void Look()
        {
            Vector3 pos = transform.position;
            foreach (Player p in GameApi.Players())
            {
                if (!GameApi.IsEnemy(owner, p)) continue;
                Vector2 to = p.transform.position - pos;
                float dist = to.magnitude;
                if (dist >= Sight) continue;
                // Only chase one with a clear line.
                if (GameApi.FreeDistance(pos, to / dist, dist) < dist - 0.7f) continue;

                // The first visible enemy in list order starts the hover; the dive below aims at
                // the nearest enemy, which may be another one.
                state = State.Hover;
                timer = HoverTime;
                anchor = pos;
                mt.velocity = Vector3.zero;
                Fx.Pop(pos + Vector3.up * 1.2f, "!", new Color(1f, 0.9f, 0.3f));
                Visuals.Sfx.Cue("bird_dive", pos, 0.3f, 1.6f);
                return;
            }
        }

        private void Hover()
        {
            timer -= Time.deltaTime;
            // Zeroed every frame so the mover adds no drift while the position is set by hand.
            mt.velocity = Vector3.zero;
            // Hold position but flap in place.
            transform.position = anchor + new Vector3(
                Mathf.Sin(Time.time * 70f) * 0.06f, Mathf.Sin(Time.time * 55f) * 0.06f, 0f);
            if (timer > 0f) return;

            // Done is set before the dive, so Update neither looks nor hovers again.
            state = State.Done;
            Player target = GameApi.NearestEnemy(owner, transform.position);
            Vector2 dir = target != null
                ? (Vector2)(target.transform.position - transform.position) : Vector2.right;
            // Falls back to right when there is no enemy or it sits almost on the bullet.
            if (dir.sqrMagnitude < 0.01f) dir = Vector2.right;
            mt.velocity = dir.normalized * DiveSpeed;
            Visuals.Sfx.Cue("bird_dive", transform.position, 0.5f);
            // The snap of the change is what tells you the dive has started.
            Visuals.Vfx.Burst(transform.position, Visuals.Kind.Puff, new Color(1f, 1f, 1f, 0.7f), 5, 5f, 0.3f, 0.9f);
            Visuals.Vfx.Ring(transform.position, new Color(1f, 1f, 1f, 0.8f), 3f, 0.25f);
        }
    }
}
