/*
 * A self-moving projectile that handles its own flight, hit tests, damage and optional reflection
 * off blocks. Each frame, Step ages the bolt, applies gravity and optional homing, and, once
 * groundDelay has passed, raycasts for ground. It then moves the bolt, drops trail particles and
 * sweeps its path against enemies; any ending goes through Finish. Finish plays the impact visuals
 * on every instance, deals damage only where the owner IsMine, runs the callbacks and destroys the
 * object. Spawn is called first, and WithKnock, WithTrail and MakeReflectable chain onto it.
 * BlockHooks hooks each player's Block once, so a block reverses nearby reflectable bolts owned by
 * other teams.
 */
using System;
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

/// A manually flown projectile with custom visuals: optional gravity, homing, ground impact,
/// splash damage and a particle trail.
public sealed class Bolt : MonoBehaviour
{
    /// <summary>
    /// Incremented in Awake and decremented in OnDestroy with a floor of zero, so it counts live
    /// bolts of every owner.
    /// </summary>
    public static int ActiveCount;
    /// <summary>
    /// Bolts join only through MakeReflectable; OnDestroy removes them, and BlockHooks.OnBlock also
    /// drops null entries while it scans.
    /// </summary>
    public static readonly List<Bolt> Reflectables = new List<Bolt>();

    private Player owner;
    private Vector2 vel;
    private float gravity;
    private float life;
    private float damage;
    private float radius;
    /// <summary>
    /// Radius around the finish point that takes damage; zero means only a direct hit does. It also
    /// sizes the impact rings.
    /// </summary>
    private float splash;
    /// <summary>
    /// Seconds of age before ground raycasts begin; a negative value, the Spawn default of -1,
    /// turns ground impact off, so the bolt ends only on an enemy or when its life runs out.
    /// </summary>
    private float groundDelay;
    /// <summary>
    /// Degrees added to the velocity angle when the sprite is rotated to face its travel direction.
    /// </summary>
    private float forward;
    private float age;
    /// <summary>
    /// Turn rate. Each frame the velocity is lerped toward the target by homing*dt, clamped to 1;
    /// for example homing 5 at 60 fps moves about 8% of the way per frame.
    /// </summary>
    private float homing;
    private float trailTimer;
    private Color tint;
    private Color trailTint;
    private float trailSize;
    private Kind trailKind;
    private bool hasTrail;
    private float knock;
    private bool rotate;
    /// <summary>
    /// Set by Finish so that a second Finish, or a Step before Destroy takes effect, does nothing.
    /// </summary>
    private bool done;

    public Player Owner => owner;

    /// When set, damage is dealt to each hit enemy through GameApi.DamagePlayer instead of Combat.Blast.
    public bool Raw;
    /// Heavy bolts use a larger explosion visual on landing.
    public bool Heavy;

    /// <summary>
    /// Creates the visual, attaches a Bolt and copies the settings. Knock, trail, Raw and Heavy
    /// keep their defaults unless set afterwards.
    /// </summary>
    public static Bolt Spawn(Player owner, Vector3 pos, Vector2 vel, float damage, float life, Kind kind, Color tint,
        float size, float gravity = 0f, float radius = 0.9f, float groundDelay = -1f, float splash = 0f,
        float forward = 0f, bool rotate = true, float homing = 0f)
    {
        var go = Vfx.Spawn(pos, kind, tint, size, 280);
        var bolt = go.AddComponent<Bolt>();
        bolt.owner = owner;
        bolt.vel = vel;
        bolt.damage = damage;
        bolt.life = life;
        bolt.tint = tint;
        bolt.gravity = gravity;
        bolt.radius = radius;
        bolt.groundDelay = groundDelay;
        bolt.splash = splash;
        bolt.forward = forward;
        bolt.rotate = rotate;
        bolt.homing = homing;
        return bolt;
    }

    /// <summary>
    /// Returns this so it chains onto Spawn; knock reaches Combat.Blast only on the non-Raw path.
    /// </summary>
    public Bolt WithKnock(float k)
    {
        knock = k;
        return this;
    }

    /// <summary>
    /// Turns on a trail that Step emits every 0.025 s at the bolt's position from before that
    /// frame's move.
    /// </summary>
    public Bolt WithTrail(Kind kind, Color color, float size)
    {
        hasTrail = true;
        trailKind = kind;
        trailTint = color;
        trailSize = size;
        return this;
    }

    // ---- reflect support ----
    public Bolt MakeReflectable()
    {
        // A bolt that never calls this can't be reflected by a block.
        Reflectables.Add(this);
        return this;
    }

    /// Re-direct this bolt to travel back the way it came, now owned by the new owner.
    public void Reflect(Player newOwner)
    {
        // Changing the owner moves the enemy checks and the IsMine damage gate to the blocker.
        owner = newOwner;
        // The bolt heads back along its current direction; gravity and homing keep acting, so the
        // return path need not match the outgoing one.
        vel = -vel;
        // Rewinds age by 2 s, floored at 0, to give the reflected bolt more lifetime; for example
        // age 1.5 of life 3 becomes 0, leaving a full 3 s.
        age = Mathf.Max(0f, age - 2f);
        var sparkle = new Color(0.6f, 0.9f, 1f);
        Vfx.Burst(transform.position, Kind.Star, sparkle, 4, 6f, 0.4f, 0.6f, 0f);
        Vfx.Ring(transform.position, new Color(sparkle.r, sparkle.g, sparkle.b, 0.9f), 2.5f, 0.3f);
    }

    private void Awake() => ActiveCount++;

    private void OnDestroy()
    {
        ActiveCount = Mathf.Max(0, ActiveCount - 1);
        Reflectables.Remove(this);
    }

    private void Update()
    {
        // An exception in Step is reported and the object destroyed without going through Finish,
        // so no damage or callbacks happen.
        try { Step(); }
        catch (Exception e)
        {
            Guard.Report("bolt", e);
            Destroy(gameObject);
        }
    }

    private void Step()
    {
        if (done) return;
        float dt = Time.deltaTime;
        age += dt;
        // Running out of life finishes at the current position with no direct target, so any
        // splash damage still lands there.
        if (age >= life) { Finish(transform.position, null); return; }
        vel.y -= gravity * dt;
        var from = transform.position;
        if (homing > 0f)
        {
            var target = GameApi.NearestEnemy(owner, from);
            if (target != null)
            {
                // The desired velocity keeps the current speed, so homing only turns the bolt.
                var desired = ((Vector2)(target.transform.position - from)).normalized * vel.magnitude;
                vel = Vector2.Lerp(vel, desired, Mathf.Clamp01(homing * dt));
            }
        }
        if (groundDelay >= 0f && age > groundDelay)
        {
            // The ray covers this frame's travel plus a 0.2 margin and starts before the move.
            // Triggers and anything under a Player are ignored, so players are left to the sweep
            // below.
            var hit = Physics2D.Raycast(from, vel.normalized, vel.magnitude * dt + 0.2f);
            if (hit.collider != null && !hit.collider.isTrigger &&
                hit.collider.GetComponentInParent<Player>() == null)
            {
                Finish(hit.point, null);
                return;
            }
        }
        // The ground check and the sweep both use the position from before this move.
        transform.position = from + (Vector3)(vel * dt);
        if (rotate)
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg + forward);
        if (hasTrail)
        {
            trailTimer -= dt;
            if (trailTimer <= 0f)
            {
                trailTimer = 0.025f;
                Vfx.Spawn(from, trailKind, trailTint, trailSize, 270).AddComponent<Particle>().Init(Vector2.zero, 0f, 0.4f, 0f, 0f);
            }
        }
        var players = GameApi.Players();
        var from2 = (Vector2)from;
        var at = (Vector2)transform.position;
        // Combat.Sweep tests the segment from the old to the new position with the hit radius, and
        // the first enemy in player order ends the bolt.
        for (int i = 0; i < players.Length; i++)
        {
            var p = players[i];
            if (!GameApi.IsEnemy(owner, p) || !Combat.Sweep(from2, at, p, radius)) continue;
            Finish(transform.position, p);
            return;
        }
    }

    /// <summary>
    /// Invoked on every Finish, including expiry and ground impact; OnHitPlayer fires only when an
    /// enemy was hit directly.
    /// </summary>
    public System.Action<Vector3> OnFinish;
    public System.Action<Player> OnHitPlayer;

    /// <summary>
    /// Order: visuals on every instance, damage only where the owner is mine, callbacks, then
    /// destroy.
    /// </summary>
    private void Finish(Vector3 point, Player direct)
    {
        if (done) return;
        done = true;
        if (Heavy)
        {
            // A bright core flash, dark smoke, hot sparks, and a two-wave ground ring
            // (orange then near-white).
            Vfx.Burst(point, Kind.Flame, Color.white, 14, 11f, 0.7f, 1.4f, -1f);
            Vfx.Burst(point, Kind.Puff, new Color(0.35f, 0.33f, 0.33f, 0.9f), 10, 6f, 0.9f, 2.2f, 0f);
            Vfx.Burst(point, Kind.Star, new Color(1f, 0.75f, 0.25f), 10, 12f, 0.5f, 0.9f, 8f);
            // Floors keep the rings visible even with no splash; splash 2 gives ring sizes 5.6 and
            // 3.2.
            Vfx.Ring(point, new Color(1f, 0.6f, 0.2f, 0.9f), Mathf.Max(4f, splash * 2.8f), 0.5f);
            Vfx.Ring(point, new Color(1f, 1f, 0.9f, 0.9f), Mathf.Max(2f, splash * 1.6f), 0.25f);
            ShakeFx.Kick(0.45f, 0.45f);
            Sfx.Play(Snd.Boom, 0.9f, 0.9f + UnityEngine.Random.value * 0.2f);
        }
        else
        {
            Vfx.Burst(point, Kind.Star, tint, 6, 7f, 0.4f, 0.7f, 6f);
            Vfx.Burst(point, Kind.Puff, new Color(1f, 1f, 1f, 0.6f), 4, 3f, 0.4f, 1f, 0f);
            if (splash > 0f)
                Vfx.Ring(point, new Color(1f, 0.6f, 0.2f, 0.9f), splash * 2f, 0.35f);
        }
        if (GameApi.IsMine(owner))
        {
            if (Raw)
            {
                // each enemy hit directly or inside the splash radius takes the damage separately
                foreach (var p in GameApi.Players())
                {
                    if (!GameApi.IsEnemy(owner, p)) continue;
                    // Distance to the enemy minus Tuning.BodyRadius, floored at 0, is compared
                    // with splash, so the body's edge counts rather than its centre.
                    bool hit = p == direct || (splash > 0f && Mathf.Max(0f,
                        ((Vector2)p.transform.position - (Vector2)point).magnitude - Tuning.BodyRadius) <= splash);
                    // The bolt's velocity goes in as the hit direction.
                    if (hit) GameApi.DamagePlayer(p, damage * Tuning.RawDamage, vel, owner);
                }
            }
            else if (splash > 0f || direct != null)
            {
                // The 0.01 floor gives a direct hit with zero splash a positive radius; expiry
                // with no splash and no target deals no damage.
                Combat.Blast(owner, point, Mathf.Max(0.01f, splash), damage, knock, 0.5f, direct);
            }
        }
        if (direct != null && OnHitPlayer != null)
        {
            // Each callback is wrapped so that an exception can't stop Destroy from running.
            try { OnHitPlayer(direct); }
            catch (Exception e) { Guard.Report("bolt hit", e); }
        }
        if (OnFinish != null)
        {
            try { OnFinish(point); }
            catch (Exception e) { Guard.Report("bolt finish", e); }
        }
        Destroy(gameObject);
    }
}

/// Blocking reflects nearby reflectable bolts of other teams back the way they came.
internal static class BlockHooks
{
    /// <summary>
    /// Instance IDs of players already handled by Ensure, so repeated Ensure calls never add a
    /// second handler; a player found without a Block is still recorded and not checked again.
    /// </summary>
    private static readonly HashSet<int> Hooked = new HashSet<int>();

    /// <summary>
    /// After Reset, the next Ensure subscribes every current player again.
    /// </summary>
    public static void Reset() => Hooked.Clear();

    public static void Ensure()
    {
        var players = GameApi.Players();
        for (int i = 0; i < players.Length; i++)
        {
            var p = players[i];
            if (p == null || !Hooked.Add(p.GetInstanceID())) continue;
            var block = p.GetComponentInChildren<Block>(true);
            if (block == null) continue;
            // A local copy gives each lambda its own player rather than sharing one variable.
            var captured = p;
            block.BlockAction += _ => OnBlock(captured);
        }
    }

    private static void OnBlock(Player blocker)
    {
        // Scans backwards so RemoveAt doesn't skip the next entry.
        for (int i = Bolt.Reflectables.Count - 1; i >= 0; i--)
        {
            var bolt = Bolt.Reflectables[i];
            // Unity's null comparison also catches bolts that have been destroyed.
            if (bolt == null) { Bolt.Reflectables.RemoveAt(i); continue; }
            if (bolt.Owner == blocker || GameApi.SameTeam(bolt.Owner, blocker)) continue;
            // Only bolts within 5 units of the blocker are reflected.
            if (((Vector2)bolt.transform.position - (Vector2)blocker.transform.position).magnitude > 5f) continue;
            bolt.Reflect(blocker);
        }
    }
}
