// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: the UI components as data (sprite, colour,
// fill, text, slider value clamped to its range, toggle state) and Button's onClick, which the host
// presses with Button.Press(). Nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class UIBehaviour : MonoBehaviour { }
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        float _fill = 1;
        public float fillAmount { get => _fill; set => _fill = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable && isActiveAndEnabled;
        /// <summary>Stand-in only: shown as selected (from OnSelect until OnDeselect).</summary>
        public bool IsSelected { get; private set; }
        public virtual void OnSelect(BaseEventData eventData) => IsSelected = true;
        public virtual void OnDeselect(BaseEventData eventData) => IsSelected = false;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>Stand-in only: the player's tap, which Unity ignores on a button that is not interactable.</summary>
        public void Press() { if (IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool _isOn;
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public bool wholeNumbers { get; set; }
        float _value;
        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
