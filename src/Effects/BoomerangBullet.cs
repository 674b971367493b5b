/*
 * Makes a bullet return to its owner and refunds one round when caught. Init has to supply the
 * owner and ammo, and Update does nothing until a MoveTransform is found. After 0.65 s the bullet
 * locks in its speed and from then on steers its velocity toward the owner each frame. Within 1.2
 * units of a living owner it is caught: ammo goes up by one, capped at maxAmmo and only on the
 * owner's instance, and the bullet is removed.
 */
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

/// <summary>
/// A bullet that flies out, curves back toward its owner, and returns one round of ammo
/// to the owner's gun when it comes close.
/// </summary>
public sealed class BoomerangBullet : MonoBehaviour
{
    private const float TurnAfter = 0.65f;
    private Player owner;
    private GunAmmo ammo;
    private MoveTransform mt;
    private float t;
    private float speed;
    private bool turned;
    private bool caught;

    public void Init(Player o, GunAmmo a)
    {
        owner = o;
        ammo = a;
        mt = GetComponentInChildren<MoveTransform>();
    }

    private void Update()
    {
        if (mt == null || owner == null || caught) return;
        t += Time.deltaTime;
        if (!turned)
        {
            if (t < TurnAfter) return;
            turned = true;
            // The speed is locked here with a floor of 8, so a slowed bullet still comes back
            // briskly.
            speed = Mathf.Max(8f, mt.velocity.magnitude);
            // Steering starts on the next frame.
            return;
        }
        var to = owner.transform.position - transform.position;
        // While the owner is dead the bullet keeps homing but is never caught.
        if (to.magnitude < 1.2f && GameApi.IsAlive(owner))
        {
            caught = true;
            if (GameApi.IsMine(owner))
                GameApi.SetAmmo(ammo, Mathf.Min(ammo.maxAmmo, GameApi.GetAmmo(ammo) + 1));
            Vfx.Burst(transform.position, Kind.Star, new Color(1f, 0.7f, 0.3f), 5, 5f, 0.4f, 0.6f, 0f);
            Fx.Pop(owner.transform.position + Vector3.up * 1.6f, "CATCH!", new Color(1f, 0.7f, 0.3f));
            GameApi.RemoveBullet(gameObject);
            return;
        }
        // The blend factor is 6*dt, clamped to 1, about 0.1 per frame at 60 fps.
        mt.velocity = Vector3.Lerp(mt.velocity, to.normalized * speed, Mathf.Clamp01(6f * Time.deltaTime));
    }
}
