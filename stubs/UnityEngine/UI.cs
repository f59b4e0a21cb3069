// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): plain data for
// texts and images, buttons that invoke their listeners on a pointer click, and the event data the game reads.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy(System.Func<Object, Object> remap);
    }

    public class UnityEvent : UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public string method;
            public object[] args;
        }

        readonly List<PersistentCall> persistent = new List<PersistentCall>();

        /// <summary>host: a listener as a scene file stores it (target, method, arguments); Instantiate points it at the copy.</summary>
        public void AddPersistentListener(Object target, string method, params object[] args)
        {
            persistent.Add(new PersistentCall { target = target, method = method, args = args });
        }

        /// <summary>
        /// Only persistent calls run here; Unity's UnityEvent also runs listeners added at runtime
        /// with AddListener, which this stub does not have.
        /// </summary>
        public void Invoke()
        {
            foreach (var call in persistent.ToArray())
            {
                if (call.target == null) continue;
                var m = call.target.GetType().GetMethod(call.method, BindingFlags.Instance | BindingFlags.Public, null, System.Type.GetTypeArray(call.args), null);
                try
                {
                    m.Invoke(call.target, call.args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        internal override UnityEventBase Copy(System.Func<Object, Object> remap)
        {
            var copy = (UnityEvent)System.Activator.CreateInstance(GetType());
            foreach (var call in persistent)
            {
                copy.persistent.Add(new PersistentCall { target = remap(call.target), method = call.method, args = call.args });
            }
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler {}

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) {}
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) {}
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;

        /// <summary>Without a font renderer, half the font size a character.</summary>
        public float preferredWidth { get { return (text ?? string.Empty).Length * fontSize * 0.5f; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent {}

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// This stub ignores the event data and checks only interactable and isActiveAndEnabled;
        /// Unity's Button also returns unless the left button was clicked, and treats itself as not
        /// interactable under a CanvasGroup that blocks interaction.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
