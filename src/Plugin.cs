/*
 * Entry point of the plugin. It reads the settings into static flags, adds the three custom
 * rarities, builds every card type, and attaches game-mode hooks to the effect, reroll and odds
 * systems. Unity calls Awake before Start, so the flags and rarities are in place before any card
 * is built. Start also sets up the network events and runs an API check before the menu and hooks
 * are registered. Through those hooks, per-round and per-game state is reset, card odds are
 * applied at game and pick start, and rerolls are processed before a battle begins.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using MildMayhem.Cards;
using MildMayhem.Effects;
using MildMayhem.Visuals;
using RarityLib.Utils;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnboundLib;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using UnboundLib.Utils.UI;
using UnityEngine;

namespace MildMayhem
{
    /// <summary>
    /// BepInEx loads this plugin only into the named game process, and only after the two listed
    /// plugins, whose APIs Awake and Start use.
    /// </summary>
    [BepInPlugin(Guid, "Mild Mayhem", Version)]
    [BepInDependency("com.willis.rounds.unbound")]
    [BepInDependency("root.rarity.lib")]
    [BepInProcess("Rounds.exe")]
    public sealed class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Identifier by which BepInEx knows the plugin; Version is also written into the startup
        /// log.
        /// </summary>
        public const string Guid = "com.calrorel.mildmayhem";
        public const string Version = "2.1.1";
        private const string ModName = "Mild Mayhem";

        /// <summary>
        /// Set first thing in Awake; until then it is null.
        /// </summary>
        internal static ManualLogSource Log;
        /// <summary>
        /// An "Assets" folder beside the plugin's own assembly file.
        /// </summary>
        internal static string AssetDir;

        /// <summary>
        /// Static copies of the config entries, set in Awake; the menu toggles later change
        /// EffectsOn, SkinsOn and SoundOn, while EqualizeAll and SoundVolume are set only in Awake
        /// here.
        /// </summary>
        internal static bool EffectsOn = true;
        internal static bool SkinsOn = true;
        internal static bool SoundOn = true;
        internal static bool EqualizeAll = true;
        internal static float SoundVolume = 0.35f;

        /// <summary>
        /// Plays cards with several art frames as an animation. Unlike the flags above it has no
        /// config entry.
        /// </summary>
        internal static bool AnimatedArt = true;

        /// <summary>
        /// Dead Man's Coin throws logged so far; it logs its first 12.
        /// </summary>
        internal static int CoinLogs;

        /// <summary>
        /// A fixed number written to the startup log; it is not counted from the BuildCard calls.
        /// </summary>
        internal const int CardCount = 100;

        /// <summary>
        /// Kept so that the menu toggles can write changes back to the config.
        /// </summary>
        private static ConfigEntry<bool> effectsEntry;
        private static ConfigEntry<bool> skinsEntry;
        private static ConfigEntry<bool> soundEntry;
        private static ConfigEntry<bool> equalEntry;

        private void Awake()
        {
            Log = Logger;
            AssetDir = Path.Combine(Path.GetDirectoryName(Info.Location), "Assets");

            effectsEntry = Config.Bind("Visuals", "VisualEffects", true, "Show particles, trails and pop-up texts for the cards. Gameplay is not affected.");
            skinsEntry = Config.Bind("Visuals", "CustomBulletLooks", true, "Replace bullet looks with the card specific ones. Turn off to keep vanilla bullets.");
            soundEntry = Config.Bind("Visuals", "SoundEffects", true, "Play the small sound effects of the cards.");
            equalEntry = Config.Bind("CardOdds", "EqualizeAllCards", true, "Give every card in the draw pool (also cards of other mods) the same chance as a Common card. Cards that other mods weighted themselves are left alone. Turn off to keep their original odds.");
            // The static copies are read right after binding, so a fresh config gives the defaults
            // passed to Bind.
            EqualizeAll = equalEntry.Value;
            // Values outside 0 to 1 are clamped, e.g. 1.4 becomes 1; this entry is not kept, so
            // the volume is read only here.
            SoundVolume = Mathf.Clamp(Config.Bind("Visuals", "SoundVolume", 0.35f, "Master volume of all Mild Mayhem sound effects (0 to 1). Lower it if the effects are too loud next to the game.").Value, 0f, 1f);
            SkinsOn = skinsEntry.Value;
            SoundOn = soundEntry.Value;
            EffectsOn = effectsEntry.Value;

            // Three colours, one per tier, kept apart from the vanilla Common, Uncommon and Rare.
            RarityUtils.AddRarity("Mild", 1f, new Color(0.55f, 0.90f, 0.85f), new Color(0.15f, 0.30f, 0.30f));
            RarityUtils.AddRarity("Wild", 1f, new Color(0.45f, 0.65f, 1f), new Color(0.20f, 0.25f, 0.45f));
            RarityUtils.AddRarity("Mayhem", 1f, new Color(1f, 0.65f, 0.25f), new Color(0.45f, 0.25f, 0.10f));
        }

        private void Update()
        {
            // CardOdds.Poll runs once per frame for as long as the plugin lives.
            CardOdds.Poll();
        }

        private void Start()
        {
            // Network events are set up before any card is built.
            NetEvents.Init();
            // A failing audit only logs a warning, and card registration goes on.
            try { ApiAudit.Run(); }
            catch (Exception e) { Log.LogWarning("audit failed: " + e.Message); }

            // ----------------------------------------------------------- signature Mild (7)
            CustomCard.BuildCard<SneezingFitCard>();
            // Each BuildCard call registers one card type, grouped by tier as the section comments
            // show.
            CustomCard.BuildCard<BananaPeelCard>();
            CustomCard.BuildCard<CannonballPotatoCard>();
            CustomCard.BuildCard<RunningStartCard>();
            CustomCard.BuildCard<CoinFlipCard>();
            CustomCard.BuildCard<PanicButtonCard>();
            CustomCard.BuildCard<WobblyRoundsCard>();
            // ----------------------------------------------------------- signature Wild (10)
            CustomCard.BuildCard<HatsuneMikuCard>();
            CustomCard.BuildCard<PunchCardCard>();
            CustomCard.BuildCard<SlowBurnCard>();
            CustomCard.BuildCard<RubberDuckRampageCard>();
            CustomCard.BuildCard<SkyIsFallingCard>();
            CustomCard.BuildCard<PinataPanicCard>();
            CustomCard.BuildCard<BoomerangBulletsCard>();
            CustomCard.BuildCard<MrMeeseeksCard>();
            CustomCard.BuildCard<MasterSwordCard>();
            CustomCard.BuildCard<PokeBallCard>();
            // --------------------------------------------------------- signature Mayhem (4)
            CustomCard.BuildCard<BrimstoneCard>();
            CustomCard.BuildCard<SingularityCard>();
            CustomCard.BuildCard<EchoChamberCard>();
            CustomCard.BuildCard<SlotMachineCard>();
            // --------------------------------------------------------- pool filler Mild (17)
            CustomCard.BuildCard<PartyPopperCard>();
            CustomCard.BuildCard<LightningRodCard>();
            CustomCard.BuildCard<BeeSwarmCard>();
            CustomCard.BuildCard<SnowballEffectCard>();
            CustomCard.BuildCard<FourLeafCloverCard>();
            CustomCard.BuildCard<CowFromAboveCard>();
            CustomCard.BuildCard<LighterCard>();
            CustomCard.BuildCard<TimeBubbleCard>();
            CustomCard.BuildCard<CampfireCard>();
            CustomCard.BuildCard<TickingTimeBombCard>();
            CustomCard.BuildCard<TableflipCard>();
            CustomCard.BuildCard<D100Card>();
            CustomCard.BuildCard<OnlyClaudeKnowsCard>();
            CustomCard.BuildCard<HeavyMetalCard>();
            CustomCard.BuildCard<QuickFingersCard>();
            CustomCard.BuildCard<MarathonRunnerCard>();
            CustomCard.BuildCard<AnchorCard>();
            // -------------------------------------------------------- pool filler Wild (43)
            CustomCard.BuildCard<OverstuffedMagazineCard>();
            CustomCard.BuildCard<LongBarrelCard>();
            CustomCard.BuildCard<BunnyHopCard>();
            CustomCard.BuildCard<ThickSkinCard>();
            CustomCard.BuildCard<MarksmanCard>();
            CustomCard.BuildCard<FeatherweightCard>();
            CustomCard.BuildCard<SecondWindCard>();
            CustomCard.BuildCard<AdrenalineCard>();
            CustomCard.BuildCard<PackedLunchCard>();
            CustomCard.BuildCard<OpeningRushCard>();
            CustomCard.BuildCard<RageMeterCard>();
            CustomCard.BuildCard<UnderdogCard>();
            CustomCard.BuildCard<CollectorCard>();
            CustomCard.BuildCard<GrudgeCard>();
            CustomCard.BuildCard<CounterSparkCard>();
            CustomCard.BuildCard<TripleTapCard>();
            CustomCard.BuildCard<ShrapnelCard>();
            CustomCard.BuildCard<QuickDrawCard>();
            CustomCard.BuildCard<PocketWatchCard>();
            CustomCard.BuildCard<RailgunRoundCard>();
            CustomCard.BuildCard<PowerShotCard>();
            CustomCard.BuildCard<ClusterShotCard>();
            CustomCard.BuildCard<SpiralBurstCard>();
            CustomCard.BuildCard<AxeThrowCard>();
            CustomCard.BuildCard<BladestormCard>();
            CustomCard.BuildCard<TeslaCoilCard>();
            CustomCard.BuildCard<BlackMagnetCard>();
            CustomCard.BuildCard<SmokeScreenCard>();
            CustomCard.BuildCard<HailstormCard>();
            CustomCard.BuildCard<SunBeamCard>();
            CustomCard.BuildCard<AnvilDropCard>();
            CustomCard.BuildCard<AirStrikeCard>();
            CustomCard.BuildCard<ToxicRainCard>();
            CustomCard.BuildCard<SentryGunCard>();
            CustomCard.BuildCard<FireOrbitCard>();
            CustomCard.BuildCard<VampireBatCard>();
            CustomCard.BuildCard<MedicDropCard>();
            CustomCard.BuildCard<LastGiftCard>();
            CustomCard.BuildCard<DurakCard>();
            CustomCard.BuildCard<BlackjackCard>();
            CustomCard.BuildCard<MonopolyCard>();
            CustomCard.BuildCard<JustMonikaCard>();
            CustomCard.BuildCard<RocketLauncherCard>();
            // ------------------------------------------------------- pool filler Mayhem (19)
            CustomCard.BuildCard<SmashBrosCard>();
            CustomCard.BuildCard<FreddyCard>();
            CustomCard.BuildCard<AllStatsUpCard>();
            CustomCard.BuildCard<TakeEverythingCard>();
            CustomCard.BuildCard<EnergyDrinkCard>();
            CustomCard.BuildCard<ZapCard>();
            CustomCard.BuildCard<HomingBirdCard>();
            CustomCard.BuildCard<TrapsCard>();
            CustomCard.BuildCard<PirateCard>();
            CustomCard.BuildCard<FireworkLauncherCard>();
            CustomCard.BuildCard<BulletEaterCard>();
            CustomCard.BuildCard<LeechFangCard>();
            CustomCard.BuildCard<IronWillCard>();
            CustomCard.BuildCard<RubberRoundsCard>();
            CustomCard.BuildCard<LastStandCard>();
            CustomCard.BuildCard<ChainZapCard>();
            CustomCard.BuildCard<StormCallerCard>();
            CustomCard.BuildCard<MineLayerCard>();
            CustomCard.BuildCard<NovaBlockCard>();
            // --------------------------------------------------------------------------- 100

            Unbound.RegisterCredits(ModName, new[] { "CalroRel" }, new[] { "Website" }, new[] { "https://calrorel.de" });
            // The menu's open action does nothing; BuildMenu fills in its contents.
            Unbound.RegisterMenu(ModName, () => { }, BuildMenu, null, true);

            // Each hook is a coroutine that the game-mode manager runs at the named phase.
            GameModeManager.AddHook("RoundStart", ResetRound);
            GameModeManager.AddHook("GameStart", ResetGame);
            GameModeManager.AddHook("PickStart", PickStart);
            // HookName reads the hook name from a GameModeHooks field when that field exists;
            // otherwise the literal is used.
            string pickEnd = HookName("HookPickEnd") ?? "PickEnd";
            GameModeManager.AddHook(pickEnd, PickEnd);
            string battle = HookName("HookBattleStart") ?? "BattleStart";
            GameModeManager.AddHook(battle, BattleStart);
            int ends = 0;
            foreach (string field in new[] { "HookPointEnd", "HookRoundEnd" })
            {
                // The fallback drops the "Hook" prefix, so "HookPointEnd" becomes "PointEnd";
                // BattleEnd is attached to both the point-end and the round-end hook.
                GameModeManager.AddHook(HookName(field) ?? field.Substring(4), BattleEnd);
                ends++;
            }
            // ends is always 2, one for each name in the array.
            Log.LogInfo("Mild Mayhem " + Version + ": " + CardCount + " cards registered, battle hook " + battle + ", pick end hook " + pickEnd + ", end hooks " + ends);
        }

        private static void BuildMenu(GameObject menu)
        {
            MenuHandler.CreateText(ModName, menu, out _, 60);
            MenuHandler.CreateText("Visual and sound switches. They never change gameplay.", menu, out _, 30);
            // Each toggle sets the static flag for immediate use and the config entry so that the
            // choice is saved.
            MenuHandler.CreateToggle(EffectsOn, "Visual effects", menu, value => { EffectsOn = value; effectsEntry.Value = value; }, 50);
            MenuHandler.CreateToggle(SkinsOn, "Custom bullet looks", menu, value => { SkinsOn = value; skinsEntry.Value = value; }, 50);
            MenuHandler.CreateToggle(SoundOn, "Sound effects", menu, value => { SoundOn = value; soundEntry.Value = value; }, 50);
        }

        private void OnApplicationQuit()
        {
            Vfx.Quitting = true;
        }

        private static string HookName(string field)
        {
            // Only a public static field is found; null comes back if it is missing or does not
            // hold a string.
            FieldInfo f = typeof(GameModeHooks).GetField(field, BindingFlags.Public | BindingFlags.Static);
            if (f == null) { return null; }
            return f.GetValue(null) as string;
        }

        private static IEnumerator ResetRound(IGameModeHandler gm)
        {
            MayhemEffect.ResetAllForNewRound();
            yield break;
        }

        private static IEnumerator ResetGame(IGameModeHandler gm)
        {
            // A new game destroys all effects, resets rerolls and starts new odds, then applies
            // the odds, in that order.
            MayhemEffect.DestroyAll();
            CardRerolls.ResetGame();
            CardOdds.NewGame();
            CardOdds.Apply();
            yield break;
        }

        private static IEnumerator PickStart(IGameModeHandler gm)
        {
            // Odds are applied again at every pick start.
            CardOdds.Apply();
            yield break;
        }

        private static IEnumerator PickEnd(IGameModeHandler gm)
        {
            // Runs when the pick phase closes, before the battle starts.
            yield return CardRerolls.Process();
        }

        private static IEnumerator BattleStart(IGameModeHandler gm)
        {
            // Rerolls still pending at battle start are run through the same Process coroutine
            // that PickEnd waits on, before BlockHooks.Ensure and MayhemEffect.BattleStarted.
            if (CardRerolls.Pending) { yield return CardRerolls.Process(); }
            BlockHooks.Ensure();
            MayhemEffect.BattleStarted();
        }

        private static IEnumerator BattleEnd(IGameModeHandler gm)
        {
            MayhemEffect.BattleEnded();
            yield break;
        }
    }
}
