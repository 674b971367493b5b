using UnityEngine;

namespace MildMayhem;

/// <summary>Static effect helpers. Fx.Pop spawns a floating colored word at a world
/// position - visual feedback for status buildups. Uses a dynamic OS font with a TextMesh.</summary>
internal static class Fx
{
    private static Font font;
    private static bool fontTried;

    public static void Pop(Vector3 worldPos, string text, Color color)
    {
        if (Visuals.Vfx.Off) return;
        try
        {
            // fontTried makes font creation run at most once, so a failed load is not retried on
            // every pop.
            if (font == null && !fontTried) { fontTried = true; font = LoadFont(); }
            if (font == null) return; // no usable font => silently skip; mod feedback is cosmetic
            var go = new GameObject("MildMayhem_Pop") { transform = { position = worldPos } };
            var tm = go.AddComponent<TextMesh>();
            tm.text = text; tm.font = font; tm.fontSize = 48; tm.characterSize = 0.12f;
            tm.anchor = TextAnchor.MiddleCenter; tm.color = color;
            // The renderer needs the font's own material to show the glyphs.
            go.GetComponent<MeshRenderer>().material = font.material;
            go.GetComponent<MeshRenderer>().sortingOrder = 500;
            go.AddComponent<Floater>();
            // The text lives 1.2 s and rises 1.2 units/s, so it climbs about 1.44 units in total.
            Object.Destroy(go, 1.2f);
        }
        catch { /* never let a cosmetic fx throw into a card's frame */ }
    }

    private static Font LoadFont()
    {
        try { return Font.CreateDynamicFontFromOSFont("Arial", 48); } catch { }
        return null;
    }

    private sealed class Floater : MonoBehaviour
    {
        private void Update() { transform.position += Vector3.up * (1.2f * Time.deltaTime); }
    }
}
