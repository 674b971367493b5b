/*
 * Drives one pizza: Spawn attaches this component to a new visual and sets its owner and heal
 * fraction. Each frame the pizza spends part of a 12-second life and falls under capped gravity
 * until a downward probe finds ground, then wobbles. It heals its owner when they come within 1.5
 * units. An exception is reported and the pizza destroyed.
 */
using System;
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// A falling pizza. It drops under gravity until it lands, then wobbles in place until its owner
    /// reaches it for a heal or it spoils.
    public sealed class PizzaPickup : MonoBehaviour
    {
        Player owner;
        float vy, bob, heal;
        bool landed;
        float life = 12f;

        public static void Spawn(Player owner, Vector3 pos, float healPct)
        {
            var pizza = Vfx.Spawn(pos, Kind.Pizza, Color.white, 1.4f, 250).AddComponent<PizzaPickup>();
            pizza.owner = owner;
            pizza.heal = healPct;
            Vfx.Ring(pos, new Color(1f, 0.85f, 0.4f, 0.8f), 3f, 0.4f);
        }

        void Update()
        {
            try { Step(); }
            catch (Exception e)
            {
                Guard.Report("pizza", e);
                Destroy(gameObject);
            }
        }

        void Step()
        {
            float dt = Time.deltaTime;
            life -= dt;
            if (life <= 0f || owner == null) { Destroy(gameObject); return; }

            Vector3 p = transform.position;
            if (!landed)
            {
                // Gravity is 18 per second squared with a cap of 14: at dt 0.02, vy goes 0, -0.36,
                // -0.72 and reaches -14 after about 0.78 s.
                vy = Mathf.Max(vy - 18f * dt, -14f);
                float fall = -vy * dt;
                float free = GameApi.FreeDistance(p, Vector2.down, fall + 0.6f);
                if (free < fall + 0.6f)
                {
                    // The pizza stops 0.6 above the surface. With fall 0.2 and free 0.7 it moves
                    // 0.1 and lands; with free 0.5 the step clamps to 0 and it lands where it is.
                    p.y -= Mathf.Max(0f, free - 0.6f);
                    landed = true;
                    Vfx.Burst(p, Kind.Puff, new Color(1f, 1f, 1f, 0.7f), 4, 3f, 0.4f, 0.8f, 0f);
                }
                else p.y -= fall;

                transform.position = p;
                transform.Rotate(0f, 0f, 90f * dt);
                if (p.y < -45f) Destroy(gameObject);
            }
            else
            {
                bob += dt * 4f;
                transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Sin(bob) * 8f);
            }

            if (!GameApi.IsAlive(owner)) return;
            Vector3 at = owner.transform.position;
            if (((Vector2)(at - transform.position)).magnitude > 1.5f) return;

            // The heal runs only where IsMine holds for the owner; the burst, text, sound and
            // destruction happen regardless.
            if (GameApi.IsMine(owner)) GameApi.HealPct(owner, heal * Synergy.Mult(owner, Theme.Guard));
            Vfx.Burst(at, Kind.Star, new Color(0.5f, 1f, 0.5f), 8, 5f, 0.6f, 0.6f, -2f);
            Fx.Pop(at + Vector3.up * 1.6f, "YUM!", new Color(1f, 0.85f, 0.4f));
            Sfx.PlayAt(Snd.Chime, at, 0.6f, 1.1f);
            Destroy(gameObject);
        }
    }
}
