/*
 * Turns a rubber duck into a bouncing physics body that damages and knocks enemies. Spawn builds
 * the rigidbody and collider and stops it colliding with the owner and with every
 * NetworkPhysicsObject found at spawn time. Every instance counts down the 9 s lifetime and
 * removes the duck early if it falls below y -45. Only the owner's instance checks for enemies
 * within 1.55 units. lastHit limits each enemy to one bonk per 0.7 s, and each bonk deals damage
 * and knocks the enemy along the duck's travel direction.
 */
using System;
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

/// A rubber duck that becomes a real physics body: it bounces around the level
/// and knocks enemies around for a few seconds.
public sealed class DuckBody : MonoBehaviour
{
    private Player owner;
    private Rigidbody2D rb;
    private float life = 9f;
    /// <summary>
    /// Maps a player's instance ID to the Time.time of that player's last bonk.
    /// </summary>
    private readonly Dictionary<int, float> lastHit = new Dictionary<int, float>();

    public static void Spawn(Player owner, Vector3 pos, Vector2 vel)
    {
        var go = Vfx.Spawn(pos, Kind.Duck, Color.white, 1.2f, 250);
        var rb = go.AddComponent<Rigidbody2D>();
        rb.gravityScale = 0.35f;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        rb.velocity = vel;
        // Random starting spin within ±200 degrees per second.
        rb.angularVelocity = (UnityEngine.Random.value - 0.5f) * 400f;
        var col = go.AddComponent<CircleCollider2D>();
        col.radius = 0.55f;
        col.sharedMaterial = new PhysicsMaterial2D { bounciness = 0.6f, friction = 0.1f };
        if (owner != null)
            foreach (var c in owner.GetComponentsInChildren<Collider2D>())
                Physics2D.IgnoreCollision(col, c);
        // Only objects that exist at spawn are ignored; ones created later can still collide.
        foreach (var npo in UnityEngine.Object.FindObjectsOfType<NetworkPhysicsObject>())
            foreach (var c in npo.GetComponentsInChildren<Collider2D>())
                Physics2D.IgnoreCollision(col, c);
        var d = go.AddComponent<DuckBody>();
        d.owner = owner;
        d.rb = rb;
    }

    private void Update()
    {
        life -= Time.deltaTime;
        // Runs before the ownership check, so the duck disappears on every instance.
        if (life <= 0f || transform.position.y < -45f) { Poof(); return; }
        if (!GameApi.IsMine(owner)) return;
        try
        {
            foreach (var p in GameApi.Players())
            {
                if (!GameApi.IsEnemy(owner, p)) continue;
                if (((Vector2)(p.transform.position - transform.position)).magnitude > 1.55f) continue;
                float now = Time.time;
                // For example an enemy hit at 3.0 s is skipped until 3.7 s.
                if (lastHit.TryGetValue(p.GetInstanceID(), out float t) && now - t < 0.7f) continue;
                lastHit[p.GetInstanceID()] = now;
                Bonk(p);
            }
        }
        catch (Exception e) { Guard.Report("duck", e); }
    }

    private void Bonk(Player p)
    {
        var away = ((Vector2)p.transform.position - (Vector2)transform.position);
        GameApi.DamagePct(p, 8f, away, owner);
        // sqrMagnitude above 4 means speed above 2; a slower duck pushes straight away from itself
        // instead.
        var dir = (rb != null && rb.velocity.sqrMagnitude > 4f) ? rb.velocity.normalized : away.normalized;
        // Adds a slight upward bias before normalizing, then scales the knock to 75.
        Net.Knock(p, (dir + Vector2.up * 0.1f).normalized * 75f, owner);
        Vfx.Burst(transform.position, Kind.Star, new Color(1f, 0.9f, 0.3f), 5, 6f, 0.4f, 0.6f, 4f);
        Sfx.Cue("rubber_duck_rampage", transform.position, 0.5f, 0.9f + UnityEngine.Random.value * 0.4f);
        // Shows the popup on about 40% of bonks.
        if (UnityEngine.Random.value < 0.4f)
            Fx.Pop(transform.position + Vector3.up * 0.8f, "QUACK!", new Color(1f, 0.9f, 0.3f));
    }

    private void OnCollisionEnter2D(Collision2D c)
    {
        // Only impacts with relative speed above 8 play the bounce sound.
        if (c.relativeVelocity.magnitude > 8f)
            Sfx.PlayAt(Snd.Boing, transform.position, 0.12f, 1.4f + UnityEngine.Random.value * 0.5f);
    }

    private void Poof()
    {
        Vfx.Burst(transform.position, Kind.Puff, new Color(1f, 1f, 0.8f, 0.8f), 6, 3f, 0.5f, 1f, 0f);
        Destroy(gameObject);
    }
}
