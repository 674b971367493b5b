using Photon.Pun;
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>   Removes a bullet shortly after it spawns. Only the machine that owns the
    /// bullet's view removes it, or any machine when it has no view at all.       </summary>
    public sealed class MmQuickKill : MonoBehaviour
    {
        private float age;

        private void Update()
        {
            age += Time.deltaTime;
            // Does nothing for the first 0.05 s after spawn.
            if (age < 0.05f) return;
            PhotonView view = GetComponentInParent<PhotonView>();
            if (view == null || view.IsMine) GameApi.RemoveBullet(gameObject);
            // Disabled after one pass, so removal is tried only once, even where the view isn't
            // owned.
            enabled = false;
        }
    }
}
