/*
 * Card effects in three families plus a rocket modifier: block effects override Cooldown and
 * OnBlock, timed effects override Interval and Fire, and volley effects override Every and OnShot.
 * MmAxe, MmSmoke and MmSpiral are helper MonoBehaviours that live on their own GameObject and
 * destroy themselves from Update once their time, count or owner runs out. Visuals and sounds play
 * wherever the code runs, while damage, knockback and bullet removal are gated by GameApi.IsMine
 * or GameApi.IsOwner. Seeded draws build their seed from ViewId, a per-effect counter and Fight,
 * so the same inputs repeat the same result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MildMayhem.Visuals;
using SelectionEffects;
using UnityEngine.UI;

namespace MildMayhem.Effects
{
    // Weapons

    public sealed class MmAxe : MonoBehaviour
    {
        /// <summary>
        /// hit holds the instance IDs of players already struck on the current leg; it is cleared
        /// when the axe turns, so one enemy can be hit once going out and once coming back.
        /// </summary>
        private Player owner; private Vector2 dir; private float travelled, age; private bool back; private readonly HashSet<int> hit = new HashSet<int>();
        public static void Create(Player owner, Vector2 dir)
        {
            var go = Vfx.Spawn(owner.transform.position + Vector3.up * 0.5f, Kind.Axe, Color.white, 2f, 285);
            var a = go.AddComponent<MmAxe>(); a.owner = owner; a.dir = dir;
            Sfx.Cue("axe_throw", owner.transform.position, 0.5f);
        }
        private void Update()
        {
            // Age caps the axe at 5 seconds on either leg, and a destroyed owner ends it at once.
            age += Time.deltaTime;
            if (owner == null || age > 5f) { Destroy(gameObject); return; }
            transform.Rotate(0, 0, -900f * Time.deltaTime);
            // from is taken before moving so the sweep below covers the whole segment crossed this
            // frame, not only the end point.
            Vector3 from = transform.position;
            if (!back)
            {
                // The outward leg moves at 17 units per second and turns after 9 units, or once
                // the free distance probed ahead is short of this step plus 0.3; at 60 fps dist is
                // about 0.283, so it turns when less than about 0.583 is free.
                float dist = 17f * Time.deltaTime;
                transform.position += (Vector3)(dir * dist);
                travelled += dist;
                if (travelled > 9f || GameApi.FreeDistance(from, dir, dist + 0.4f) < dist + 0.3f) { back = true; hit.Clear(); }
            }
            else
            {
                // The return leg re-aims at the owner's point 0.5 above their position every frame
                // at 19 units per second and ends within 1.1 units of it.
                Vector3 to = owner.transform.position + Vector3.up * 0.5f - transform.position;
                if (to.magnitude < 1.1f) { Destroy(gameObject); return; }
                transform.position += to.normalized * 19f * Time.deltaTime;
            }
            // Hits are only checked on the owner's machine; other machines see the axe fly but
            // apply nothing.
            if (!GameApi.IsMine(owner)) return;
            foreach (Player v in GameApi.Players())
            {
                if (!GameApi.IsEnemy(owner, v) || hit.Contains(v.GetInstanceID())) continue;
                if (!Combat.Sweep(from, transform.position, v, 0.7f)) continue;
                hit.Add(v.GetInstanceID());
                // d is this frame's movement, used both as the damage direction and, normalised,
                // for a knockback of 7.
                Vector2 d = transform.position - from;
                GameApi.DamagePct(v, 14f, d, owner); Net.Knock(v, d.normalized * 7f);
                Vfx.Burst(transform.position, Kind.Star, new Color(0.8f, 0.85f, 1f), 6, 7f, 0.3f, 0.6f);
            }
        }
    }

    public sealed class MmBladestormEffect : MmBlockEffect
    {
        protected override float Cooldown { get { return 5f; } }
        protected override void OnBlock()
        {
            Vector3 at = Owner.transform.position;
            // Scale is capped at 1.6 before scaling the 6f argument, so scale 2 gives 9.6, the
            // same as 1.6; the last argument is a fresh random value from 0 to 36 on each block.
            Mm.Ring(Owner, at, 10, 13f, 6f * Mathf.Min(Scale, 1.6f), Kind.Crescent, new Color(0.8f, 0.9f, 1f), 1.2f, 0.8f, UnityEngine.Random.value * 36f);
            Vfx.Ring(at, new Color(0.8f, 0.9f, 1f, 0.9f), 5f, 0.3f);
            Sfx.Cue("bladestorm", at, 0.55f);
        }
    }

    public sealed class MmTeslaCoilEffect : MmBlockEffect
    {
        protected override float Cooldown { get { return 5f; } }
        protected override void OnBlock()
        {
            Vector3 from = Owner.transform.position + Vector3.up * 0.6f;
            List<Player> enemies = new List<Player>();
            // Enemies are gathered within 12 units of the point 0.6 above the owner, measured in
            // 2D, then sorted nearest first so the zaps go to at most the three closest.
            foreach (Player v in GameApi.Players()) if (GameApi.IsEnemy(Owner, v) && Vector2.Distance(v.transform.position, from) < 12f) enemies.Add(v);
            enemies.Sort((a, b) => Vector2.Distance(a.transform.position, from).CompareTo(Vector2.Distance(b.transform.position, from)));
            int zaps = Mathf.Min(enemies.Count, 3);
            for (int i = 0; i < zaps; i++)
            {
                ChainZapEffect.Zap(from, enemies[i].transform.position);
                // Every machine draws the zap, but damage of 9 times the Sky synergy multiplier is
                // only applied where IsOwner(Data) holds.
                if (GameApi.IsOwner(Data)) GameApi.DamagePct(enemies[i], 9f * Synergy.Mult(Owner, Theme.Sky), enemies[i].transform.position - from, Owner);
            }
            Vfx.Ring(from, new Color(0.6f, 0.85f, 1f, 0.9f), 4f, 0.3f);
            Sfx.Cue("tesla_coil", from, 0.55f);
        }
    }

    public sealed class MmBlackMagnetEffect : MmBlockEffect
    {
        protected override float Cooldown { get { return 6f; } }
        protected override void OnBlock()
        {
            Vector3 at = Owner.transform.position;
            Vfx.Ring(at, new Color(0.7f, 0.5f, 1f, 0.9f), 20f, 0.5f);
            Vfx.Ring(at, new Color(0.7f, 0.5f, 1f, 0.6f), 10f, 0.35f);
            Vfx.Burst(at + Vector3.up * 0.5f, Kind.Star, new Color(0.8f, 0.6f, 1f), 10, 3f, 0.5f, 0.6f);
            Sfx.Cue("black_magnet", at, 0.55f);
            // Rings, burst and sound play everywhere; the pull itself only runs on the owner's
            // machine.
            if (!GameApi.IsMine(Owner)) return;
            foreach (Player v in GameApi.Players())
            {
                if (!GameApi.IsEnemy(Owner, v)) continue;
                // d points from the enemy to the block point, so a knock of 22 along it pulls
                // enemies within 10 units inward, while the damage direction -d points away.
                Vector2 d = at - v.transform.position;
                if (d.magnitude > 10f) continue;
                Net.Knock(v, d.normalized * 22f);
                GameApi.DamagePct(v, 4f, -d, Owner);
            }
        }
    }

    public sealed class MmSmokeScreenEffect : MmBlockEffect
    {
        protected override float Cooldown { get { return 8f; } }
        /// <summary>
        /// The pipeline is handed over so the smoke can tell the owner's own bullets from others.
        /// </summary>
        protected override void OnBlock() { MmSmoke.Create(Owner, Owner.transform.position, PipelineOf); }
    }

    public sealed class MmSmoke : MonoBehaviour
    {
        private const float Radius = 5f;
        private const float Life = 4.5f;
        private Player owner; private ShotPipeline pipe;
        private float age, puff, tick;

        public static void Create(Player owner, Vector3 pos, ShotPipeline pipe)
        {
            // The smoke sits on a bare GameObject at the block point; it does not follow the
            // owner.
            MmSmoke smoke = new GameObject("mm_smoke") { transform = { position = pos } }.AddComponent<MmSmoke>();
            smoke.owner = owner; smoke.pipe = pipe;
            Vfx.Ring(pos, new Color(0.7f, 0.7f, 0.75f, 0.8f), Radius * 2f, 0.4f);
            Fx.Pop(pos + Vector3.up * 1.6f, "SMOKE", new Color(0.8f, 0.8f, 0.85f));
            Sfx.Cue("smoke_screen", pos, 0.5f);
        }

        private void Update()
        {
            age += Time.deltaTime;
            // The cloud lasts 4.5 seconds and vanishes early if the owner is destroyed.
            if (age > Life || owner == null) { Destroy(gameObject); return; }
            puff -= Time.deltaTime;
            // A puff spawns every 0.08 seconds at a random point within 0.8 × Radius, 4 units, of
            // the centre, skipped entirely while Vfx.Off is set.
            if (puff <= 0f && !Vfx.Off)
            {
                puff = 0.08f;
                Vector2 o = UnityEngine.Random.insideUnitCircle * Radius * 0.8f;
                Vfx.Burst(transform.position + (Vector3)o, Kind.Puff, new Color(0.62f, 0.62f, 0.68f, 0.55f), 1, 0.6f, 1.2f, 2.2f, 0.4f);
            }
            tick -= Time.deltaTime;
            // Bullet scans run every 0.05 seconds and only on the owner's machine.
            if (tick > 0f || !GameApi.IsMine(owner)) return;
            tick = 0.05f;
            foreach (ProjectileHit b in GameApi.Bullets())
            {
                // Null entries and bullets counted as friendly to the owner and pipeline are left
                // alone; any other bullet within Radius, in 2D, is removed.
                if (b == null || GameApi.IsFriendlyBullet(b, owner, pipe)) continue;
                if (((Vector2)(b.transform.position - transform.position)).magnitude > Radius) continue;
                Vfx.Burst(b.transform.position, Kind.Puff, new Color(0.7f, 0.7f, 0.75f, 0.6f), 2, 2f, 0.3f, 0.8f);
                GameApi.RemoveBullet(b);
            }
        }
    }

    public sealed class MmQuickDrawEffect : MmBlockEffect
    {
        protected override float Cooldown { get { return 4f; } }
        protected override void OnBlock()
        {
            // Ammo is set to its maximum on every block.
            GameApi.SetAmmo(Ammo, Ammo.maxAmmo);
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "RELOADED", new Color(1f, 0.9f, 0.4f));
            Vfx.Burst(Owner.transform.position, Kind.Star, new Color(1f, 0.9f, 0.4f), 8, 6f, 0.4f, 0.6f);
            Sfx.Cue("quick_draw", Owner.transform.position, 0.5f);
        }
    }

    // Hazards

    public sealed class MmHailstormEffect : MmTimedEffect
    {
        private int wave;
        protected override float Interval { get { return 9f; } }
        protected override void Fire()
        {
            // wave is incremented first, so the first fire uses wave 1; with ViewId 3 and Fight 2
            // the seed is 3·2113 + 541 + 2·19 = 6918.
            MeteorFx.Launch(Owner, 16, GameApi.ViewId(Data) * 2113 + ++wave * 541 + Fight * 19, 1);
        }
    }

    public sealed class MmSunBeamEffect : MmTimedEffect
    {
        protected override float Interval { get { return 10f; } }
        protected override void Fire() { StrikeFx.Launch(Owner, GameApi.NearestEnemy(Owner, Owner.transform.position), StrikeFx.Mode.Sun); }
    }

    public sealed class MmAnvilDropEffect : MmTimedEffect
    {
        protected override float Interval { get { return 12f; } }
        protected override void Fire() { StrikeFx.Launch(Owner, GameApi.NearestEnemy(Owner, Owner.transform.position), StrikeFx.Mode.Anvil); }
    }

    public sealed class MmAirStrikeEffect : MmTimedEffect
    {
        private int wave;
        protected override float Interval { get { return 12f; } }
        protected override void Fire()
        {
            // The seed mixes ViewId, the pre-incremented wave and Fight, so each wave in each
            // fight gets a different line.
            MeteorFx.LaunchLine(Owner, GameApi.NearestEnemy(Owner, Owner.transform.position), GameApi.ViewId(Data) * 977 + ++wave * 331 + Fight, 6);
        }
    }

    public sealed class MmToxicRainEffect : MmTimedEffect
    {
        private int wave;
        protected override float Interval { get { return 11f; } }
        protected override void Fire() { MeteorFx.Launch(Owner, 12, GameApi.ViewId(Data) * 1213 + ++wave * 727 + Fight * 7, 3); }
    }

    // Summon

    public sealed class MmSentryGunEffect : MmTimedEffect
    {
        protected override float Interval { get { return 12f; } }
        /// <summary>
        /// The sentry is placed 0.3 above the owner's current position.
        /// </summary>
        protected override void Fire() { CardActions.Send(CardActions.Sentry, Owner, null, Owner.transform.position.x, Owner.transform.position.y + 0.3f); }
    }

    public sealed class MmFireOrbitEffect : MmTimedEffect
    {
        protected override float Interval { get { return 11f; } }
        protected override void Fire() { CardActions.Send(CardActions.Orbit, Owner, null); }
    }

    public sealed class MmVampireBatEffect : MmTimedEffect
    {
        protected override float Interval { get { return 8f; } }
        protected override void Fire() { CardActions.Send(CardActions.Bat, Owner, null); }
    }

    public sealed class MmMedicDropEffect : MmTimedEffect
    {
        private int drops;
        protected override float Interval { get { return 12f; } }
        protected override void Fire()
        {
            Rect v = GameApi.ViewRect();
            // drops is pre-incremented, so each crate gets its own seed within a fight.
            System.Random r = Rand.Make(GameApi.ViewId(Data) * 4057 + ++drops * 313 + Fight * 11);
            // x is picked uniformly across the view inset by 3 units on each side; a view from -20
            // to 20 and a draw of 0.5 give x = 0, and the crate starts 1 unit above the top edge.
            float x = Mathf.Lerp(v.xMin + 3f, v.xMax - 3f, (float)r.NextDouble());
            CardActions.Send(CardActions.Crate, Owner, null, x, v.yMax + 1f, 25f * Mathf.Min(Scale, 1.6f));
        }
    }

    // Time

    public sealed class MmPocketWatchEffect : MmTimedEffect
    {
        protected override float Interval { get { return 6f; } }
        protected override void Fire()
        {
            // Every 6 seconds the block cooldown is reset.
            GameApi.ResetBlockCooldown(Block);
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "BLOCK READY", new Color(0.9f, 0.9f, 1f));
            Sfx.Cue("pocket_watch", Owner.transform.position, 0.45f);
        }
    }

    public sealed class MmFreddyEffect : MmTimedEffect
    {
        protected override float Interval { get { return 14f; } }
        protected override void Fire()
        {
            Player t = GameApi.NearestEnemy(Owner, Owner.transform.position);
            // The action is skipped when there is no nearest enemy; scale is capped at 1.5.
            if (t != null) CardActions.Send(CardActions.Freddy, Owner, t, Mathf.Min(Scale, 1.5f));
        }
    }

    public sealed class MmJustMonikaEffect : MmTimedEffect
    {
        protected override float Interval { get { return 10f; } }
        protected override void Fire() { CardActions.Send(CardActions.Monika, Owner, null); }
    }

    // Shooting

    public sealed class MmTripleTapEffect : MmVolleyEffect
    {
        protected override int Every { get { return 3; } }
        protected override void OnShot()
        {
            // Scale is capped at 1.6 before scaling the 8f argument, as in the other effects here.
            Mm.Fan(Owner, Pipeline.Muzzle, Pipeline.Aim, 2, 18f, 20f, 8f * Mathf.Min(Scale, 1.6f), Kind.Bolt, new Color(0.6f, 0.95f, 1f), 0.9f, 1.4f);
            Vfx.Burst(Pipeline.Muzzle, Kind.Star, new Color(0.6f, 0.95f, 1f), 4, 6f, 0.25f, 0.5f);
            Vfx.Ring(Pipeline.Muzzle, new Color(0.6f, 0.95f, 1f, 0.8f), 2f, 0.2f);
            Sfx.Cue("triple_tap", Pipeline.Muzzle, 0.45f);
        }
    }

    public sealed class MmSpiralBurstEffect : MmVolleyEffect
    {
        protected override int Every { get { return 6; } }
        protected override void OnShot() { MmSpiral.Create(Owner, Pipeline.Muzzle, Pipeline.Aim); }
    }

    public sealed class MmSpiral : MonoBehaviour
    {
        /// <summary>
        /// left counts down the 14 bolts still to fire; next is the time until the next one,
        /// starting at 0 so the first bolt fires on the first frame.
        /// </summary>
        private Player owner; private Vector3 origin; private Vector2 dir; private int left = 14; private float next;
        public static void Create(Player owner, Vector3 origin, Vector2 dir)
        {
            MmSpiral s = new GameObject("mm_spiral").AddComponent<MmSpiral>();
            s.owner = owner; s.origin = origin; s.dir = dir;
            Sfx.Cue("spiral_burst", origin, 0.5f);
        }
        private void Update()
        {
            // The spiral ends when the owner is gone or, one frame after the last bolt, when left
            // has reached 0.
            if (owner == null || left <= 0) { Destroy(gameObject); return; }
            next -= Time.deltaTime;
            if (next > 0f) return;
            // Bolts leave every 0.04 seconds from the origin captured at creation, so the burst
            // stays put if the owner moves.
            next = 0.04f; left--;
            // left is already decremented here, so the rotation steps down from 13 × 26 = 338 to
            // 0, and the hue from 13/14 to 0.
            Vector2 d = Mm.Rot(dir, left * 26f);
            Bolt.Spawn(owner, origin, d * 15f, 4f, 1.1f, Kind.Star, Color.HSVToRGB(left / 14f, 0.5f, 1f), 0.9f, 0f, 0.85f, -1f, 0f, 0f, true, 0f);
        }
    }

    public sealed class MmClusterShotEffect : MmVolleyEffect
    {
        protected override int Every { get { return 4; } }
        protected override void OnShot()
        {
            // Only the volley's last bullet is used, and nothing happens when there is none.
            if (Pipeline.LastBullet == null) return;
            Player me = Owner;
            // me captures the owner at fire time, so the burst still has an owner when the bullet
            // ends.
            MmBulletEnd.Attach(Pipeline.LastBullet, (p, d) =>
            {
                Mm.Ring(me, p, 5, 11f, 5f, Kind.Dot, new Color(1f, 0.8f, 0.4f), 1.1f, 0.7f, UnityEngine.Random.value * 72f);
                Vfx.Ring(p, new Color(1f, 0.8f, 0.4f, 0.8f), 3f, 0.2f);
                Sfx.Cue("cluster_shot", p, 0.4f);
            }, () => BattleActive && !Dead);
            Vfx.Skin(Pipeline.LastBullet, Kind.Star, new Color(1f, 0.85f, 0.4f), 1.4f, 300f, 0f, Kind.Dot, null, 0.4f,
                Kind.Star, null, 4, true, false);
        }
    }

    public sealed class MmShrapnelEffect : MmVolleyEffect
    {
        protected override int Every { get { return 1; } }
        protected override void OnShot()
        {
            if (Pipeline.LastBullet == null) return;
            Player me = Owner;
            MmBulletEnd.Attach(Pipeline.LastBullet, (p, d) =>
            {
                // The fan points along -d, opposite to the direction passed in with the bullet's
                // end.
                Mm.Fan(me, p, -d, 4, 100f, 12f, 4f, Kind.Dot, new Color(0.9f, 0.9f, 0.95f), 0.8f, 0.6f);
                Vfx.Burst(p, Kind.Star, new Color(0.9f, 0.9f, 1f), 4, 6f, 0.3f, 0.5f);
                // Pitch is randomised between 0.9 and 1.2 so repeated hits don't sound identical.
                Sfx.Cue("shrapnel", p, 0.3f, 0.9f + 0.3f * UnityEngine.Random.value);
            }, () => BattleActive && !Dead);
        }
    }

    public sealed class MmRocketLauncherEffect : MayhemEffect
    {
        /// <summary>
        /// Begin subscribes Mod to every shot; End unsubscribes only while Pipeline still exists.
        /// </summary>
        protected override void Begin() { Pipeline.Modify += Mod; }
        protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }

        private void Mod(ShotContext c)
        {
            Vfx.Skin(c.Bullet, Kind.Rocket, Color.white, 1.6f, 0f, 0f,
                Kind.Flame, new Color(1f, 0.7f, 0.3f, 0.9f), 0.7f, Kind.Puff, new Color(0.6f, 0.6f, 0.6f, 0.5f), 0, true, true);
            // Scale is read when fired. The damage multiplier is this volley's, the one the whole
            // Modify chain gives this bullet, clamped as the bullet's damage is. It and the
            // Explosive synergy are read at impact.
            Player me = Owner; float power = Mathf.Min(Scale, 1.6f);
            MmBulletEnd.Attach(c.Bullet, (p, d) =>
            {
                float a = Synergy.Mult(me, Theme.Explosive);
                Vfx.Explosion(p, 2.7f);
                Sfx.Cue("rocket_launcher", p, 0.7f);
                // With a synergy of 1, power 1.6 and DamageMult 2 this gives a radius of 3.2 and
                // damage 14 · 1.6 · 2 = 44.8, if 2 is within MaxDamageMult; a synergy of 4 doubles
                // the radius to 6.4.
                Combat.Blast(me, p, 3.2f * Mathf.Sqrt(a), 14f * a * power * Mathf.Clamp(c.DamageMult, 0.1f, ShotPipeline.MaxDamageMult), 15f, 0.55f);
            }, () => BattleActive && !Dead);
            // The launch sound plays once per volley, at higher pitch, while each bullet still
            // gets its own impact sound.
            if (c.FirstInVolley) Sfx.Cue("rocket_launcher", Pipeline.Muzzle, 0.35f, 1.5f);
        }
    }
}
