using System;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Portable.UI
{
    /// <summary>
    /// A slot on the screen: an image, a text, a button that calls back with the slot's state object,
    /// and modules (parts such as a fill bar) on its children.
    /// </summary>
    public class SimpleUISlot : MonoBehaviour
    {
        public Image SlotImage;
        public Button _button;
        [SerializeField]
        Text _text;
        Action<object> _callback;
        object _state;

        void Awake() => _button.onClick.AddListener(Click);

        public void SetCallback(Action<object> callback, object state)
        {
            _callback = callback;
            _state = state;
        }

        public void Init(string text, Sprite sprite, Color color)
        {
            _text.text = text;
            SlotImage.sprite = sprite;
            SlotImage.color = color;
        }

        public T GetModule<T>() => GetComponentInChildren<T>();

        public void Clear()
        {
            SetCallback(null, null);
            Init(string.Empty, null, Color.white);
        }

        public void Click() => _callback?.Invoke(_state);
    }
}
