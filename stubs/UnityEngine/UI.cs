// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events) and TextMesh Pro (TMPro):
// events that really call their listeners, and widgets that hold their values. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    /// <summary>
    /// Keeps only listeners added from code; unlike Unity's UnityEvent, Invoke here runs no
    /// persistent listeners set up in the Inspector.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => (listeners ??= new List<UnityAction>()).Add(a);
        public void RemoveListener(UnityAction a) => listeners?.Remove(a);
        public void RemoveAllListeners() => listeners?.Clear();
        public void Invoke() { foreach (var l in (listeners ??= new List<UnityAction>()).ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T>
    {
        [NonSerialized] private List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> a) => (listeners ??= new List<UnityAction<T>>()).Add(a);
        public void RemoveListener(UnityAction<T> a) => listeners?.Remove(a);
        public void RemoveAllListeners() => listeners?.Clear();
        public void Invoke(T v) { foreach (var l in (listeners ??= new List<UnityAction<T>>()).ToArray()) l(v); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = string.Empty; public Font font; }
    public class Image : Graphic { public Sprite sprite; public float fillAmount = 1f; }
    public class RawImage : Graphic { public Texture texture; }
    public class Selectable : MonoBehaviour { public bool interactable = true; }
    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>A click: listeners run only while the button is interactable and active.</summary>
        public void Press() { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
    }
    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }
    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        private string value = string.Empty;
        public string text { get => value; set { if (this.value == value) return; this.value = value ?? string.Empty; onValueChanged.Invoke(this.value); } }
    }
    /// <summary>
    /// Here value is a plain field that raises no event, unlike Unity's Scrollbar, whose value
    /// setter fires onValueChanged.
    /// </summary>
    public class Scrollbar : Selectable { public float value; }
    public class ScrollRect : MonoBehaviour { public Vector2 normalizedPosition; }
    public class ContentSizeFitter : MonoBehaviour { }
}

namespace TMPro
{
    public enum TextAlignmentOptions { Top, Center, Left, Right, TopLeft }
    public class TMP_FontAsset : UnityEngine.Object { }
    public class TMP_Text : UnityEngine.UI.Graphic { public string text = string.Empty; public TMP_FontAsset font; public TextAlignmentOptions alignment; }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}
