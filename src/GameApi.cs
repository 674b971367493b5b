using System;
using System.Reflection;
using Photon.Pun;
using UnityEngine;

namespace MildMayhem
{
    internal static class GameApi
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // --- Ownership -----------------------------------------------------------

        // No character or no view counts as ours.
        public static bool IsOwner(CharacterData d) =>
            d == null || d.view == null || d.view.IsMine;

        public static bool IsMine(Player p) =>
            p == null || IsOwner(p.GetComponent<CharacterData>());

        public static int ViewId(CharacterData d) =>
            d != null && d.view != null ? d.view.ViewID : 0;

        public static float HealthFraction(CharacterData d) =>
            MaxHealth(d) <= 0f ? 1f : d.health / MaxHealth(d);

        // Field and respawn helpers

        private static readonly FieldInfo AmmoField =
            typeof(GunAmmo).GetField("currentAmmo",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private static readonly FieldInfo TeamField =
            typeof(Player).GetField("teamID",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private static readonly FieldInfo OwnerField =
            typeof(ProjectileHit).GetField("ownPlayer",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        public static int GetAmmo(GunAmmo ammo) =>
            AmmoField != null && ammo != null ? (int)AmmoField.GetValue(ammo) : 0;

        public static void SetAmmo(GunAmmo ammo, int value)
        {
            // This is a silent no-op when the field or the ammo is missing.
            if (AmmoField != null && ammo != null) AmmoField.SetValue(ammo, value);
        }

        public static bool HasBulletOwner => OwnerField != null;

        // The player a bullet was fired by, read straight off the projectile.
        // Null when the field or the owner is gone.
        public static Player BulletOwner(ProjectileHit h)
        {
            if (OwnerField == null || h == null) return null;
            try { return OwnerField.GetValue(h) as Player; }
            catch { return null; }
        }

        public static float DistToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 d = b - a;
            float len2 = d.sqrMagnitude;
            // The projection is clamped to the segment's ends, and a zero-length segment measures
            // to a. Example: p (1,1), a (0,0), b (2,0) gives t 0.5 and a distance of 1.
            float t = len2 > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, d) / len2) : 0;
            return (p - (a + d * t)).magnitude;
        }

        private static readonly FieldInfo RespawnField =
            typeof(CharacterStatModifiers).GetField("remainingRespawns",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        public static bool HasRespawnField => RespawnField != null;

        public static int GetRespawns(CharacterStatModifiers s) =>
            RespawnField != null && s != null ? (int)RespawnField.GetValue(s) : 0;

        public static void SetRespawns(CharacterStatModifiers s, int value)
        {
            if (RespawnField != null && s != null) RespawnField.SetValue(s, value);
        }

        private static readonly FieldInfo VelocityField =
            typeof(PlayerVelocity).GetField("velocity",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private static readonly FieldInfo RespawningField =
            typeof(HealthHandler).GetField("isRespawning",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        // True while the player is inside the game's own respawn sequence.
        public static bool IsRespawning(Player p)
        {
            var h = p != null ? p.GetComponent<HealthHandler>() : null;
            // A missing handler or field reads as not respawning, and so does a failed read.
            if (h == null || RespawningField == null) return false;
            try { return (bool)RespawningField.GetValue(h); }
            catch { return false; }
        }

        // A bullet in the air must not touch the card that owns it. Reflection reads the
        // projectile's owner field; the shot pipeline's ownership note is the fallback.
        public static bool IsFriendlyBullet(ProjectileHit h, Player owner,
            Effects.ShotPipeline pipeline)
        {
            if (HasBulletOwner)
            {
                var shooter = BulletOwner(h);
                // A bullet whose shooter cannot be read is treated as friendly, so it is left
                // alone.
                return shooter == null || SameTeam(owner, shooter);
            }
            // This path is used only when the owner field could not be found.
            return pipeline != null && pipeline.IsOurs(h.gameObject);
        }

        // Add force the game's way: through PlayerVelocity.velocity when it can be read,
        // else straight on the body.
        public static void AddImpulse(CharacterData d, Vector2 impulse)
        {
            if (d.playerVel != null && VelocityField != null)
            {
                try
                {
                    var v = (Vector2)VelocityField.GetValue(d.playerVel);
                    // The impulse is added to the current velocity, not written over it.
                    VelocityField.SetValue(d.playerVel, v + impulse);
                    return;
                }
                catch (Exception ex) { Guard.Report("addImpulse", ex); }
            }
            var rb = d.GetComponent<Rigidbody2D>();
            if (rb != null) rb.velocity += impulse;
        }

        // Ray with a margin: the body is wider than a ray, so three parallel rays
        // across its width must all run clear.
        private static bool Clear(Vector2 pos, Vector2 dir, float dist, float radius)
        {
            Vector2 side = new Vector2(-dir.y, dir.x);
            // The side rays sit at 70% of the radius on each side of the centre ray, perpendicular
            // to the direction.
            var offsets = new[] { 0f, radius * 0.7f, -radius * 0.7f };
            for (int i = 0; i < offsets.Length; i++)
                if (FreeDistance(pos + side * offsets[i], dir, dist) < dist - 0.01f) return false;
            return true;
        }

        // World geometry only: a wall or a floor stops a forced move, a silhouette does not.
        // The step goes straight at the target when that way is clear, else along the first
        // clear direction fanning out from it (a shorter step), and stays put if none is.
        public static Vector3 MoveFree(Vector3 pos, Vector3 target, float maxStep, float radius)
        {
            Vector2 d = target - pos;
            float dist = d.magnitude;
            // Below 0.001 the move is skipped, which also keeps the division below from dividing
            // by zero.
            if (dist < 0.001f) return pos;
            Vector2 dir = d / dist;
            // The move never passes the target.
            float step = Mathf.Min(dist, maxStep);
            var angles = new[] { 0f, 35f, -35f, 70f, -70f, 110f, -110f, 150f, -150f };
            for (int i = 0; i < angles.Length; i++)
            {
                float a = angles[i] * Mathf.Deg2Rad;
                float c = Mathf.Cos(a), s = Mathf.Sin(a);
                var dir2 = new Vector2(dir.x * c - dir.y * s, dir.x * s + dir.y * c);
                // The first, direct direction moves the full step; any fanned-out direction moves
                // only 85% of it. The probe reaches step + radius so the body's leading edge stops
                // short of a wall, not its centre. Example: step 1, radius 0.5 gives a probe of
                // 1.5 and a detour move of 0.85.
                if (Clear(pos, dir2, step + radius, radius)) return pos + (Vector3)(dir2 * step * (i == 0 ? 1 : 0.85f));
            }
            // This happens when no direction in the fan is clear.
            return pos;   // boxed in: hold rather than clip
        }

        // The kick aimed at a target goes through the game's own HealthHandler.CallTakeForce,
        // located by reflection once. Arguments are filled from the declared parameter types.
        // When the method is missing or refuses, the velocity is set directly instead.
        private static MethodInfo forceMethod;
        private static bool forceResolved;
        private static int forceLogs;

        public static void ForceVictim(Player victim, Vector2 impulse)
        {
            var d = victim != null ? victim.GetComponent<CharacterData>() : null;
            if (d == null) return;
            var h = victim.GetComponent<HealthHandler>();
            if (!forceResolved)
            {
                // The flag is set before the lookup, so a missing method is searched for once and
                // not on every knockback.
                forceResolved = true;
                forceMethod = typeof(HealthHandler).GetMethod("CallTakeForce",
                    BindingFlags.Public | BindingFlags.Instance);
            }
            var before = VelocityOf(victim);
            bool viaGame = false;
            if (h != null && forceMethod != null)
            {
                try
                {
                    var pars = forceMethod.GetParameters();
                    var args = new object[pars.Length];
                    for (int i = 0; i < pars.Length; i++)
                    {
                        var t = pars[i].ParameterType;
                        if (t == typeof(Vector2)) args[i] = impulse;
                        else if (t == typeof(UnityEngine.ForceMode2D)) args[i] = UnityEngine.ForceMode2D.Impulse;
                        else if (t == typeof(bool)) args[i] = true;
                        else if (t == typeof(float)) args[i] = 0f;
                        else args[i] = t.IsValueType ? Activator.CreateInstance(t) : null;
                    }
                    forceMethod.Invoke(h, args);
                    viaGame = true;
                }
                catch (Exception ex) { Guard.Report("force", ex.InnerException ?? ex); }
            }
            // This falls back to velocity both when the method is missing and when invoking it
            // threw.
            if (!viaGame) AddImpulse(d, impulse);
            // Only the first six knockbacks are logged; the counter keeps growing on every call.
            if (forceLogs++ < 6)
                Plugin.Log.LogInfo("knockback " + impulse.magnitude.ToString("0") + " via "
                    + (viaGame ? "CallTakeForce" : "velocity") + ", speed before "
                    + before.magnitude.ToString("0.0") + " now "
                    + VelocityOf(victim).magnitude.ToString("0.0"));
        }

        // Game members located once, as a field or else as a property.
        // Resolvers return null rather than throw, and every caller guards.
        private static FieldInfo healthMaxField, cardNameField;
        private static PropertyInfo healthMaxProp, cardNameProp;
        private static bool membersResolved;

        private static void ResolveMembers()
        {
            if (membersResolved) return;
            membersResolved = true;
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic
                | BindingFlags.Instance;
            healthMaxField = typeof(CharacterData).GetField("maxHealth", any);
            if (healthMaxField == null) healthMaxProp = typeof(CharacterData).GetProperty("maxHealth", any);
            cardNameField = typeof(CardInfo).GetField("cardName", any);
            if (cardNameField == null) cardNameProp = typeof(CardInfo).GetProperty("cardName", any);
            Plugin.Log.LogInfo("game members: maxHealth "
                + ((healthMaxField != null || healthMaxProp != null) ? "found" : "missing (using 100)")
                + ", cardName " + ((cardNameField != null || cardNameProp != null) ? "found" : "missing (using object name)"));
        }

        public static float MaxHealth(CharacterData d)
        {
            if (d == null) return 100f;
            ResolveMembers();
            try
            {
                object v = healthMaxField != null ? healthMaxField.GetValue(d)
                         : healthMaxProp != null ? healthMaxProp.GetValue(d, null) : null;
                // Only a positive float is accepted; zero, negative or another type falls through
                // to the fallback.
                if (v is float f && f > 0) return f;
            }
            catch { }
            // Without a readable positive maximum, the value is at least 100 and never below
            // current health. Example: health 140 gives 140, so the health fraction stays at or
            // under 1.
            return Mathf.Max(100f, d.health);
        }

        public static string CardName(CardInfo c)
        {
            if (c == null) return "";
            ResolveMembers();
            try
            {
                string v = cardNameField != null ? cardNameField.GetValue(c) as string
                         : cardNameProp != null ? cardNameProp.GetValue(c, null) as string : null;
                // An empty card name falls through to the object name.
                if (!string.IsNullOrEmpty(v)) return v;
            }
            catch { }
            // The "(Clone)" suffix that Unity adds to instantiated objects is stripped.
            return (c.gameObject != null ? c.gameObject.name : "").Replace("(Clone)", "").Trim();
        }

        public static Vector2 VelocityOf(Player p)
        {
            var d = p != null ? p.GetComponent<CharacterData>() : null;
            if (d == null || d.playerVel == null || VelocityField == null) return Vector2.zero;
            try { return (Vector2)VelocityField.GetValue(d.playerVel); }
            catch { return Vector2.zero; }
        }

        // --- Level geometry -------------------------------------------------------

        // How far a ray runs before solid level geometry stops it. Triggers, players and
        // projectiles do not count; nothing hit within reach gives max.
        public static float FreeDistance(Vector2 from, Vector2 dir, float max)
        {
            var hits = Physics2D.RaycastAll(from, dir, max);
            float best = max;
            for (int i = 0; i < hits.Length; i++)
            {
                var col = hits[i].collider;
                if (col == null || col.isTrigger) continue;
                if (col.GetComponentInParent<Player>() != null) continue;
                if (col.GetComponentInParent<ProjectileHit>() != null) continue;
                // Players and projectiles are skipped, so the nearest remaining hit sets the
                // distance.
                if (hits[i].distance < best) best = hits[i].distance;
            }
            return best;
        }

        // Lowest ground a straight drop from a point reaches, within reason.
        public static float GroundY(Vector2 from, float max) =>
            from.y - FreeDistance(from, Vector2.down, max);

        // A projectile with no network view is destroyed locally; one this machine owns is
        // destroyed over the network, and one owned by a peer is handed to Net.
        public static void RemoveBullet(GameObject bullet)
        {
            if (bullet == null) return;
            var view = bullet.GetComponentInParent<PhotonView>();
            // A bullet without a network view exists only here, so a local Destroy removes it.
            if (view == null) { UnityEngine.Object.Destroy(bullet); return; }
            if (view.IsMine)
            {
                // If the network destroy throws, the object is still removed locally.
                try { PhotonNetwork.Destroy(view.gameObject); }
                catch { UnityEngine.Object.Destroy(view.gameObject); }
            }
            else Net.KillBullet(view);
        }

        public static void RemoveBullet(ProjectileHit hit)
        {
            if (hit != null) RemoveBullet(hit.gameObject);
        }

        // Put a player FULLY at a spot: transform and body, with the velocity cleared.
        public static void Teleport(Player p, Vector3 pos)
        {
            // Transform, PlayerVelocity.velocity and the body are all set. Otherwise the game's
            // own velocity would carry the player on from the new spot.
            p.transform.position = pos;
            var d = p.GetComponent<CharacterData>();
            if (d != null && d.playerVel != null && VelocityField != null)
            {
                try { VelocityField.SetValue(d.playerVel, Vector2.zero); }
                catch (Exception ex) { Guard.Report("teleportVel", ex); }
            }
            var rb = p.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                // The body position is written too, so physics does not pull the player back to
                // the old spot.
                rb.position = pos;
                rb.velocity = Vector2.zero;
            }
        }

        public static void ResetBlockCooldown(Block block)
        {
            block.ResetCD(false);
        }

        public static void ScaleBulletDamage(GameObject bullet, float mult)
        {
            // A multiplier of 1 changes nothing, so the component search is skipped.
            if (Mathf.Approximately(mult, 1f)) return;
            var hit = bullet.GetComponentInChildren<ProjectileHit>();
            if (hit != null) hit.damage *= mult;
        }

        public static void ScaleBulletSpeed(GameObject bullet, float mult)
        {
            var move = bullet.GetComponentInChildren<MoveTransform>();
            if (move != null) move.velocity *= mult;
        }

        // --- Percentages ---------------------------------------------------------

        // The gun's `damage`, clamped: a weak gun still counts for something rather than
        // flipping its sign, and a badly buffed one cannot grow without bound.
        public static float OwnerDamageMult(Player owner)
        {
            if (owner == null) return 1f;
            var gun = owner.GetComponentInChildren<Gun>();
            // Example: a gun damage of 0.3 counts as 0.6, and 5 counts as 3. A missing owner or
            // gun counts as 1.
            return gun != null ? Mathf.Clamp(gun.damage, 0.6f, 3f) : 1f;
        }

        public static float MaxHealthOf(Player p) =>
            MaxHealth(p != null ? p.GetComponent<CharacterData>() : null);
        // Damage as a share of what the victim can hold, the way the player reads a tooltip
        // ("thirty percent of their health"). The gun's strength multiplies it, so an upgraded
        // gun still swings harder through the same card.
        public static float PctAmount(Player victim, float pct, Player owner) =>
            (pct / 100f) * MaxHealthOf(victim) * OwnerDamageMult(owner);

        public static void DamagePct(Player victim, float pct, Vector2 dir, Player source)
        {
            DamagePlayer(victim, PctAmount(victim, pct, source), dir, source);
        }

        // Heals a share of the player's own maximum health.
        public static void HealPct(Player p, float pct)
        {
            // A heal goes through Net rather than straight to the health handler.
            Net.Heal(p, (pct / 100f) * MaxHealthOf(p));
        }

        // --- Targeting -----------------------------------------------------------

        // FindObjectsOfType walks every live object in the scene, so each list is
        // scanned at most once per frame.
        private static Player[] playerCache = new Player[0];
        private static int playerFrame = -1;
        private static ProjectileHit[] bulletCache = new ProjectileHit[0];
        private static int bulletFrame = -1;

        public static ProjectileHit[] Bullets()
        {
            // The array is fetched once per frame and shared by every caller within that frame.
            if (bulletFrame != Time.frameCount)
            {
                bulletCache = UnityEngine.Object.FindObjectsOfType<ProjectileHit>();
                bulletFrame = Time.frameCount;
            }
            return bulletCache;
        }

        // All players, cached for the frame.
        public static Player[] Players()
        {
            if (playerFrame != Time.frameCount)
            {
                playerCache = UnityEngine.Object.FindObjectsOfType<Player>();
                playerFrame = Time.frameCount;
            }
            return playerCache;
        }

        // A missing or dead player is not alive.
        public static bool IsAlive(Player p)
        {
            if (p == null) return false;
            var d = p.GetComponent<CharacterData>();
            return d != null && !d.dead;
        }

        // The same player, or an equal teamID read by reflection; false when it cannot be read.
        public static bool SameTeam(Player a, Player b)
        {
            // Two nulls, or a player compared with itself, count as the same team.
            if (a == b) return true;
            if (TeamField == null || a == null || b == null) return false;
            try { return (int)TeamField.GetValue(a) == (int)TeamField.GetValue(b); }
            catch { return false; }
        }

        /// <summary>
        /// The owner is never its own enemy, and neither is a dead or missing player.
        /// </summary>
        public static bool IsEnemy(Player owner, Player other) =>
            other != null && other != owner && IsAlive(other) && !SameTeam(owner, other);

        public static Player NearestEnemy(Player owner, Vector3 from)
        {
            Player best = null;
            float bestD = float.MaxValue;
            foreach (var p in Players())
            {
                if (!IsEnemy(owner, p)) continue;
                // Squared distances keep the same order without a square root.
                var d = (p.transform.position - from).sqrMagnitude;
                if (d < bestD) { bestD = d; best = p; }
            }
            return best;
        }

        // Visible world rect. Uses the main camera when present (orthographic assumed);
        // falls back to the usual arena bounds.
        public static Rect ViewRect()
        {
            Camera cam = Camera.main;
            if (cam != null)
            {
                // The viewport corners are taken at the camera's depth distance. A camera on the z
                // axis facing the plane z = 0 then gives corners on that plane.
                float dist = Mathf.Abs(cam.transform.position.z);
                Vector3 c0 = cam.ViewportToWorldPoint(new Vector3(0, 0, dist));
                Vector3 c1 = cam.ViewportToWorldPoint(new Vector3(1, 1, dist));
                // Any view smaller than 8 by 5 world units is rejected in favour of the fixed 34
                // by 20 rectangle centred on the origin.
                if (c1.x - c0.x > 8f && c1.y - c0.y > 5f)
                {
                    return new Rect(c0.x, c0.y, c1.x - c0.x, c1.y - c0.y);
                }
            }
            // fallback arena-ish window
            return new Rect(-17f, -10f, 34f, 20f);
        }

        // --- Damage --------------------------------------------------------------

        // The game's own hit, found by shape rather than by its full signature:
        // CallTakeDamage is preferred, then TakeDamage; the first parameter must be a
        // Vector2, and the overload with the most parameters wins.
        private static MethodInfo damageMethod;
        private static bool damageResolved;

        private static bool ResolveDamage()
        {
            // The lookup runs once and a failure is cached too, so a missing method is not
            // searched for again and every later hit returns early.
            if (damageResolved) return damageMethod != null;
            damageResolved = true;
            foreach (var wanted in new[] { "CallTakeDamage", "TakeDamage" })
            {
                MethodInfo best = null;
                foreach (var m in typeof(HealthHandler).GetMethods(
                    BindingFlags.Instance | BindingFlags.Public))
                {
                    if (m.Name != wanted) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || ps[0].ParameterType != typeof(Vector2)) continue;
                    // Among overloads with the wanted name and a leading Vector2, the one with the
                    // most parameters wins. "TakeDamage" is tried only when no "CallTakeDamage"
                    // matches.
                    if (best == null || ps.Length > best.GetParameters().Length) best = m;
                }
                if (best != null) { damageMethod = best; break; }
            }
            if (damageMethod != null)
                Plugin.Log.LogInfo("Damage method: " + damageMethod.Name);
            else
                Plugin.Log.LogError("Mild Mayhem: the damage method of the game was not found. Every card that hurts will do nothing until this mod is updated.");
            return damageMethod != null;
        }

        public static void DamagePlayer(Player victim, float amount, Vector2 dir, Player source)
        {
            if (victim == null || amount <= 0f || !ResolveDamage()) return;
            // A near-zero direction is replaced by up because the amount travels as the length of
            // dir.normalized * amount. Normalizing a zero vector would give zero and lose the
            // damage. Example: amount 45 with dir (3,4) sends (27,36).
            if (dir.sqrMagnitude < 0.0001f) dir = Vector2.up;
            // Sent through Net; the damage itself is applied by ApplyDamage.
            Net.Damage(victim, dir.normalized * amount, victim.transform.position, source, true);
        }

        // The damage proper: the resolved method invoked with arguments filled by type.
        public static void ApplyDamage(Player victim, Vector2 damage, Vector2 position, Player source, bool lethal)
        {
            if (victim == null || !ResolveDamage()) return;
            var h = victim.GetComponent<HealthHandler>();
            if (h == null) return;
            var ps = damageMethod.GetParameters();
            var args = new object[ps.Length];
            int vec = 0;
            for (int i = 0; i < ps.Length; i++)
            {
                var t = ps[i].ParameterType;
                if (t == typeof(Vector2))
                    args[i] = vec++ == 0 ? damage : position;
                else if (t == typeof(Player))
                    args[i] = source;
                else if (t == typeof(bool))
                    args[i] = ps[i].Name.ToLowerInvariant().Contains("lethal") ? lethal : false;
                else if (t == typeof(GameObject))
                    args[i] = null;
                else if (ps[i].HasDefaultValue)
                    args[i] = ps[i].DefaultValue;
                else
                    args[i] = t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            var data = victim != null ? victim.GetComponent<CharacterData>() : null;
            float before = data != null ? data.health : 0f;
            try { damageMethod.Invoke(h, args); }
            catch (Exception ex) { Guard.Report("damage", ex.InnerException ?? ex); return; }
            if (damageLogs++ < 10)
                Plugin.Log.LogInfo("hit " + damage.magnitude.ToString("0.0") + " on view " + ViewId(data)
                    + " (health " + before.ToString("0") + " -> " + (data != null ? data.health.ToString("0") : "?")
                    + ", applied by owner)");
        }

        private static int damageLogs;
        private static MethodInfo healMethod;
        private static bool healResolved;

        public static void Heal(Player p, float amount)
        {
            var h = p != null ? p.GetComponent<HealthHandler>() : null;
            if (h == null) return;
            if (!healResolved)
            {
                healResolved = true;
                foreach (var m in typeof(HealthHandler).GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (m.Name != "Heal") continue;
                    var ps = m.GetParameters();
                    if (ps.Length >= 1 && ps[0].ParameterType == typeof(float))
                    {
                        healMethod = m;
                        break;
                    }
                }
                Plugin.Log.LogInfo(healMethod != null ? "Heal method found" : "No heal method, using health field");
            }
            if (healMethod != null)
            {
                var ps = healMethod.GetParameters();
                var args = new object[ps.Length];
                args[0] = amount;
                // Parameters after the amount take their declared default, else a default value or
                // null.
                for (int i = 1; i < ps.Length; i++)
                    args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue
                        : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                try { healMethod.Invoke(h, args); }
                catch (Exception ex) { Guard.Report("heal", ex.InnerException ?? ex); }
                return;
            }
            {
                var data = p.GetComponent<CharacterData>();
                // Without a heal method, health is raised directly, capped at the maximum.
                if (data != null) data.health = Mathf.Min(MaxHealth(data), data.health + amount);
            }
        }

        // Make a player alive again through the game's own method, not by poking a flag:
        // the public Revive overload with the fewest parameters, arguments supplied from
        // the declared shapes (defaults, else true for a bool). A refusal is reported and
        // leaves the player dead; better than an exception inside a card hook.
        public static bool Revive(Player p)
        {
            var h = p != null ? p.GetComponent<HealthHandler>() : null;
            if (h == null) return false;
            MethodInfo best = null;
            foreach (var m in typeof(HealthHandler).GetMethods(
                BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != "Revive") continue;
                // The overload with the fewest parameters wins.
                if (best == null || m.GetParameters().Length < best.GetParameters().Length) best = m;
            }
            if (best == null) return false;
            var ps = best.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue
                    : ps[i].ParameterType == typeof(bool) ? (object)true
                    : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            try { best.Invoke(h, args); }
            catch (Exception ex) { Guard.Report("revive", ex.InnerException ?? ex); return false; }
            return true;
        }
    }
}
