/*
 * On block, if an enemy exists and the 10-second cooldown has passed, opens a pair of portals that
 * lasts 7 seconds. Tick then teleports the owner between them and replaces enemy projectiles
 * within 1.4 units of either with a bolt from the other portal. visA doubles as the open flag.
 * Close destroys both visuals and clears the used set; it runs on reopen, expiry, death, round
 * reset, battle end and End.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// Block to open two portals: one by you, one by your nearest enemy. Walk through to hop from one to
    /// the other. Any enemy shot that enters either portal is sent out the other as a raw bullet aimed at
    /// the nearest enemy.
    public sealed class PortalGunEffect : MayhemEffect
    {
        const float Cooldown = 10f;
        const float Duration = 7f;
        const float Radius = 1.4f;
        static readonly Color Green = new Color(0.4f, 1f, 0.45f);

        Action<BlockTrigger.BlockTriggerType> handler;
        float ready, until, hopReady;
        Vector3 a, b;
        GameObject visA, visB;
        /// <summary>
        /// Instance ids of projectiles already sent through while these portals are open, so none
        /// is redirected twice.
        /// </summary>
        readonly HashSet<int> used = new HashSet<int>();

        protected override void Begin()
        {
            handler = t => Open();
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            Close();
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        protected override void OnRoundReset() { Close(); ready = 0f; }
        protected override void OnBattleEnd() => Close();

        void Open()
        {
            if (Dead || Time.time < ready) return;
            Player foe = GameApi.NearestEnemy(Owner, Owner.transform.position);
            if (foe == null) return;

            // Closing first lets a new pair replace the old one. The cooldown is charged only once
            // a foe is found, so a block with no enemy costs nothing.
            Close();
            ready = Time.time + Cooldown;
            until = Time.time + Duration;

            Vector3 me = Owner.transform.position, them = foe.transform.position;
            Vector2 aim = Data.aimDirection;
            if (aim.sqrMagnitude < 0.01f) aim = Vector2.right;
            aim.Normalize();

            a = me + (Vector3)(aim * 3f);
            Vector3 away = me - them; away.z = 0f;
            // b sits 3.5 units from the foe on the side facing the owner: owner at (0,0) and foe
            // at (10,0) give away (-1,0) and b at (6.5,0).
            b = them + away.normalized * 3.5f;

            visA = Make(a); visB = Make(b);
            Fx.Pop(me + Vector3.up * 1.6f, "*burp*", Green);
        }

        GameObject Make(Vector3 pos)
        {
            var o = Vfx.Spawn(pos, Kind.Portal, Color.white, 3.2f, 240);
            o.AddComponent<SkinFx>().Spin = 160f;
            Vfx.Ring(pos, Green, 4f, 0.4f);
            return o;
        }

        void Close()
        {
            if (visA != null) UnityEngine.Object.Destroy(visA);
            if (visB != null) UnityEngine.Object.Destroy(visB);
            visA = null; visB = null;
            used.Clear();
        }

        protected override void Tick()
        {
            // visA is null whenever no portals are open, so this is the idle exit.
            if (visA == null) return;
            if (Dead || Time.time >= until) { Close(); return; }

            Hop();
            Redirect();
        }

        /// Step into a portal and come out the other side.
        void Hop()
        {
            if (!GameApi.IsOwner(Data) || Time.time < hopReady) return;
            Vector3 p = Owner.transform.position;
            Vector3? dest = null;
            // Squared distances are compared; being within 1.4 units of a portal's centre counts
            // as inside it.
            if ((p - a).sqrMagnitude < Radius * Radius) dest = b;
            else if ((p - b).sqrMagnitude < Radius * Radius) dest = a;
            if (dest == null) return;

            // The owner arrives at the centre of the other portal, inside its radius; the
            // one-second wait keeps the next Tick from sending them straight back.
            hopReady = Time.time + 1f;
            Vfx.Burst(p, Kind.Star, Green, 6, 6f, 0.4f, 0.6f, 0f);
            GameApi.Teleport(Owner, dest.Value);
            Vfx.Burst(dest.Value, Kind.Star, Green, 6, 6f, 0.4f, 0.6f, 0f);
        }

        /// Send any enemy shot that enters a portal back out the other one.
        void Redirect()
        {
            var all = UnityEngine.Object.FindObjectsOfType<ProjectileHit>();
            float r2 = Radius * Radius;
            for (int i = 0; i < all.Length; i++)
            {
                var hit = all[i];
                if (hit == null) continue;
                int id = hit.gameObject.GetInstanceID();
                if (used.Contains(id)) continue;

                Vector3 pos = hit.transform.position;
                bool inA = (pos - a).sqrMagnitude <= r2, inB = (pos - b).sqrMagnitude <= r2;
                if (!inA && !inB) continue;

                // Leave our own shots alone.
                if (GameApi.HasBulletOwner)
                {
                    var shooter = GameApi.BulletOwner(hit);
                    // When shooter lookup is available, a projectile whose shooter is unknown is
                    // also left alone.
                    if (shooter == null) continue;
                    if (GameApi.SameTeam(Owner, shooter)) continue;
                }
                else if (Pipeline.IsOurs(hit.gameObject)) continue;

                used.Add(id);
                Vector3 outP = inA ? b : a, inP = inA ? a : b;
                // The bolt keeps the incoming hit's damage but held within 5 to 40: 55 becomes 40,
                // and 2 becomes 5.
                float dmg = Mathf.Clamp(hit.damage, 5f, 40f);
                GameApi.RemoveBullet(hit);

                var foe = GameApi.NearestEnemy(Owner, outP);
                // Aims at the enemy nearest the exit portal; with none, the shot follows the line
                // from entry to exit.
                Vector2 dir = foe != null ? (Vector2)(foe.transform.position - outP) : (Vector2)(outP - inP);
                if (dir.sqrMagnitude < 0.01f) dir = Vector2.right;

                var shot = Bolt.Spawn(Owner, outP, dir.normalized * 18f, dmg, 2f, Kind.Bolt, Green, 1.3f);
                shot.Raw = true;
                Vfx.Ring(inP, Green, 3f, 0.3f);
                Vfx.Ring(outP, Green, 3f, 0.3f);
            }
        }
    }
}
