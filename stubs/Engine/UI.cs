// Stand-in for Unity's UI, events, event system and scene management namespaces: the members the
// scripts call. A button's onClick is what the player's `press` raises.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Imported by some scripts, which load scenes with Application.LoadLevel instead.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;

        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1), pressedColor = new Color(0.78f, 0.78f, 0.78f, 1) }; }
        }
    }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material = new Material();
    }

    public class Text : Graphic
    {
        string value = string.Empty;
        /// <summary>Null is kept as empty text, as Unity's Text does.</summary>
        public string text { get { return value; } set { this.value = value ?? string.Empty; } }
        public FontStyle fontStyle;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        internal override Component CloneFor(GameObject go)
        {
            Button b = (Button)base.CloneFor(go);
            b.onClick = new ButtonClickedEvent();
            return b;
        }
    }

    public class InputField : Selectable
    {
        string value = string.Empty;
        public string text { get { return value; } set { this.value = value ?? string.Empty; } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        /// <summary>
        /// Each dropdown gets its own caption Text here. In Unity captionText is whatever the
        /// prefab assigns, and it can be null.
        /// </summary>
        public Text captionText = new GameObject("captionText").AddComponent<Text>();
        int selected;

        /// <summary>The chosen option's index; choosing one shows its text as the caption.</summary>
        public int value
        {
            get { return selected; }
            // Any value is stored, in range or not, and no change event is raised. Unity clamps
            // the value to the options and raises onValueChanged.
            set { selected = value; if (value >= 0 && value < options.Count) captionText.text = options[value].text; }
        }

        internal override Component CloneFor(GameObject go)
        {
            Dropdown d = (Dropdown)base.CloneFor(go);
            d.options = new List<OptionData>(options);
            d.captionText = new GameObject("captionText").AddComponent<Text>();
            d.captionText.text = captionText.text;
            return d;
        }
    }
}
