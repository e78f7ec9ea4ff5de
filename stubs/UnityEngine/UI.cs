// Stand-in for UnityEngine.UI (Graphic, Image, Text, InputField), UnityEngine.Events, .EventSystems, .Serialization and .Assertions.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        Color m_color = Color.white;
        public virtual Color color { get { return m_color; } set { m_color = value; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// Stores any value as given, unlike Unity, which clamps fillAmount to the range 0 to 1.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class InputField : MonoBehaviour
    {
        public class SubmitEvent : UnityEvent<string> { }
        string m_text = "";
        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public bool isFocused { get; private set; }
        /// <summary>
        /// Focus is set at once here, whereas Unity activates the field on its next update, so
        /// isFocused stays false until then.
        /// </summary>
        public void ActivateInputField() { isFocused = true; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in m_calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public interface IEventSystemHandler { }
    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}

namespace UnityEngine.Assertions
{
    // src only imports this namespace and calls no member of it
    public static class Assert { }
}
