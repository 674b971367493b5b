using System;
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>
    /// Modifiers multiply DamageMult and SpeedMult. The result is clamped only after all of them
    /// have run.
    /// </summary>
    public sealed class ShotContext
    {
        public GameObject Bullet;
        public bool FirstInVolley;
        public float DamageMult = 1f;
        public float SpeedMult = 1f;
    }

    // Runs every bullet a gun fires through the registered modifiers once.
    // Most bullets come in through the gun's projectile action. When ammo drops
    // without such a shot, a short scan picks up bullets near the gun. The first
    // bullet of a frame opens a volley, and AfterVolley runs once at the end of
    // that frame.
    public sealed class ShotPipeline : MonoBehaviour
    {
        /// <summary>
        /// Clamp bounds: damage 0.1 to 2.2 and speed 0.5 to 1.5.
        /// </summary>
        public const float MaxDamageMult = Tuning.MaxBulletDamage;
        public const float MaxSpeedMult = Tuning.MaxBulletSpeed;

        private Vector2 volleyDir = Vector2.right;
        private Vector3 volleyOrigin;
        private float volleyTime = -10f;
        private CharacterData ownerData;
        private Gun gun;
        private GunAmmo ammo;
        /// <summary>
        /// Instance IDs of handled bullets and of their ProjectileHit objects.
        /// </summary>
        private readonly HashSet<int> seen = new HashSet<int>();
        /// <summary>
        /// Starts far in the past, so the first bullet always opens a volley and the first ammo
        /// drop is not mistaken for a recent shot.
        /// </summary>
        private int lastFrame = -10;
        private int scanFrames;
        /// <summary>
        /// -1 means no ammo reading yet, so the first reading cannot start a scan.
        /// </summary>
        private int lastAmmo = -1;
        private bool open;
        private bool logged;
        public int LastRefundFrame = -10;
        public float LastDamageMult = 1f;

        // The last bullet that went through the pipeline.
        public GameObject LastBullet { get; private set; }

        public Vector3 GunPosition => gun != null ? gun.transform.position : Vector3.zero;

        // Where the last volley started, for half a second after it was fired.
        public Vector3 Muzzle => Time.time - volleyTime < 0.5f ? volleyOrigin : GunPosition;

        // Where the last shot was going. Once the volley is older than half a
        // second, this follows the owner's aim.
        public Vector2 Aim => Time.time - volleyTime < 0.5f ? volleyDir
            : ownerData != null && ownerData.aimDirection.sqrMagnitude > 0.01f ? (Vector2)ownerData.aimDirection.normalized
            : volleyDir;

        public event Action<ShotContext> Modify;
        public event Action AfterVolley;

        /// <summary>
        /// One pipeline per gun. The shoot action is subscribed only when the pipeline is created,
        /// so repeated calls never subscribe twice, and the ammo passed on later calls is ignored.
        /// </summary>
        public static ShotPipeline For(Gun gun, GunAmmo ammo)
        {
            ShotPipeline mine = gun.GetComponent<ShotPipeline>();
            if (mine != null) return mine;
            mine = gun.gameObject.AddComponent<ShotPipeline>();
            mine.gun = gun;
            mine.ownerData = gun.GetComponentInParent<CharacterData>();
            mine.ammo = ammo;
            gun.ShootPojectileAction += mine.OnShoot;
            return mine;
        }

        // Whether a projectile has already been handled by this pipeline.
        public bool IsOurs(GameObject bullet) => bullet != null && seen.Contains(bullet.GetInstanceID());

        private void OnShoot(GameObject bullet) => Handle(bullet);

        // seen keeps a bullet reached by both the action and the scan from
        // going through the chain twice.
        private void Handle(GameObject bullet)
        {
            // Both the bullet and its ProjectileHit object are recorded. The scan finds
            // ProjectileHit objects, and without this the child would pass as a new bullet.
            if (bullet == null || !seen.Add(bullet.GetInstanceID())) return;
            ProjectileHit ph = bullet.GetComponentInChildren<ProjectileHit>();
            if (ph != null) seen.Add(ph.gameObject.GetInstanceID());
            // Clearing bounds memory. A bullet still alive after the clear can go through again if
            // a scan reaches it.
            if (seen.Count > 3000) seen.Clear();

            if (!logged)
            {
                logged = true;
                Plugin.Log.LogInfo("Shot pipeline received its first bullet");
            }
            ShotContext ctx = new ShotContext
            {
                Bullet = bullet,
                FirstInVolley = Time.frameCount != lastFrame,
            };
            // Every bullet in the same frame joins the volley opened by the first.
            lastFrame = Time.frameCount;
            open = true;
            LastBullet = bullet;
            if (ctx.FirstInVolley)
            {
                // Taken from the bullet itself, and from the owner's aim only
                // when the bullet is not moving.
                volleyOrigin = bullet.transform.position;
                volleyTime = Time.time;
                MoveTransform mt = bullet.GetComponentInChildren<MoveTransform>();
                Vector2 v = mt != null ? (Vector2)mt.velocity : Vector2.zero;
                if (v.sqrMagnitude > 0.01f) volleyDir = v.normalized;
                else if (ownerData != null && ownerData.aimDirection.sqrMagnitude > 0.01f)
                    volleyDir = (Vector2)ownerData.aimDirection.normalized;
            }

            // Each handler runs on its own, so one that throws does not stop the rest. Any changes
            // it made to ctx before throwing stay.
            if (Modify != null)
                foreach (Action<ShotContext> handler in Modify.GetInvocationList())
                {
                    try { handler(ctx); }
                    catch (Exception e) { Guard.Report("shot modifier", e); }
                }

            // Recorded once per volley and clamped the same way as the bullets.
            if (ctx.FirstInVolley) LastDamageMult = Mathf.Clamp(ctx.DamageMult, 0.1f, MaxDamageMult);
            try
            {
                // Damage is always rescaled, even at 1. Speed is touched only when a modifier
                // changed it.
                GameApi.ScaleBulletDamage(bullet, Mathf.Clamp(ctx.DamageMult, 0.1f, MaxDamageMult));
                if (!Mathf.Approximately(ctx.SpeedMult, 1f))
                    GameApi.ScaleBulletSpeed(bullet, Mathf.Clamp(ctx.SpeedMult, 0.5f, MaxSpeedMult));
            }
            catch (Exception e) { Guard.Report("bullet scale", e); }
        }

        // Ammo that drops with no announced shot in the last few frames starts a
        // scan over the next four frames.
        private void Update()
        {
            int ammoNow = GameApi.GetAmmo(ammo);
            // A drop within three frames of a handled shot is taken as that shot. Only a drop with
            // no shot starts a scan. A rising count, as after a reload, never does.
            if (lastAmmo >= 0 && ammoNow < lastAmmo && Time.frameCount - lastFrame > 3) scanFrames = 4;
            lastAmmo = ammoNow;
        }

        private void LateUpdate()
        {
            // This runs after Update in the same frame, so the first scan happens in the frame the
            // drop was seen.
            if (scanFrames > 0)
            {
                scanFrames--;
                try { Scan(); } catch (Exception e) { Guard.Report("bullet scan", e); }
            }
            // Bullets picked up by a scan also open the volley, so AfterVolley runs for them too.
            if (!open) return;
            open = false;
            if (AfterVolley == null) return;
            foreach (Action handler in AfterVolley.GetInvocationList())
            {
                try { handler(); }
                catch (Exception e) { Guard.Report("after volley", e); }
            }
        }

        private void Scan()
        {
            ProjectileHit[] all = FindObjectsOfType<ProjectileHit>();
            Vector3 at = GunPosition;
            for (int i = 0; i < all.Length; i++)
            {
                ProjectileHit ph = all[i];
                // 25 is a radius of 5 units around the gun, squared.
                if (ph == null || (ph.transform.position - at).sqrMagnitude > 25f) continue;
                if (seen.Contains(ph.gameObject.GetInstanceID())) continue;
                Handle(ph.gameObject);
            }
        }

        private void OnDestroy()
        {
            // Stops the gun from calling into a destroyed pipeline.
            if (gun != null) gun.ShootPojectileAction -= OnShoot;
        }
    }
}
