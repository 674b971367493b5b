using UnityEngine;

namespace MildMayhem.Effects;

/// <summary>
/// Charges for 8 s during battle. The owner's next volley then sends a network event that spawns a
/// BrimstoneBeam.
/// </summary>
public sealed class BrimstoneEffect : MayhemEffect
{
    private const float Interval = 8f;
    private static readonly Color Blood = new(0.95f, 0.1f, 0.12f);

    private float timer;
    private bool charged;
    private int shots;
    private Visuals.ChargeAura aura;

    protected override void Begin()
    {
        Pipeline.Modify += Mod;
        Pipeline.AfterVolley += OnVolley;
        aura = Visuals.ChargeAura.Create(Owner, Blood);
    }

    protected override void End()
    {
        if (aura != null) Object.Destroy(aura.gameObject);

        if (Pipeline == null) return;
        Pipeline.Modify -= Mod;
        Pipeline.AfterVolley -= OnVolley;
    }

    protected override void OnRoundReset()
    {
        timer = 0f;
        charged = false;
    }

    /// <summary>
    /// Called from BrimstoneBeam.Fire, so every client that receives the beam also clears its
    /// charge.
    /// </summary>
    public void Discharge()
    {
        charged = false;
        timer = 0f;
    }

    protected override void Tick()
    {
        // The aura shows full while charged and empty while dead.
        if (aura != null) aura.Level = Dead ? 0f : charged ? 1f : Mathf.Clamp01(timer / Interval);

        // Charging pauses while dead or outside battle and keeps its progress.
        if (Dead || !BattleActive) return;

        if (!charged)
        {
            timer += Time.deltaTime;
            if (timer < Interval) return;
            charged = true;
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "BRIMSTONE", Blood);
            Visuals.Sfx.Cue("brimstone", Owner.transform.position, 0.4f);
            return;
        }

        // Drips every fifth frame, so their rate follows the frame rate.
        if (Time.frameCount % 5 == 0)
            Visuals.Vfx.Burst(Owner.transform.position + Vector3.up * 0.3f, Visuals.Kind.Drop, Blood,
                1, 2.5f, 0.5f, 0.45f, 3f);
    }

    private void Mod(ShotContext c)
    {
        Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Drop, new Color(0.7f, 0.85f, 1f),
            0.6f, spin: 90f, trailKind: Visuals.Kind.Dot, trailInterval: 0.4f, accent: Visuals.Kind.Star);
    }

    private void OnVolley()
    {
        // Only the owning client consumes the charge and sends the event.
        if (!charged || Dead || !GameApi.IsOwner(Data)) return;
        charged = false;
        timer = 0f;

        Vector3 from = Pipeline.Muzzle;
        // The payload is muzzle x, y and a damage scale of min(Scale, 1.6) × the fire/multishot
        // synergy.
        Net.Event(6, Owner, null, ++shots, Net.Join(from.x, from.y,
            Mathf.Min(Scale, 1.6f) * Synergy.Mult(Owner, Theme.Fire, Theme.Multishot)));
    }
}

/// <summary>
/// A one-shot object: a 0.45 s charging orb, then a 0.85 s damaging beam, then it destroys itself.
/// </summary>
public sealed class BrimstoneBeam : MonoBehaviour
{
    private const float Windup = 0.45f;
    private const float Hold = 0.85f;
    private const float Range = 45f;
    private const float Width = 1.2f;
    private const float TickPct = 7f;
    private const int Points = 22;

    private static Material material;
    private static bool materialTried;
    private static readonly Color Blood = new(0.95f, 0.1f, 0.12f);

    private Player owner;
    private CharacterData data;
    private Gun gun;
    private Vector3 fallback;
    private float scale;
    private float t;
    private float nextTick;
    private float spark;
    private float orbSpark;

    private LineRenderer outer;
    private LineRenderer mid;
    private LineRenderer core;
    private GameObject orb;
    private bool fired;

    public static void Fire(Player actor, float[] f)
    {
        // f needs at least muzzle x and y. The optional third value is the damage scale,
        // defaulting to 1.
        if (actor == null || f.Length < 2) return;
        var effect = actor.GetComponent<BrimstoneEffect>();
        if (effect != null) effect.Discharge();

        var beam = new GameObject("mm_brimstone").AddComponent<BrimstoneBeam>();
        beam.owner = actor;
        beam.data = actor.GetComponent<CharacterData>();
        beam.gun = actor.GetComponentInChildren<Gun>();
        // This muzzle position is used when the actor has no Gun.
        beam.fallback = new Vector3(f[0], f[1]);
        beam.scale = f.Length > 2 ? f[2] : 1f;

        beam.orb = Visuals.Vfx.Spawn(beam.fallback, Visuals.Kind.Puff,
            new Color(1f, 0.25f, 0.2f, 0.9f), 0.5f, 318);
        Visuals.Sfx.Cue("brimstone_charge", beam.fallback, 0.7f);
    }

    private static Material GetMaterial()
    {
        // The lookup runs only once. If no shader was found, later calls return null without
        // retrying.
        if (!materialTried)
        {
            materialTried = true;
            try
            {
                Shader shader = Shader.Find("Legacy Shaders/Particles/Additive") ?? Shader.Find("Sprites/Default");
                if (shader != null) material = new Material(shader);
            }
            catch (System.Exception e) { Guard.Report("beam material", e); }
        }
        return material;
    }

    private LineRenderer MakeLine(Color color, int order)
    {
        var line = new GameObject("mm_beam_line");
        line.transform.SetParent(transform, false);
        var lr = line.AddComponent<LineRenderer>();
        lr.material = GetMaterial();
        lr.useWorldSpace = true;
        lr.positionCount = Points;
        lr.numCapVertices = 6;
        lr.startColor = color;
        lr.endColor = color;
        lr.sortingOrder = order;
        return lr;
    }

    private Vector3 Muzzle() => gun != null ? gun.transform.position : fallback;

    private Vector2 Aim()
    {
        Vector2 a = data != null ? (Vector2)data.aimDirection : Vector2.right;
        // Near-zero aim falls back to the right so normalizing never divides by zero.
        if (a.sqrMagnitude < 0.01f) a = Vector2.right;
        return a.normalized;
    }

    private void Update()
    {
        // Any exception reports and destroys the beam rather than repeating every frame.
        try { Step(); }
        catch (System.Exception e) { Guard.Report("brimstone beam", e); Destroy(gameObject); }
    }

    private void Step()
    {
        // Death cancels the beam only after the windup. During charging, a dead owner does not
        // stop it.
        if (owner == null || data == null || data.dead && t > Windup) { Cleanup(); return; }

        float delta = Time.deltaTime;
        t += delta;
        Vector3 from = Muzzle();
        Vector2 dir = Aim();

        if (t < Windup)
        {
            Charging(from, dir);
            return;
        }

        if (!fired) Begin(from);

        // k runs from 0 to 1 across the hold.
        float k = (t - Windup) / Hold;
        if (k >= 1f) { Cleanup(); return; }

        Beam(from, dir, k);
    }

    private void Charging(Vector3 from, Vector2 dir)
    {
        float f = t / Windup;
        if (orb != null)
        {
            orb.transform.position = new Vector3(from.x, from.y, 0f);
            // The orb grows quadratically from 0.3 to 1.9 with a ±15% pulse.
            float size = (0.3f + 1.6f * f * f) * (1f + 0.15f * Mathf.Sin(t * 45f));
            orb.transform.localScale = new Vector3(size, size, 1f);
        }

        orbSpark -= Time.deltaTime;
        if (orbSpark <= 0f && !Visuals.Vfx.Off)
        {
            orbSpark = 0.03f;
            float angle = Random.value * Mathf.PI * 2f;
            // Motes start 3.2 out, shrinking to the beam width, with a velocity that reaches the
            // muzzle in their 0.18 s life.
            Vector3 gather = from + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * Mathf.Lerp(3.2f, Width, f);
            var mote = Visuals.Vfx.Spawn(gather, Visuals.Kind.Dot, Blood, Windup, 316);
            mote.AddComponent<Visuals.Particle>().Init((from - gather) / 0.18f, 0f, 0.18f, 0.1f, 0f);
        }

        // The beam stops at the first obstacle and never exceeds 45 units.
        Vector3 end = from + (Vector3)(dir * Mathf.Min(Range, GameApi.FreeDistance(from, dir, Range)));
        Visuals.Vfx.Beam(from, end, new Color(Blood.r, Blood.g, Blood.b, 0.12f + 0.3f * f), 0.12f + 0.2f * f, 0.05f);
    }

    private void Begin(Vector3 from)
    {
        fired = true;
        nextTick = 0f;
        if (orb != null) Destroy(orb);
        outer = MakeLine(new Color(Blood.r, Blood.g * 0.8f, Blood.b, 0.55f), 301);
        mid = MakeLine(new Color(1f, 0.28f, 0.22f, 0.9f), 302);
        core = MakeLine(new Color(1f, 0.92f, 0.88f, 1f), 303);

        Visuals.Vfx.Burst(from, Visuals.Kind.Drop, Blood, 14, 10f, 0.5f, 0.7f, 6f);
        Visuals.Vfx.Burst(from, Visuals.Kind.Star, new Color(1f, 0.7f, 0.5f), 10, 12f, 0.4f, 0.6f);
        Visuals.Vfx.Ring(from, Blood, 5f, 0.35f);
        Visuals.ShakeFx.Kick(0.35f, 0.5f);
        Visuals.Sfx.Cue("brimstone_beam", from, 0.8f);
    }

    private void Beam(Vector3 from, Vector2 dir, float k)
    {
        float length = Mathf.Min(Range, GameApi.FreeDistance(from, dir, Range));
        Vector3 end = from + (Vector3)(dir * length);
        // Widens over the first 1/14 of the hold and fades over the last 30%. For example, k =
        // 0.85 gives 0.5.
        float grow = Mathf.Clamp01(k * 14f) * (k > 0.7f ? Mathf.Clamp01((1f - k) / 0.3f) : 1f);
        float fidget = 1f + 0.18f * Mathf.Sin(t * 38f) + 0.08f * Mathf.Sin(t * 91f);
        Vector2 normal = new(-dir.y, dir.x);

        if (outer != null)
        {
            Shape(outer, from, end, normal, 2.6f * grow * fidget, 0.55f, 1.3f);
            Shape(mid, from, end, normal, 1.5f * grow * fidget, 0.3f, 1.6f);
            // The core gets no fidget, so it stays steady inside the pulsing layers.
            Shape(core, from, end, normal, 0.55f * grow, 0.07f, 2f);
        }
        else
        {
            Visuals.Vfx.Beam(from, end, new Color(1f, 0.3f, 0.25f, 0.9f), 1.5f * grow, 0.05f);
        }

        spark -= Time.deltaTime;
        if (spark <= 0f && !Visuals.Vfx.Off)
        {
            spark = 0.035f;
            Visuals.Vfx.Burst(end, Visuals.Kind.Star, new Color(1f, 0.6f, 0.4f), 2, 9f, 0.35f, 0.5f, 10f);
            Visuals.Vfx.Burst(end, Visuals.Kind.Flame, Color.white, 1, 4f, 0.35f, 1.1f, -2f);
            Visuals.Vfx.Burst(from + (Vector3)(dir * Random.Range(0f, length)), Visuals.Kind.Dot, Blood,
                1, 3f, 0.3f, 0.35f);
            Visuals.Vfx.Burst(from, Visuals.Kind.Drop, Blood, 1, 6f, 0.3f, Windup, 4f);
        }

        if (Time.frameCount % 3 == 0) Visuals.ShakeFx.Kick(0.12f, 0.12f);

        // Damage runs only on the owner's client, once per 0.2 s of beam time. Ticks land at 0,
        // 0.2, 0.4, 0.6 and 0.8 s, so 5 × 7% = 35% at scale 1. After a stalled frame, missed ticks
        // are made up one per frame.
        if (!GameApi.IsMine(owner) || t - Windup < nextTick) return;
        nextTick += 0.2f;

        // The hit radius is fixed and does not follow the drawn width.
        float radius = 1.625f;
        foreach (Player enemy in GameApi.Players())
        {
            if (!GameApi.IsEnemy(owner, enemy)) continue;
            if (GameApi.DistToSegment(enemy.transform.position, from, end) > radius) continue;
            GameApi.DamagePct(enemy, TickPct * scale, dir, owner);
        }
    }

    private static void Shape(LineRenderer lr, Vector3 from, Vector3 end, Vector2 normal,
                              float width, float wobble, float freq)
    {
        lr.widthMultiplier = Mathf.Max(0.01f, width);
        float now = Time.time;
        for (int i = 0; i < Points; i++)
        {
            float u = i / (float)(Points - 1);
            // The wobble drops to 20% at the muzzle and the end, so both ends stay anchored.
            float taper = Mathf.Sin(u * Mathf.PI);
            float off = (Mathf.Sin(u * 14f * freq - now * 40f) * 0.6f
                       + Mathf.Sin(u * 31f + now * 63f) * 0.4f) * wobble * (0.2f + 0.8f * taper);
            Vector3 p = Vector3.Lerp(from, end, u) + (Vector3)(normal * off);
            // Flatten onto z = 0 because from and end may have depth.
            p.z = 0f;
            lr.SetPosition(i, p);
        }
    }

    private void Cleanup()
    {
        // The orb is not a child, so it is destroyed separately. The lines go with this object.
        if (orb != null) Destroy(orb);
        Destroy(gameObject);
    }
}
