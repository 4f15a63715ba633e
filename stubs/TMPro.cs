// Stand-in for TextMesh Pro (not on this machine): a text component that keeps its text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
        public void SetText(string sourceText) => text = sourceText;
    }
}
