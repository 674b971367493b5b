/*
 * Defines a card of tier Wild with a PoisonGreen theme, a description and three display stat rows.
 * The card changes no stats in SetupCard. When it is added to a player, it plays the
 * "hatsune_miku" sound cue at the player's position and then applies MmMikuEffect to that player,
 * passing along the gun, ammo, character data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;

namespace MildMayhem.Cards
{
    public sealed class HatsuneMikuCard : MayhemCard
    {
        protected override string Id { get { return "hatsune_miku"; } }
        protected override string Title { get { return "Hatsune Miku"; } }
        protected override string Desc { get { return "Every 12 seconds Miku gives a 5 second concert: musical notes fly at your enemy and you run faster."; } }
        protected override Tier Level { get { return Tier.Wild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.PoisonGreen; } }
        protected override CardInfoStat[] StatList
        {
            // These stat rows are display text only: the numbers are strings passed to Stat, and
            // nothing in this class reads them back.
            get { return new[] { Stat(true, "Notes per concert", "22"), Stat(true, "Damage per note", "4%"), Stat(true, "Speed during concert", "+25%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("hatsune_miku", player.transform.position);
            MayhemEffect.Apply<MmMikuEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
