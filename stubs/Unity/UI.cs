// Stand-in for Unity's UI pieces (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Networking): components that hold their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        ColorBlock m_Colors = new ColorBlock { normalColor = new Color(1, 1, 1) };
        // As in Unity, setting the colours of a destroyed one throws.
        public ColorBlock colors
        {
            get { return m_Colors; }
            set { if (destroyed) throw new System.InvalidOperationException("The object of type " + GetType().Name + " has been destroyed"); m_Colors = value; }
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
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
        /// A plain field here; in Unity, setting value clamps it to the options and raises
        /// onValueChanged.
        /// </summary>
        public int value;

        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// Always present here, while Unity's EventSystem.current is null until an EventSystem
        /// component is enabled.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        /// <summary>The host sets it on a click.</summary>
        public GameObject currentSelectedGameObject { get; set; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Placeholder, so that the project's using directive compiles.</summary>
    public static class UnityWebRequest { }
}
