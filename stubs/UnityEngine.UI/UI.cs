// Stand-in for the Unity engine's UnityEngine.UI components (Graphic, Image, RawImage, Text,
// Selectable, Button, ScrollRect, layout groups). Nothing is drawn: they hold what the game
// sets, and Button.onClick is a real UnityEvent.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool preserveAspect;
        /// <summary>
        /// Does nothing here; the engine's Image resizes its RectTransform to the native size of
        /// its sprite.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : Graphic
    {
        public Texture2D texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : Behaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public Transition transition = Transition.ColorTint;
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing;
    }

    public class VerticalLayoutGroup : Behaviour
    {
        public float spacing;
    }
}
