// Stand-in for the Unity engine's UI, events and event system (not Unity's code), and the
// namespaces that the scripts import without using anything from them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        float fill = 1;

        public Sprite sprite { get; set; }

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float fillAmount
        {
            get { return fill; }
            set { fill = System.Math.Clamp(value, 0, 1); }
        }
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent : Events.UnityEvent
        {
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            listeners.ToList().ForEach(l => l());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        static readonly List<System.Action> pointerEvents = new List<System.Action>();

        /// <summary>A finger down on a UI object, delivered in the next frame.</summary>
        internal static void Press(GameObject target)
        {
            pointerEvents.Add(() => target.components.OfType<IPointerDownHandler>().ToList().ForEach(h => h.OnPointerDown(new PointerEventData())));
        }

        /// <summary>The finger up: OnPointerUp, then the button's onClick, Unity's order.</summary>
        internal static void Release(GameObject target)
        {
            pointerEvents.Add(() =>
            {
                target.components.OfType<IPointerUpHandler>().ToList().ForEach(h => h.OnPointerUp(new PointerEventData()));
                target.GetComponent<Button>()?.onClick.Invoke();
            });
        }

        static void DeliverPointerEvents()
        {
            List<System.Action> events = pointerEvents.ToList();
            pointerEvents.Clear();
            events.ForEach(e => e());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Only so that the namespace exists for the scripts' usings.</summary>
    internal static class Namespace
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Only so that the namespace exists for the scripts' usings.</summary>
    internal static class Namespace
    {
    }
}
