/*
 * Relays card-effect results between clients in an online room, and runs them directly when
 * offline. Players travel as view IDs: ViewOf turns a player into an ID, or -1 for none, and Find
 * turns the ID back through a player list cached once per frame. Generic effects go through Event,
 * which looks up a handler registered under an integer code. Damage and knockback go to the client
 * that owns the victim, heals go to every client, and a bullet removal goes to the bullet's owner.
 * Join and Split pack float lists into the string payload that Event carries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace MildMayhem
{
    // These calls carry the results of the card effects to the other clients so
    // everybody sees the same game.
    public static class Net
    {
        /// <summary>
        /// Event codes used as keys into Handlers; Register and Event must use the same code for a
        /// handler to be found.
        /// </summary>
        public const int EvMeteors = 1;
        public const int EvStrike = 2;
        public const int EvBomb = 3;
        public const int EvDucks = 4;
        public const int EvPizza = 5;
        public const int EvBrimstone = 6;
        public const int EvRocket = 7;
        public const int EvCard = 8;

        /// <summary>
        /// Every registered handler has this shape; actor and target are resolved from view IDs on
        /// the receiving client, and either may be null when the ID was -1 or matched no player.
        /// </summary>
        internal delegate void Handler(Player actor, Player target, int seed, string data);
        /// <summary>
        /// Maps each event code to its handler; Register overwrites, so the last registration for a
        /// code wins.
        /// </summary>
        private static readonly Dictionary<int, Handler> Handlers = new Dictionary<int, Handler>();
        /// <summary>
        /// Maps a bullet's view ID to the Time.time before which another kill request for it is
        /// dropped.
        /// </summary>
        private static readonly Dictionary<int, float> Killed = new Dictionary<int, float>();

        // The player lookup is built once a frame.
        private static Player[] lookup = new Player[0];
        /// <summary>
        /// Starts at -1, which no frame count matches, so the first Find always loads the list.
        /// </summary>
        private static int lookupFrame = -1;
        /// <summary>
        /// Counts dispatches so that only the first eight are logged.
        /// </summary>
        private static int netLogs;

        internal static bool Online
        {
            // Any exception while asking Photon counts as offline, so callers take their local
            // paths.
            get { try { return Photon.Pun.PhotonNetwork.InRoom; } catch { return false; } }
        }

        internal static void Register(int code, Handler handler)
        {
            Handlers[code] = handler;
        }

        internal static int ViewOf(Player p)
        {
            if (p == null) { return -1; }
            // Returns -1 for a null player; Find maps any negative ID back to null, so a missing
            // actor or target round-trips as null.
            return GameApi.ViewId(p.GetComponent<CharacterData>());
        }

        internal static Player Find(int viewId)
        {
            if (viewId < 0) { return null; }
            // Refreshes the cached list at most once per frame; a player added later in the same
            // frame is found only from the next frame on.
            if (lookupFrame != Time.frameCount) { lookup = GameApi.Players(); lookupFrame = Time.frameCount; }
            for (int i = 0; i < lookup.Length; i++)
            {
                Player p = lookup[i];
                // Linear scan that works out each player's view ID again on every call.
                if (p != null && ViewOf(p) == viewId) { return p; }
            }
            return null;
        }

        internal static void Event(int code, Player actor, Player target, int seed, string data)
        {
            int av = ViewOf(actor), tv = ViewOf(target);
            // Normalised so the RPC payload never carries null.
            if (data == null) { data = ""; }
            if (Online)
            {
                try
                {
                    // Once the RPC is sent, this method returns without calling Dispatch itself.
                    NetworkingManager.RPC(typeof(Net), nameof(RpcEvent), code, av, tv, seed, data);
                    return;
                }
                catch (Exception e) { Guard.Report("net event", e); }
            }
            // Reached when offline, or when sending the RPC threw, so the effect still runs on
            // this client.
            Dispatch(code, av, tv, seed, data);
        }

        /// <summary>
        /// Receiving end of the RPC sent by Event; it passes the raw view IDs to Dispatch, which
        /// resolves them.
        /// </summary>
        [UnboundRPC]
        public static void RpcEvent(int code, int actor, int target, int seed, string data)
        {
            Dispatch(code, actor, target, seed, data);
        }

        private static void Dispatch(int code, int actor, int target, int seed, string data)
        {
            Handler h;
            // An unregistered code is ignored without a log.
            if (!Handlers.TryGetValue(code, out h)) { return; }
            try
            {
                if (netLogs++ < 8) { Plugin.Log.LogInfo("net event " + code + " from view " + actor); }
                // Exceptions from a handler are reported here and do not leave Dispatch.
                h(Find(actor), Find(target), seed, data ?? "");
            }
            catch (Exception e) { Guard.Report("net handler " + code, e); }
        }

        // ---------------------------------------------------------------- damage

        // The victim applies its own damage.
        internal static void Damage(Player victim, Vector2 damage, Vector2 position, Player source, bool lethal)
        {
            if (victim == null) { return; }
            // Applied on this client when offline or when it owns the victim; otherwise the damage
            // is forwarded to the owner.
            if (!Online || GameApi.IsMine(victim))
            {
                GameApi.ApplyDamage(victim, damage, position, source, lethal);
                return;
            }
            // Vectors are flattened to floats and players to view IDs for the RPC; a null source
            // is sent as -1.
            try { NetworkingManager.RPC(typeof(Net), nameof(RpcDamage), ViewOf(victim), damage.x, damage.y, position.x, position.y, ViewOf(source), lethal); }
            catch (Exception e) { Guard.Report("net damage", e); }
        }

        [UnboundRPC]
        public static void RpcDamage(int victim, float dx, float dy, float px, float py, int source, bool lethal)
        {
            Player v = Find(victim);
            // Every client receives the RPC, but only the client that owns the victim applies it.
            if (v == null || !GameApi.IsMine(v)) { return; }
            GameApi.ApplyDamage(v, new Vector2(dx, dy), new Vector2(px, py), Find(source), lethal);
        }

        // ------------------------------------------------------------------ heal

        internal static void Heal(Player target, float amount)
        {
            // Zero or negative amounts are dropped.
            if (target == null || amount <= 0f) { return; }
            // Unlike Damage and Knock, an online heal is sent without checking who owns the
            // target.
            if (Online)
            {
                try
                {
                    NetworkingManager.RPC(typeof(Net), nameof(RpcHeal), ViewOf(target), amount);
                    return;
                }
                catch (Exception e) { Guard.Report("net heal", e); }
            }
            GameApi.Heal(target, amount);
        }

        [UnboundRPC]
        public static void RpcHeal(int target, float amount)
        {
            Player t = Find(target);
            // There is no ownership check here, so each client that finds the target applies the
            // heal.
            if (t != null) { GameApi.Heal(t, amount); }
        }

        // ------------------------------------------------------------------ knock

        internal static void Knock(Player victim, Vector2 impulse, Player slamSource = null)
        {
            if (victim == null) { return; }
            // Same ownership rule as Damage: apply locally when offline or when this client owns
            // the victim, otherwise forward.
            if (!Online || GameApi.IsMine(victim))
            {
                ApplyKnock(victim, impulse, slamSource);
                return;
            }
            try { NetworkingManager.RPC(typeof(Net), nameof(RpcKnock), ViewOf(victim), impulse.x, impulse.y, ViewOf(slamSource)); }
            catch (Exception e) { Guard.Report("net knock", e); }
        }

        [UnboundRPC]
        public static void RpcKnock(int victim, float vx, float vy, int source)
        {
            Player v = Find(victim);
            if (v == null || !GameApi.IsMine(v)) { return; }
            ApplyKnock(v, new Vector2(vx, vy), Find(source));
        }

        private static void ApplyKnock(Player victim, Vector2 impulse, Player slamSource)
        {
            // Players without CharacterData are skipped.
            if (victim.GetComponent<CharacterData>() == null) { return; }
            GameApi.ForceVictim(victim, impulse);
            // When a slam source is given, SlamWatch is started for the victim with that source.
            if (slamSource != null) { Effects.SlamWatch.Start(victim, slamSource); }
        }

        // -------------------------------------------------------------- bullets

        // Removes a bullet on its owner's client, throttled per bullet so many
        // kills at once cannot flood the room.
        internal static void KillBullet(Photon.Pun.PhotonView view)
        {
            if (view == null) { return; }
            int id = view.ViewID;
            float now = Time.time;
            float next;
            // Example: a kill at time 10 stores 11.5, so a second call at 11.0 returns here and
            // one at 11.6 sends again.
            if (Killed.TryGetValue(id, out next) && now < next) { return; }
            Killed[id] = now + 1.5f;
            // Once more than 200 IDs are stored, the entries whose window has passed are pruned;
            // the keys are collected first because a dictionary cannot be changed while it is
            // enumerated.
            if (Killed.Count > 200)
            {
                List<int> old = new List<int>();
                foreach (KeyValuePair<int, float> kv in Killed) { if (kv.Value < now) { old.Add(kv.Key); } }
                foreach (int id2 in old) { Killed.Remove(id2); }
            }
            try { NetworkingManager.RPC(typeof(Net), nameof(RpcKill), id); }
            catch (Exception e) { Guard.Report("net kill", e); }
        }

        [UnboundRPC]
        public static void RpcKill(int viewId)
        {
            Photon.Pun.PhotonView v = Photon.Pun.PhotonView.Find(viewId);
            // Only the client that owns the bullet's view destroys it.
            if (v == null || !v.IsMine) { return; }
            // If the network destroy throws, the object is destroyed locally.
            try { Photon.Pun.PhotonNetwork.Destroy(v.gameObject); }
            catch { UnityEngine.Object.Destroy(v.gameObject); }
        }

        // ----------------------------------------------------------- string data

        internal static string Join(params float[] values)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                // The format "0.###" keeps up to three decimals with a dot whatever the culture,
                // e.g. Join(1.5f, 2.25678f) gives "1.5,2.257".
                if (i > 0) { sb.Append(','); sb.Append(values[i].ToString("0.###", CultureInfo.InvariantCulture)); }
                else { sb.Append(values[i].ToString("0.###", CultureInfo.InvariantCulture)); }
            }
            return sb.ToString();
        }

        internal static float[] Split(string data)
        {
            if (string.IsNullOrEmpty(data)) { return new float[0]; }
            string[] parts = data.Split(',');
            List<float> values = new List<float>(parts.Length);
            for (int i = 0; i < parts.Length; i++)
            {
                float v;
                // Unparseable parts are skipped, so later values shift left: "1,x,3" gives {1, 3}.
                if (float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) { values.Add(v); }
            }
            return values.ToArray();
        }
    }
}
