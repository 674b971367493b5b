/*
 * A placed mine that arms after 0.8 s and disappears after 20 s. Once armed, it flashes and
 * explodes when any enemy of its owner comes within 2.3 units. Remove and Boom both set done so no
 * further Update runs before Destroy takes effect, and any exception reports and removes the mine.
 */
using System;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MineFx : MonoBehaviour
{
    private const float ArmTime = 0.8f;
    private const float Life = 20f;
    private const float Trigger = 2.3f;

    private Player owner;
    private float age;
    private bool done;
    private SpriteRenderer sr;

    public static MineFx Create(Player owner, Vector3 pos)
    {
        var go = Vfx.Spawn(pos, Kind.Spike, Color.white, 1.2f, 270);
        var mfx = go.AddComponent<MineFx>();
        mfx.owner = owner;
        mfx.sr = go.GetComponent<SpriteRenderer>();
        Sfx.Cue("mine_layer", pos, 0.5f);
        return mfx;
    }

    public void Remove()
    {
        done = true;
        Destroy(gameObject);
    }

    private void Update()
    {
        if (done) return;
        try
        {
            age += Time.deltaTime;
            bool armed = age >= ArmTime;
            if (sr != null)
            {
                // Once armed, green and blue pulse between 0.1 and 1 while red stays at 1, so the
                // mine flashes red.
                float glow = armed ? 0.55f + 0.45f * Mathf.Sin(Time.time * 9f) : 1f;
                sr.color = armed ? new Color(1f, glow, glow, 1f) : Color.white;
            }
            if (age > Life) { Remove(); return; }
            // A mine with no owner never triggers but still expires.
            if (!armed || owner == null) return;
            foreach (var p in GameApi.Players())
            {
                if (GameApi.IsEnemy(owner, p) &&
                    ((Vector2)(p.transform.position - transform.position)).magnitude <= Trigger)
                {
                    Boom();
                    return;
                }
            }
        }
        catch (Exception e) { Guard.Report("mine", e); Remove(); }
    }

    private void Boom()
    {
        done = true;
        var pos = transform.position;
        float mult = Synergy.Mult(owner, Theme.Explosive);
        Vfx.Explosion(pos, 3.2f, 1f, true);
        Fx.Pop(pos + Vector3.up * 1.6f, "CLICK... BOOM", new Color(1f, 0.7f, 0.3f));
        // Radius grows with the square root of the multiplier and damage grows linearly. For
        // example, mult = 4 gives radius 6.8 and damage 96.
        Combat.Blast(owner, pos, 3.4f * Mathf.Sqrt(mult), 24f * mult, 10f, 0.6f, null);
        Destroy(gameObject);
    }
}
