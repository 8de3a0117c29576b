// Stand-in for Unity's UI (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): widgets keep their values
// and events really call their listeners; nothing is drawn and no pointer exists.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) => calls.ToList().ForEach(call => call(arg0));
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
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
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
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";
        Text m_TextComponent;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                bool changed = v != m_Text;
                m_Text = v;
                if (gameObject is not null)
                {
                    textComponent.text = v;
                }
                if (changed)
                {
                    onValueChanged.Invoke(v);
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

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float m_Value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public virtual float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
                if (v != m_Value)
                {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        RectTransform m_Content;
        public Vector2 normalizedPosition { get; set; }
        public float verticalNormalizedPosition
        {
            get => normalizedPosition.y;
            set => normalizedPosition = new Vector2(normalizedPosition.x, value);
        }

        // The scrolled "Content" child, made when the object has none.
        public RectTransform content
        {
            get
            {
                if ((m_Content is null || m_Content.destroyed) && gameObject is not null)
                {
                    m_Content = (RectTransform)(transform.Find("Content") ?? new GameObject("Content", transform, gameObject.blank).transform);
                }
                return m_Content;
            }
            set => m_Content = value;
        }
    }
}
