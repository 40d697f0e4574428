// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// namespace. Not Unity's code. Nothing is drawn: components keep the state the scripts set, and
// the host's "show" command prints the active texts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : Behaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        string value = "";
        public Text textComponent { get; set; }
        /// <summary>The typed text, shown by the field's text component.</summary>
        public string text { get => value; set { this.value = value; if (textComponent != null) textComponent.text = value; } }
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class Canvas : Behaviour { }
}
