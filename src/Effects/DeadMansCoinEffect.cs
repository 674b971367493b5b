using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // A coin is thrown when the fight starts. On heads the player is given one
    // extra respawn for the fight, which is taken back when the round or battle ends. If the
    // game does not revive the player on its own shortly after they fall, the revive is done
    // by hand. On tails the coin only shows its flip when the player dies.
    public sealed class DeadMansCoinEffect : MayhemEffect
    {
        // If the game has not revived a player holding the life shortly after death, do it by hand.
        private const float FallbackWait = 1.4f;
        private const float HeadsChance = 0.5f;

        private bool armed;
        private bool heads;
        /// <summary>
        /// Stays -1 whenever no life is granted, so TakeBack can tell whether the respawn count
        /// still holds the value written here.
        /// </summary>
        private int grantedValue = -1;    // respawn total we wrote; -1 = not granted
        private bool granted;
        private bool resolved;            // outcome display shown for this life
        private bool wasDown;
        private bool spentShown;
        private float downSince;

        protected override void OnRoundReset() { TakeBack(); armed = false; }
        protected override void OnBattleStart() { Arm(); }
        protected override void OnBattleEnd() { TakeBack(); armed = false; }
        protected override void End() { TakeBack(); }

        private bool Down => Data.dead || Data.health <= 0f;

        private void Arm()
        {
            // Undo any earlier grant first, so arming twice in a fight never stacks two extra
            // lives.
            TakeBack();
            armed = true;
            resolved = false;
            granted = false;
            wasDown = false;
            spentShown = false;
            // Deterministic for the round: both machines decide alike, bonus or not.
            heads = Rand.Unit(GameApi.ViewId(Data) * 7919 + Fight * 104729 + 17) <
                    Mathf.Min(HeadsChance + 0.05f * Synergy.Extra(Owner, Theme.Luck), 0.65f);
            if (Plugin.CoinLogs++ < 12) Plugin.Log.LogInfo("Dead Man's Coin: fight " + Fight + " -> " + (heads ? "heads" : "tails"));
            // No grant on tails, when the respawn field can't be reached, or when the player is
            // already down at arming.
            if (!heads || !GameApi.HasRespawnField || Down) return;
            grantedValue = GameApi.GetRespawns(Data.stats) + 1;
            GameApi.SetRespawns(Data.stats, grantedValue);
            granted = true;
        }

        private void TakeBack()
        {
            if (!granted) return;
            granted = false;
            if (Data == null || Data.stats == null || !GameApi.HasRespawnField) return;
            int cur = GameApi.GetRespawns(Data.stats);
            // Only undo if the count is still exactly what was written. If the game already spent
            // it, or something else changed it, it is left alone.
            if (cur == grantedValue && cur > 0) GameApi.SetRespawns(Data.stats, cur - 1);
        }

        protected override void Tick()
        {
            if (Data == null) return;
            if (!armed)
            {
                // Re-arms after a round reset once the fight is on and the player is up.
                if (BattleActive && !Down) Arm();
                return;
            }

            bool visible = GameApi.IsRespawning(Owner);
            // The count has fallen below the granted total, meaning the extra life was consumed.
            bool gone = granted && GameApi.HasRespawnField && GameApi.GetRespawns(Data.stats) < grantedValue;

            // The game is spending the granted life: show the win. If the count dropped while the
            // player is still up, put the granted life back.
            if (granted && !resolved)
            {
                if (visible) { granted = false; Show(true); return; }
                if (gone)
                {
                    if (Down) { granted = false; Show(true); return; }
                    GameApi.SetRespawns(Data.stats, grantedValue);
                }
            }

            if (!Down) { wasDown = false; return; }
            // Marks the first frame down; the fallback timer runs from here.
            if (!wasDown) { wasDown = true; downSince = Time.time; }

            if (resolved)
            {
                if (!spentShown && !visible)
                {
                    spentShown = true;
                    Fx.Pop(Owner.transform.position + Vector3.up * 1.4f, "coin used up", new Color(0.62f, 0.65f, 0.74f));
                    Sfx.Cue("dead_mans_coin", Owner.transform.position, 0.5f, 1f, 0f);
                }
                return;
            }
            if (visible) return;       // the game is reviving them
            // Tails shows its flip only once the player is fully dead, not merely at zero health.
            if (!heads) { if (Data.dead) Show(false); return; }

            // Nothing will respawn them and the coin promised otherwise: fall back.
            if (Time.time - downSince >= FallbackWait && BattleActive)
            {
                Plugin.Log.LogWarning("Dead Man's Coin: the game did not revive on its own, reviving by hand");
                // Cleared before reviving, so TakeBack will not remove a life the player has now
                // used.
                granted = false;
                Show(true);
                GameApi.Revive(Owner);
            }
        }

        private void Show(bool win)
        {
            resolved = true;
            Vector3 at = Owner.transform.position;
            CoinFlipFx.Spawn(at, win);
            Fx.Pop(at + Vector3.up * 2.2f, "COIN FLIP", new Color(1f, 0.88f, 0.3f));
            Sfx.PlayAt(Snd.Coin, at, 0.8f, 1f, 0f);
        }
    }
}
