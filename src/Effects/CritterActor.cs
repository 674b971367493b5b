using UnityEngine;

namespace MildMayhem.Effects;

/// <summary>
/// This is a summoned helper that follows the nearest enemy and shoots for 10 seconds. It removes
/// itself if the owner is lost or dies.
/// </summary>
public sealed class CritterActor : MonoBehaviour
{
    private const float Lifetime = 10f;
    private static readonly Color[] Tints =
    {
        new (1f, .55f, .25f), new (.45f, .7f, 1f), new (1f, .9f, .3f), new (.5f, .9f, .45f),
    };
    private static readonly float[] Intervals = { .7f, 1.1f, .55f, 1.2f };

    private Player? owner;
    private CharacterData? ownerData;
    private int type;
    private Player? target;
    private System.Random rng = null!;
    private float age, retarget, fire, bob;
    private bool gone;

    public static CritterActor Create(Player owner, CharacterData? data, Vector3 pos, int type)
    {
        // The type indexes Tints and Intervals and picks the Shoot branch, so it must stay within
        // 0..3.
        type = Mathf.Clamp(type, 0, 3);
        var o = pos + Vector3.up * .8f;
        var go = Visuals.Vfx.Spawn(o, Visuals.Kind.Critter, Tints[type], 1.5f, 258);
        var c = go.AddComponent<CritterActor>();
        c.owner = owner;
        c.ownerData = data;
        c.type = type;
        // The rng is seeded from the view id and type, so the same critter draws the same spread
        // jitter on every client.
        c.rng = Rand.Make(GameApi.ViewId(data) * 701 + type * 53 + 3);
        // The first shot comes half a second after spawning.
        c.fire = .5f;
        Visuals.Vfx.Burst(o, Visuals.Kind.Star, Color.white, 8, 8, .5f, .7f);
        Visuals.Vfx.Burst(o, Visuals.Kind.Puff, Tints[type], 6, 4, .5f, 1.2f);
        Visuals.Vfx.Ring(o, Tints[type], 4f, .4f);
        Fx.Pop(o + Vector3.up * 1.2f, "GO!", Tints[type]);
        return c;
    }

    private void Update()
    {
        if (gone) return;
        // Any exception removes the critter instead of failing again every frame.
        try { Step(); } catch (System.Exception e) { Guard.Report("critter", e); Dismiss(false); }
    }

    private void Step()
    {
        if (owner == null || ownerData == null) { Dismiss(false); return; }
        var dt = Time.deltaTime;
        age += dt;
        if (age >= Lifetime || ownerData.dead) { Dismiss(true); return; }

        retarget -= dt;
        if (retarget <= 0f)
        {
            // The nearest enemy is looked up every 0.3 s, not every frame.
            retarget = .3f;
            target = GameApi.NearestEnemy(owner, transform.position);
        }

        var cur = transform.position;
        Vector3 goal;
        if (target != null)
        {
            // The critter holds 5 units to whichever side of the target it is already on, and 1
            // above, so it never crosses through it.
            var side = cur.x >= target.transform.position.x ? 1f : -1f;
            goal = target.transform.position + new Vector3(side * 5f, 1f, 0f);
        }
        else
        {
            // With no target, it hovers just behind and above the owner.
            goal = owner.transform.position + new Vector3(-1.8f, 1f, 0f);
        }
        bob += dt * 7f;
        goal.y += Mathf.Sin(bob) * .3f;
        // This is frame-rate independent easing. At 60 fps each frame closes about 5% of the gap.
        transform.position = Vector3.Lerp(cur, goal, 1f - Mathf.Exp(-3f * dt));

        fire -= dt;
        if (target != null && fire <= 0f)
        {
            fire = Intervals[type];
            // The shot leaves from the position before this frame's move.
            Shoot(cur);
        }
    }

    private void Shoot(Vector3 pos)
    {
        // Step calls this only when target is non-null.
        Vector2 aim = target!.transform.position - pos;
        if (aim.sqrMagnitude < .01f) return;
        aim.Normalize();
        var tint = Tints[type];
        switch (type)
        {
            case 0:
                Bolt.Spawn(owner!, pos, aim * 15f, 5f, 1.6f, Visuals.Kind.Flame, Color.white, 1f, 0f, .9f, -1f, 0f, 90f, true, 0f);
                break;
            case 1:
                Bolt.Spawn(owner!, pos, aim * 11f, 8f, 2.2f, Visuals.Kind.Dot, tint, 1.5f, 0f, 1f, -1f, 0f, 0f, false, 0f);
                break;
            case 2:
                Bolt.Spawn(owner!, pos, aim * 30f, 6f, 1.2f, Visuals.Kind.Bolt, tint, 1.1f, 0f, .9f, -1f, 0f, 0f, true, 0f);
                break;
            default:
                for (var i = -1; i <= 1; i++)
                {
                    // Three shots go out 12 degrees apart, each with up to ±0.025 rad of jitter.
                    var ang = i * 12f * Mathf.Deg2Rad + ((float)rng.NextDouble() - .5f) * .05f;
                    var cs = Mathf.Cos(ang);
                    var sn = Mathf.Sin(ang);
                    var d = new Vector2(aim.x * cs - aim.y * sn, aim.x * sn + aim.y * cs);
                    Bolt.Spawn(owner!, pos, d * 14f, 3f, 1.6f, Visuals.Kind.Drop, tint, .7f, 0f, .8f, -1f, 0f, 90f, true, 0f);
                }
                break;
        }
        Visuals.Vfx.Burst(pos, Visuals.Kind.Dot, tint, 2, 3, .2f, .3f);
    }

    public void Dismiss(bool poof)
    {
        // The gone flag makes Dismiss run once and stops Update before Destroy takes effect.
        if (gone) return;
        gone = true;
        if (poof)
        {
            var o = transform.position;
            Visuals.Vfx.Burst(o, Visuals.Kind.Puff, Tints[type], 8, 4, .5f, 1.2f);
            Visuals.Vfx.Burst(o, Visuals.Kind.Star, Color.white, 4, 6, .4f, .6f);
        }
        Destroy(gameObject);
    }
}
