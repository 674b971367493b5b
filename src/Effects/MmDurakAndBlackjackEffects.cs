/*
 * Two card-game effects hook the shot pipeline's Modify and draw a seeded card on the first bullet
 * of each volley. Durak picks a trump suit at each battle start, and a volley whose drawn suit
 * matches it gets extra damage on every bullet. Blackjack adds each draw to a running hand: 21
 * triples the queued multiplier, going over 21 halves it, and blocking with 17 to 21 queues 1.8.
 * The queued multiplier is moved into volleyBonus on the first bullet of each volley, applied to
 * all that volley's bullets, and then reset to 1.
 */
using System;
using UnityEngine;
using MildMayhem.Visuals;
using SelectionEffects;

namespace MildMayhem.Effects
{
    public sealed class MmDurakEffect : MayhemEffect
    {
        private int trump, draws;
        /// <summary>
        /// trumpShot is set on the first bullet of a volley and kept for the rest, so all bullets
        /// in a volley share one draw.
        /// </summary>
        private bool trumpShot;
        private static readonly string[] Suits = { "Spades", "Hearts", "Diamonds", "Clubs" };
        private static readonly string[] Ranks = { "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

        protected override void Begin() { Pipeline.Modify += Mod; }
        protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }

        protected override void OnBattleStart()
        {
            if (Dead) return;
            // The trump seed depends only on ViewId and Fight, so it stays fixed for the whole
            // fight.
            trump = Rand.Make(GameApi.ViewId(Data) * 6007 + Fight * 41).Next(4);
            Fx.Pop(Owner.transform.position + Vector3.up * 1.8f, "TRUMP: " + Suits[trump], new Color(1f, 0.9f, 0.5f));
            Sfx.Cue("durak", Owner.transform.position, 0.45f);
        }

        private void Mod(ShotContext c)
        {
            if (c.FirstInVolley)
            {
                System.Random r = Rand.Make(GameApi.ViewId(Data) * 7507 + ++draws * 131 + Fight * 3);
                int suit = r.Next(4), rank = r.Next(9);
                // Only the suit decides the bonus; the rank is used only for the label.
                trumpShot = suit == trump;
                if (trumpShot) { Fx.Pop(Pipeline.Muzzle + Vector3.up * 0.8f, Ranks[rank] + " " + Suits[suit], new Color(1f, 0.85f, 0.3f)); Sfx.Cue("durak", Pipeline.Muzzle, 0.4f, 1.3f); }
            }
            if (!trumpShot) return;
            // Scale 1 gives 2.5× damage, and the 1.5 cap stops it at 3.25×.
            c.DamageMult *= 1f + 1.5f * Mathf.Min(Scale, 1.5f);
            Vfx.Skin(c.Bullet, Kind.Panel, new Color(1f, 0.95f, 0.8f), 1.3f, 360f, 0f, Kind.Dot, null, 0.4f, Kind.Star, null, 4, true, false);
        }
    }

    public sealed class MmBlackjackEffect : MmBlockEffect
    {
        /// <summary>
        /// Ten-valued cards appear four times in 13 and an ace only counts 11, so a draw averages
        /// about 7.3.
        /// </summary>
        private static readonly int[] Deck = { 2, 3, 4, 5, 6, 7, 8, 9, 10, 10, 10, 10, 11 };
        private int hand, draws;
        /// <summary>
        /// next is the multiplier queued for the coming volley, while volleyBonus is the one
        /// applying to the current volley's bullets.
        /// </summary>
        private float next = 1f, volleyBonus = 1f;

        protected override float Cooldown { get { return 1.5f; } }
        protected override void Begin() { base.Begin(); Pipeline.Modify += Mod; }
        protected override void End() { base.End(); if (Pipeline != null) Pipeline.Modify -= Mod; }
        /// <summary>
        /// A round reset clears the hand and the queued multiplier but leaves volleyBonus as it
        /// was.
        /// </summary>
        protected override void OnRoundReset() { base.OnRoundReset(); hand = 0; next = 1f; }

        protected override void OnBlock()
        {
            // Standing sets next to 1.8, replacing rather than multiplying any queued value, and
            // every block empties the hand.
            if (hand >= 17 && hand <= 21) { next = 1.8f; Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "STAND " + hand, new Color(0.6f, 1f, 0.7f)); Sfx.Cue("blackjack", Owner.transform.position, 0.45f, 1.2f); }
            hand = 0;
        }

        private void Mod(ShotContext c)
        {
            if (c.FirstInVolley)
            {
                System.Random r = Rand.Make(GameApi.ViewId(Data) * 8209 + ++draws * 197 + Fight * 5);
                // A hand of 15 drawing 6 reaches 21 and triples next, so a queued 1.8 becomes 5.4;
                // drawing 10 instead goes to 25, busts and halves next.
                hand += Deck[r.Next(Deck.Length)];
                Vector3 at = Pipeline.Muzzle + Vector3.up * 0.9f;
                if (hand == 21) { next *= 3f; hand = 0; Fx.Pop(at, "BLACKJACK!", new Color(1f, 0.9f, 0.3f)); Sfx.Cue("blackjack", Pipeline.Muzzle, 0.6f); }
                else if (hand > 21) { next *= 0.5f; hand = 0; Fx.Pop(at, "BUST", new Color(1f, 0.4f, 0.4f)); Sfx.Cue("blackjack", Pipeline.Muzzle, 0.4f, 0.6f); }
                else if (hand >= 15) Fx.Pop(at, hand.ToString(), new Color(0.9f, 0.9f, 1f));
            }
            // This runs after the draw, so a blackjack or bust scales the very volley that drew
            // it, together with any stand queued earlier.
            if (c.FirstInVolley) { volleyBonus = next; next = 1f; }
            // A multiplier of 1 leaves the bullet untouched.
            if (Mathf.Approximately(volleyBonus, 1f)) return;
            c.DamageMult *= volleyBonus;
            // Only boosts get the gold skin; a bust's 0.5 lowers damage without changing the look.
            if (volleyBonus > 1f)
                Vfx.Skin(c.Bullet, Kind.Panel, new Color(1f, 0.9f, 0.5f), 1.3f, 360f, 0f, Kind.Dot, null, 0.4f, Kind.Star, null, 4, true, false);
        }
    }
}
