// Stand-ins for TextMeshPro (TMPro) and Unity's UI (UnityEngine.UI), not the real ones: texts that hold their
// words and colour, and buttons.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
        public Color color = Color.white;
        public void SetText(string words) => text = words;
    }

    public class TMP_InputField : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
    }
}
