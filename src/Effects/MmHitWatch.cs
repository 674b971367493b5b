/*
 * Watches a bullet on the owner's machine and reports the first enemy whose hitbox the
 * frame-to-frame path crosses, along with the travel direction. It reports at most once and then
 * stays idle.
 */
using System;
using UnityEngine;

namespace MildMayhem.Effects
{
    // =============================================================================
    // In-flight hit capture.
    //   Reports the first enemy player a bullet touches. Sweeps the segment the
    //   bullet moved along every frame, on the owner's machine only.
    // =============================================================================

    public sealed class MmHitWatch : MonoBehaviour
    {
        public Player Owner;
        public Action<Player, Vector2> OnHit;

        private Vector3 prev;
        private bool has;
        private bool hit;

        private void Update()
        {
            if (hit || Owner == null || !GameApi.IsMine(Owner)) return;
            Vector3 cur = transform.position;
            // The first active frame only records a start point, since a sweep needs two
            // positions.
            if (!has) { prev = cur; has = true; return; }
            foreach (Player e in GameApi.Players())
            {
                if (!GameApi.IsEnemy(Owner, e)) continue;
                if (!Combat.Sweep(prev, cur, e, 0.35f)) continue;
                hit = true;
                Vector2 d = (Vector2)(cur - prev);
                // A bullet that barely moved reports Vector2.right instead of a zero direction.
                try { OnHit(e, d.sqrMagnitude > 0.0001f ? d.normalized : Vector2.right); }
                catch (Exception ex) { Guard.Report("hit watch", ex); }
                // Only the first enemy crossed in a frame is reported.
                break;
            }
            prev = cur;
        }

        public static void Attach(GameObject bullet, Player owner, Action<Player, Vector2> onHit)
        {
            MmHitWatch m = bullet.AddComponent<MmHitWatch>();
            m.Owner = owner;
            m.OnHit = onHit;
        }
    }
}
