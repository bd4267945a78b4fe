// Stand-in for the TextMesh Pro package (TMPro): text components and the input field. Nothing
// is drawn: they hold the text, colour and size the game sets.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;
        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
        public void SetText(string value) { text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onValueChanged = new SubmitEvent();
        public int characterLimit;
        string _text = "";
        public string text { get { return _text; } set { _text = value ?? ""; onValueChanged.Invoke(_text); } }
    }
}
