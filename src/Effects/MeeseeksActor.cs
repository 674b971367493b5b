/*
 * Runs one summoned helper that each frame picks the nearest enemy, floats to a spot beside it and
 * fires jittered bolts, faster as it ages. It dismisses itself with a puff after 25 seconds or
 * when its owner dies. It is removed quietly when the owner is gone or Step throws. The gone flag
 * keeps Step from running again between Dismiss and the deferred Destroy.
 */
using System;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Mr. Meeseeks. I'm Mr. Meeseeks, look at me!
    //   A small blue figure that runs to the nearest enemy and shoots until it is
    //   dismissed. The pain, until then, is existence, and it says so, once.
    public sealed class MeeseeksActor : MonoBehaviour
    {
        private static readonly Color Blue = new Color(0.5f, 0.85f, 1f);
        private const float Lifetime = 25f;

        private Player owner;
        private CharacterData ownerData;
        private System.Random rng;
        private Player target;
        private float age;
        private float retarget;
        private float fire;
        private float bob;
        private bool gone;
        private bool painSaid;

        public static MeeseeksActor Create(Player owner, CharacterData data, int index)
        {
            Vector3 pos = owner.transform.position + new Vector3(1.6f + index * 0.9f, 1.2f, 0);
            var go = Visuals.Vfx.Spawn(pos, Visuals.Kind.Meeseeks, Color.white, 1.9f, 260);
            var m = go.AddComponent<MeeseeksActor>();
            m.owner = owner;
            m.ownerData = data;
            // The seed comes only from the owner's view id and index, so equal inputs give the
            // same jitter sequence.
            m.rng = Rand.Make(GameApi.ViewId(data) * 911 + index * 131 + 7);
            // The first shots are staggered by 0.25 seconds per index so a group doesn't fire in
            // unison.
            m.fire = 0.8f + index * 0.25f;
            Visuals.Vfx.Ring(pos, new Color(0.4f, 0.8f, 1f, 0.9f), 4f, 0.4f);
            Visuals.Vfx.Burst(pos, Visuals.Kind.Puff, new Color(0.5f, 0.85f, 1f, 0.9f), 8, 4f, 0.5f, 1.2f, 0f);
            if (index == 0)
            {
                Fx.Pop(pos + Vector3.up * 1.6f, "LOOK AT ME!", Blue);
            }
            return m;
        }

        private void Update()
        {
            if (gone) return;
            try { Step(); }
            catch (Exception ex) { Guard.Report("meeseeks", ex); Dismiss(false); }
        }

        private void Step()
        {
            if (owner == null || ownerData == null) { Dismiss(false); return; }
            float dt = Time.deltaTime;
            age += dt;
            // Timeout or owner death gives the visible poof; a missing owner doesn't.
            if (age >= Lifetime || ownerData.dead) { Dismiss(true); return; }

            retarget -= dt;
            if (retarget <= 0f)
            {
                retarget = 0.3f;
                target = GameApi.NearestEnemy(owner, transform.position);
            }

            Vector3 from = transform.position;
            Vector3 to;
            if (target != null)
            {
                // The actor hovers 6 units to whichever side of the target it's on now, 1.5 above,
                // so it doesn't cross over.
                float side = from.x >= target.transform.position.x ? 1f : -1f;
                to = target.transform.position + new Vector3(side * 6f, 1.5f, 0);
            }
            else
            {
                to = owner.transform.position + new Vector3(1.8f, 1.4f, 0);
            }

            bob += dt * 6f;
            to.y += Mathf.Sin(bob) * 0.25f;
            // 1 - exp(-2.5*dt) makes the easing frame-rate independent. At dt = 0.016 it closes
            // about 3.9% of the gap in that frame.
            Vector3 np = Vector3.Lerp(from, to, 1f - Mathf.Exp(-2.5f * dt));
            transform.position = GameApi.MoveFree(from, np, Mathf.Max(0.001f, (np - from).magnitude), 0.8f);

            float life = age / Lifetime;
            fire -= dt;
            if (target != null && fire <= 0f)
            {
                // The shot interval shrinks from 1.15 to 0.4 over the lifetime; at age 12.5 (life
                // 0.5) it is 0.775.
                fire = Mathf.Lerp(1.15f, 0.4f, life);
                // Shots leave from the position before this frame's move.
                Shoot(from);
            }

            // The pain line shows once, after 15 seconds.
            if (life > 0.6f && !painSaid)
            {
                painSaid = true;
                Fx.Pop(from + Vector3.up * 1.4f, "EXISTENCE IS PAIN!", Blue);
            }
        }

        private void Shoot(Vector3 pos)
        {
            Vector2 dir = ((Vector2)(target.transform.position - pos));
            // A target closer than 0.1 units gives no usable direction, so no shot is fired.
            if (dir.sqrMagnitude < 0.01f) return;
            dir.Normalize();
            // The spread is at most 4 degrees either way, applied as a 2D rotation.
            float jitter = ((float)rng.NextDouble() - 0.5f) * 8f * Mathf.Deg2Rad;
            float cs = Mathf.Cos(jitter), sn = Mathf.Sin(jitter);
            dir = new Vector2(dir.x * cs - dir.y * sn, dir.x * sn + dir.y * cs);
            float mult = Synergy.Mult(owner, Theme.Swarm);
            Bolt.Spawn(owner, pos, dir * 19f, 16f * mult, 2.2f, Visuals.Kind.Bolt,
                new Color(0.6f, 0.9f, 1f), 1.1f, 0f, 0.9f, -1f, 0f, 0f, true, 0f);
            Visuals.Vfx.Burst(pos, Visuals.Kind.Dot, Blue, 2, 3f, 0.2f, 0.3f, 0f);
        }

        public void Dismiss(bool poof)
        {
            // A repeat call does nothing, so the effects and the Destroy happen once.
            if (gone) return;
            gone = true;
            if (poof)
            {
                Vector3 p = transform.position;
                Visuals.Vfx.Burst(p, Visuals.Kind.Puff, new Color(0.5f, 0.85f, 1f, 0.9f), 14, 5f, 0.6f, 1.4f, 0f);
                Visuals.Vfx.Burst(p, Visuals.Kind.Star, Blue, 6, 7f, 0.5f, 0.7f, 0f);
                Fx.Pop(p + Vector3.up * 1.2f, "*poof*", Blue);
            }
            Destroy(gameObject);
        }
    }
}
