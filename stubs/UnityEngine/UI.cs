// Stand-in for the Unity engine (not Unity's code): the UI components. They hold state and draw nothing;
// Button, Toggle and Slider answer pointer events as the engine's do.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public bool preserveAspect;
        public float alphaHitTestMinimumThreshold;
        private float m_FillAmount = 1f;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        /// <summary>
        /// Unity's version uses the override sprite when one is set and scales by pixels per unit;
        /// this stub copies the sprite's rect size as it is.
        /// </summary>
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
                rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;

        /// <summary>
        /// Unity also requires every parent CanvasGroup to allow interaction; this stub has no such
        /// check.
        /// </summary>
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Clicks with any pointer button invoke onClick here, whereas Unity's Button ignores all
        /// but the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
                onClick.Invoke();
        }
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        private bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (value && group != null)
                    foreach (var other in FindObjectsOfType<Toggle>())
                        if (other != this && other.group == group)
                            other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// In Unity, turning a grouped toggle on without notify still switches the group's other
        /// toggles off; this stub only stores the flag.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;

        /// <summary>
        /// The event data is ignored, so any pointer button toggles; Unity's Toggle reacts only to
        /// the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable())
                return;
            if (isOn && group != null && !group.allowSwitchOff)
                return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        private float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                float v = Clamp(value);
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, m_Value);
            set => this.value = minValue + (maxValue - minValue) * Mathf.Clamp01(value);
        }

        public void SetValueWithoutNotify(float input) => m_Value = Clamp(input);

        private float Clamp(float v)
        {
            v = Mathf.Clamp(v, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(v) : v;
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        public ScrollEvent onValueChanged = new ScrollEvent();
        public float size = 0.2f;
        private float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition;
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnValidateInput onValidateInput;
        public int characterLimit;
        public Text textComponent;
        private string m_Text = "";

        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (characterLimit > 0 && value.Length > characterLimit)
                    value = value.Substring(0, characterLimit);
                if (value == m_Text)
                    return;
                m_Text = value;
                if (textComponent != null)
                    textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() => isFocused = false;

        /// <summary>The host's part: a player types these characters, each checked by onValidateInput ('\0' drops it).</summary>
        public void Type(string characters)
        {
            foreach (char c in characters)
            {
                if (characterLimit > 0 && m_Text.Length >= characterLimit)
                    break;
                char accepted = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, c) : c;
                if (accepted != '\0')
                    text = m_Text + accepted;
            }
        }
    }

    public class LayoutGroup : Behaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }

    public class CanvasScaler : Behaviour { }
    public class GraphicRaycaster : Behaviour { }
    public class Mask : Behaviour { }
    public class Outline : Behaviour { }
}
