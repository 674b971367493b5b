/*
 * On each block off cooldown, throws a bolt toward the nearest enemy with a critter type rolled in
 * advance. When the bolt finishes, CritterActor is created at its end point. Round reset clears
 * the cooldown.
 */
using UnityEngine;
using Random = System.Random;

namespace MildMayhem.Effects
{
    /// <summary>On block, throws a Poké Ball toward the nearest enemy; where it lands it releases a random critter that fights for you. 12s cooldown, timer starts on throw.</summary>
    public sealed class PokeBallEffect : MayhemEffect
    {
        private const float Cooldown = 12f;
        private static readonly Color Red = new Color(1f, 0.3f, 0.3f);
        private System.Action<BlockTrigger.BlockTriggerType> handler;
        private float ready;
        private int throwCount;

        protected override void Begin()
        {
            handler = t => Throw();
            Block.BlockAction += handler;
        }
        protected override void End() { if (Block != null && handler != null) Block.BlockAction -= handler; }
        protected override void OnRoundReset() { ready = 0f; }

        private void Throw()
        {
            if (Dead || Time.time < ready) return;
            var target = GameApi.NearestEnemy(Owner, Owner.transform.position);
            // The cooldown starts only after a target is found, so blocking with no enemy costs
            // nothing.
            if (target == null) return;
            ready = Time.time + Cooldown;
            Vector3 from = Owner.transform.position + Vector3.up * 0.5f;
            Vector2 d = (Vector2)(target.transform.position - from);
            // Speed is 1.2× the distance, clamped to 12–22, plus an upward push of 4. For example,
            // an enemy 5 units away gives 6, which is raised to 12.
            Vector2 vel = d.normalized * Mathf.Clamp(d.magnitude * 1.2f, 12f, 22f) + Vector2.up * 4f;
            int seed = GameApi.ViewId(Data) * 5003;
            Random rnd = Rand.Make(seed + (++throwCount) * 389);
            int type = rnd.Next(4);
            var bolt = Bolt.Spawn(Owner, from, vel, 8f, 1.5f,
                Visuals.Kind.PokeBall, Color.white, 1.1f, 10f, 1f, 0.35f, 0f, 0f, false, 0f);
            bolt.gameObject.AddComponent<Visuals.SkinFx>().Spin = 720f;
            // Copied into locals so the finish callback uses the owner and data from the time of
            // the throw.
            Player owner = Owner; CharacterData data = Data;
            bolt.OnFinish = p => CritterActor.Create(owner, data, p, type);
            Fx.Pop(from + Vector3.up, "GO!", Red);
            Visuals.Sfx.Cue("poke_ball", Owner.transform.position, 0.5f);
        }
    }
}
