using System;
using UnityEngine;

namespace MildMayhem.Effects
{
    // =============================================================================
    // End-of-trip capture.
    //   A helper object that works out where a bullet actually stopped. It keeps
    //   the last position and flight direction in LateUpdate and reports them
    //   when the bullet is destroyed, unless Alive says the report is unwanted.
    // =============================================================================

    public sealed class MmBulletEnd : MonoBehaviour
    {
        public Action<Vector3, Vector2> OnEnd;
        public Func<bool> Alive;

        private Vector3 last;
        /// <summary>
        /// Stays "right" until a velocity above 0.1 units/s is seen. Slower frames keep the
        /// previous direction.
        /// </summary>
        private Vector2 dir = Vector2.right;
        private MoveTransform mt;

        private void Start()
        {
            mt = GetComponentInChildren<MoveTransform>();
            last = transform.position;
        }

        private void LateUpdate()
        {
            // The position is recorded after the frame's movement, so the report gives where the
            // bullet was at its last LateUpdate.
            last = transform.position;
            if (mt != null && ((Vector2)mt.velocity).sqrMagnitude > 0.01f) dir = ((Vector2)mt.velocity).normalized;
        }

        private void OnDestroy()
        {
            // Nothing is reported without OnEnd, or when Alive returns false.
            if (OnEnd == null || (Alive != null && !Alive())) return;
            try { OnEnd(last, dir); }
            catch (Exception ex) { Guard.Report("bullet end", ex); }
        }

        public static MmBulletEnd Attach(GameObject bullet, Action<Vector3, Vector2> onEnd, Func<bool> alive)
        {
            MmBulletEnd m = bullet.AddComponent<MmBulletEnd>();
            m.OnEnd = onEnd;
            m.Alive = alive;
            return m;
        }
    }
}
