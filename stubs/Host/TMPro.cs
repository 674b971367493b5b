// Stand-in for TextMesh Pro's UI text component, and the SelectionEffects namespace the plugin imports.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
        public float fontSize;
    }
}

namespace SelectionEffects
{
    internal class Namespace
    {
    }
}
