/*
 * Checks at startup, by reflection, that each named field, event, property or method exists on a
 * game type, and logs "ok" or "MISSING" for it. Run makes a fixed series of Check calls, calls
 * CardRerolls.Audit, then dumps two types' declared members. Nothing is thrown or stored, and
 * results go only to Plugin.Log.
 */
using System.Reflection;
using System.Linq;
using UnityEngine;

namespace MildMayhem;

/// <summary>Verifies that every game member the mod depends on still exists. Log-only: a missing
/// member is reported in the log and the dependent feature falls back on its own runtime guard.</summary>
internal static class ApiAudit
{
    /// <summary>
    /// Matches public and non-public, instance and static members. Dump adds DeclaredOnly so that
    /// it lists only what the type itself declares.
    /// </summary>
    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public static void Run()
    {
        Check(typeof(Gun), "ShootPojectileAction");
        Check(typeof(GunAmmo), "currentAmmo");
        Check(typeof(GunAmmo), "maxAmmo");
        Check(typeof(ProjectileHit), "damage");
        Check(typeof(ProjectileHit), "ownPlayer");
        Check(typeof(MoveTransform), "velocity");
        Check(typeof(Player), "teamID");
        Check(typeof(CharacterData), "aimDirection");
        Check(typeof(Block), "BlockAction");
        Check(typeof(HealthHandler), "CallTakeDamage");
        Check(typeof(HealthHandler), "TakeDamage");
        Check(typeof(HealthHandler), "Heal");
        Check(typeof(HealthHandler), "Revive");
        Check(typeof(HealthHandler), "CallTakeForce");
        Check(typeof(HealthHandler), "isRespawning");
        Check(typeof(CharacterData), "currentCards");
        Check(typeof(CharacterStatModifiers), "remainingRespawns");
        Check(typeof(PlayerVelocity), "velocity");
        MildMayhem.Effects.CardRerolls.Audit();

        // dump the PlayerVelocity/HealthHandler surface once so it can be verified against the live build in the log
        Dump(typeof(PlayerVelocity));
        Dump(typeof(HealthHandler));
    }

    private static void Check(System.Type type, string member)
    {
        bool found = type.GetField(member, Any) != null || type.GetEvent(member, Any) != null;
        // Properties and methods are found by scanning names rather than by GetProperty or
        // GetMethod. Those lookups throw AmbiguousMatchException when a name is overloaded,
        // whereas here any overload counts as found.
        if (!found) foreach (PropertyInfo p in type.GetProperties(Any)) if (p.Name == member) { found = true; break; }
        if (!found) foreach (MethodInfo m in type.GetMethods(Any)) if (m.Name == member) { found = true; break; }
        Plugin.Log.LogInfo("audit " + type.Name + "." + member + ": " + (found ? "ok" : "MISSING"));
    }

    private static void Dump(System.Type type)
    {
        var members = new System.Collections.Generic.List<string>();
        foreach (FieldInfo f in type.GetFields(Any | BindingFlags.DeclaredOnly)) members.Add(f.FieldType.Name + " " + f.Name);
        foreach (PropertyInfo p in type.GetProperties(Any | BindingFlags.DeclaredOnly)) members.Add(p.PropertyType.Name + " " + p.Name + " {}");
        // IsSpecialName drops property accessors and event add/remove methods, which would
        // otherwise repeat members already listed.
        foreach (MethodInfo m in type.GetMethods(Any | BindingFlags.DeclaredOnly)) if (!m.IsSpecialName)
        {
            var ps = m.GetParameters();
            var ts = new System.Collections.Generic.List<string>();
            foreach (ParameterInfo p in ps) ts.Add(p.ParameterType.Name);
            // A method taking a float and a bool prints as "Name(Single, Boolean)".
            members.Add(m.Name + "(" + string.Join(", ", ts.ToArray()) + ")");
        }
        // Writes one log line per type, with entries separated by "; ".
        Plugin.Log.LogInfo("members " + type.Name + ": " + string.Join("; ", members.ToArray()));
    }
}
