// Stand-in for Unity's UI (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): widgets keep their values
// and events really call their listeners; nothing is drawn and no pointer exists.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(call => call());
    }
}

namespace UnityEngine.EventSystems
{
    // The current one is the last that woke, or a free-standing default when the scene has none.
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_current;
        public static EventSystem current { get => s_current ??= new EventSystem(); set => s_current = value; }
        public int pixelDragThreshold { get; set; } = 10;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnDestroy()
        {
            if (ReferenceEquals(s_current, this))
            {
                s_current = null;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual float preferredWidth => 0f;
        public virtual float preferredHeight => 0f;
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public Text() { color = new Color(0.196f, 0.196f, 0.196f); }
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;

        // Estimated: half an em per narrow character, a full em per wide one, 1.15 em per line.
        string[] Lines => Regex.Replace(m_Text, "<[^>]*>", "").Split('\n');
        public override float preferredWidth => Lines.Max(l => l.Sum(ch => ch < 0x1100 ? 0.5f : 1f)) * fontSize;
        public override float preferredHeight => Lines.Length * fontSize * 1.15f;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public override float preferredWidth => sprite is null ? 0f : sprite.rect.width;
        public override float preferredHeight => sprite is null ? 0f : sprite.rect.height;
    }

    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        Image m_Image;
        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;

        // A button's own Image is its target graphic; one is added if the object has none.
        public Image image
        {
            get
            {
                if (m_Image is null || m_Image.destroyed)
                {
                    m_Image = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                }
                return m_Image;
            }
            set => m_Image = value;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        Text m_TextComponent;

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                m_Text = v;
                if (gameObject is not null)
                {
                    textComponent.text = v;
                }
            }
        }

        // The field's own "Text" child, made when the object has none.
        public Text textComponent
        {
            get
            {
                if ((m_TextComponent is null || m_TextComponent.destroyed) && gameObject is not null)
                {
                    GameObject child = transform.Find("Text")?.gameObject ?? new GameObject("Text", transform, gameObject.blank);
                    m_TextComponent = child.GetComponent<Text>() ?? child.AddComponent<Text>();
                    m_TextComponent.text = m_Text;
                }
                return m_TextComponent;
            }
            set => m_TextComponent = value;
        }
    }

    // The value stays in Unity's default range, 0 to 1.
    public class Slider : Selectable
    {
        float m_Value;
        public virtual float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }
}
