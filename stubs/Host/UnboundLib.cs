// Stand-in for UnboundLib: custom cards, card manager, credits and menus, menu widgets, game-mode hooks and RPCs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace UnboundLib
{
    public static class Unbound
    {
        public static readonly List<(string modName, string[] credits, string[] linkTexts, string[] linkURLs)> Credits =
            new List<(string modName, string[] credits, string[] linkTexts, string[] linkURLs)>();

        public static readonly List<(string name, Action<GameObject> builder)> Menus = new List<(string name, Action<GameObject> builder)>();

        public static void RegisterCredits(string modName, string[] credits = null, string[] linkTexts = null, string[] linkURLs = null)
        {
            Credits.Add((modName, credits, linkTexts, linkURLs));
        }

        public static void RegisterMenu(string name, UnityAction buttonAction, Action<GameObject> guiAction, GameObject parent = null, bool showInPauseMenu = false)
        {
            Menus.Add((name, guiAction));
        }

        // Opens the menu registered under name: a new object the menu's builder fills. Null when no menu has that name.
        public static GameObject BuildMenu(string name)
        {
            foreach (var menu in Menus)
            {
                if (menu.name != name) continue;
                var go = new GameObject(name);
                if (menu.builder != null) menu.builder(go);
                return go;
            }
            return null;
        }
    }
}

namespace UnboundLib.Cards
{
    public abstract class CustomCard : MonoBehaviour
    {
        protected abstract string GetTitle();
        protected abstract string GetDescription();
        protected abstract CardInfoStat[] GetStats();
        protected abstract CardInfo.Rarity GetRarity();
        protected abstract GameObject GetCardArt();
        protected abstract CardThemeColor.CardThemeColorType GetTheme();

        public virtual string GetModName()
        {
            return "Modded";
        }

        public virtual void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public abstract void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats);

        // Builds the card's template object as the game builds its own (CardChoice.CardTemplate) with the card
        // itself on it; fills CardInfo's name and rarity from the getters, runs SetupCard on the template and
        // adds the card to CardChoice.instance.cards and CardManager.activeCards.
        public static void BuildCard<T>() where T : CustomCard
        {
            var go = CardChoice.CardTemplate(typeof(T).Name);
            var info = go.GetComponent<CardInfo>();
            var cardStats = go.GetComponent<ApplyCardStats>();
            var gun = go.GetComponent<Gun>();
            var statModifiers = go.GetComponent<CharacterStatModifiers>();
            var block = go.GetComponent<Block>();
            T card = go.AddComponent<T>();

            info.cardName = card.GetTitle();
            info.rarity = card.GetRarity();
            // The description, stats, art and theme are made as the game asks for them; the stand-in shows no card
            // face, so it keeps none of them.
            card.GetDescription();
            card.GetStats();
            card.GetCardArt();
            card.GetTheme();
            go.name = info.cardName;

            card.SetupCard(info, gun, cardStats, statModifiers, block);

            CardChoice.instance.cards.Add(info);
            Utils.CardManager.Add(info);
        }
    }
}

namespace UnboundLib.Utils
{
    public static class CardManager
    {
        private static readonly List<CardInfo> active = new List<CardInfo>();

        public static List<CardInfo> activeCards
        {
            get { return active; }
        }

        internal static void Add(CardInfo card)
        {
            active.Add(card);
        }
    }
}

namespace UnboundLib.Utils.UI
{
    public static class MenuHandler
    {
        public static GameObject CreateText(string text, GameObject parent, out TextMeshProUGUI uGUI, int fontSize = 76)
        {
            var go = new GameObject("Text");
            if (parent != null) go.transform.SetParent(parent.transform, false);
            uGUI = go.AddComponent<TextMeshProUGUI>();
            uGUI.text = text;
            uGUI.fontSize = fontSize;
            return go;
        }

        public static GameObject CreateToggle(bool value, string text, GameObject parent, UnityAction<bool> onValueChangedAction, int fontSize = 60)
        {
            var go = new GameObject("Toggle");
            if (parent != null) go.transform.SetParent(parent.transform, false);
            var toggle = go.AddComponent<Toggle>();
            toggle.isOn = value;
            toggle.text = text;
            toggle.onValueChanged = onValueChangedAction;
            return go;
        }
    }

    // A menu check box: Set is a click that lands on value.
    public class Toggle : MonoBehaviour
    {
        public bool isOn;
        public string text;
        public UnityAction<bool> onValueChanged;

        public void Set(bool value)
        {
            isOn = value;
            if (onValueChanged != null) onValueChanged(value);
        }
    }
}

namespace UnboundLib.GameModes
{
    public interface IGameModeHandler
    {
    }

    public static class GameModeHooks
    {
        public const string HookRoundEnd = "RoundEnd";
        public const string HookPointEnd = "PointEnd";
        public const string HookPickEnd = "PickEnd";
        public const string HookBattleStart = "BattleStart";
    }

    public static class GameModeManager
    {
        private sealed class Handler : IGameModeHandler
        {
        }

        private static readonly Dictionary<string, List<Func<IGameModeHandler, IEnumerator>>> hooks =
            new Dictionary<string, List<Func<IGameModeHandler, IEnumerator>>>(StringComparer.OrdinalIgnoreCase);

        public static IGameModeHandler CurrentHandler { get; set; } = new Handler();

        public static void AddHook(string key, Func<IGameModeHandler, IEnumerator> action)
        {
            if (key == null || action == null) return;
            List<Func<IGameModeHandler, IEnumerator>> list;
            if (!hooks.TryGetValue(key, out list)) hooks[key] = list = new List<Func<IGameModeHandler, IEnumerator>>();
            list.Add(action);
        }

        // The host reaching a hook point: each hook of key, in the order added, runs to its end.
        public static IEnumerator TriggerHook(string key)
        {
            List<Func<IGameModeHandler, IEnumerator>> list;
            if (key == null || !hooks.TryGetValue(key, out list)) yield break;
            foreach (var hook in list.ToArray())
            {
                var run = hook(CurrentHandler);
                if (run != null) yield return run;
            }
        }
    }
}

namespace UnboundLib.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnboundRPCAttribute : Attribute
    {
    }

    public static class NetworkingManager
    {
        // Runs the [UnboundRPC] public static method of that name on targetType here; the sender is
        // one of the clients that receive it. Each call is traced on the console as "rpc Type.Method(args)".
        public static void RPC(Type targetType, string methodName, params object[] data)
        {
            Console.WriteLine("rpc " + targetType.Name + "." + methodName + "(" + string.Join(", ", data) + ")");
            MethodInfo found = null;
            foreach (var m in targetType.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == methodName && m.GetCustomAttributes(typeof(UnboundRPCAttribute), false).Length > 0) { found = m; break; }
            if (found == null) throw new MissingMethodException(targetType.FullName, methodName);
            found.Invoke(null, data);
        }
    }
}
