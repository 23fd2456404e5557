// Stand-in for the Unity engine (not Unity's code): the object model, messages, coroutines and the
// player loop that the host runs frame by frame. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.objectName : objectName; }
            set { if (this is Component c && c.go != null) c.go.objectName = value; else objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && this == null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null))
            {
                PlayerLoop.pendingDestroy.Add(obj);
            }
        }

        /// <summary>
        /// Does nothing, as nothing here loads scenes that could remove the object.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return PlayerLoop.SceneObjects().SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            // Only a GameObject can be copied; Unity also accepts a component and returns the
            // copy's matching component.
            GameObject copy = ((GameObject)original).Clone(true);
            copy.transform.Attach(parent);
            copy.PropagateActive(copy.ActiveInHierarchy);
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate(original, null);
        }

        /// <summary>
        /// A component passed to Destroy is only marked destroyed: it stays in its object's list
        /// and gets neither OnDisable nor OnDestroy, both of which Unity sends.
        /// </summary>
        internal virtual void DestroyNow()
        {
            destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool asset;

        public Transform transform { get; }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            transform = new Transform { go = this };
            if (!asset)
            {
                PlayerLoop.roots.Add(this);
            }
        }

        internal bool ActiveInHierarchy => activeSelf && !destroyed &&
            (transform.parentTransform == null ? !asset : transform.parentTransform.go.ActiveInHierarchy);

        /// <summary>Finds an active object by name.</summary>
        public static GameObject Find(string name)
        {
            // The name is matched whole; Unity also reads a name with slashes as a path.
            return PlayerLoop.SceneObjects().FirstOrDefault(g => g.name == name);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            components.Add(component);
            if (ActiveInHierarchy)
            {
                (component as MonoBehaviour)?.Activate();
            }
            return component;
        }

        public void SetActive(bool value)
        {
            bool was = ActiveInHierarchy;
            activeSelf = value;
            if (was != ActiveInHierarchy)
            {
                PropagateActive(!was);
            }
        }

        internal void PropagateActive(bool on)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (on)
                {
                    behaviour.Activate();
                }
                else
                {
                    behaviour.Deactivate();
                }
            }
            foreach (Transform child in transform.children.ToList())
            {
                if (child.go.activeSelf)
                {
                    child.go.PropagateActive(on);
                }
            }
        }

        internal GameObject Clone(bool root)
        {
            GameObject copy = new GameObject(root ? name + "(Clone)" : name, true) { activeSelf = activeSelf, asset = false };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in components)
            {
                Component clone = component.Clone();
                clone.go = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children)
            {
                child.go.Clone(false).transform.Attach(copy.transform);
            }
            return copy;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.go.DestroyNow();
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
            {
                behaviour.Deactivate();
                if (behaviour.awoken)
                {
                    behaviour.Send("OnDestroy");
                }
            }
            components.ForEach(c => c.destroyed = true);
            transform.destroyed = destroyed = true;
            transform.Detach();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>Positions add up along the parents; rotation and scale belong to each object alone.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;

        public Vector3 localPosition { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>A direct child by name, inactive ones too.</summary>
        public Transform Find(string childName)
        {
            // A name with slashes is not walked as a path, as Unity's Transform.Find does.
            return children.FirstOrDefault(c => c.name == childName);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            bool was = go.ActiveInHierarchy;
            Detach();
            Attach(newParent);
            position = world;
            if (was != go.ActiveInHierarchy)
            {
                go.PropagateActive(!was);
            }
        }

        public void LookAt(Vector3 target)
        {
            rotation = Quaternion.LookRotation(target - position);
        }

        internal void Detach()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                PlayerLoop.roots.Remove(go);
            }
            parentTransform = null;
        }

        internal void Attach(Transform newParent)
        {
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                PlayerLoop.roots.Add(go);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, enabledState, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(coroutine);
            // On an inactive object this first step just marks the coroutine done, while Unity
            // logs an error and does not start it.
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            PlayerLoop.coroutines.ForEach(c => c.Stop(routine));
        }

        /// <summary>Calls a message method by name, as Unity does; an exception is logged.</summary>
        internal object Send(string message)
        {
            (Type, string) key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = messages[key] = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            try
            {
                return method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
                return null;
            }
        }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && !enabledState && !destroyed)
            {
                enabledState = true;
                Send("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (enabledState)
            {
                enabledState = false;
                Send("OnDisable");
            }
        }

        /// <summary>A new script given the original's public fields: Instantiate copies what Unity serializes.</summary>
        internal override Component Clone()
        {
            MonoBehaviour clone = (MonoBehaviour)Activator.CreateInstance(GetType());
            // Private SerializeField fields are not copied, and array and class fields end up
            // shared with the original, whereas Unity's Instantiate gives the copy its own.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                field.SetValue(clone, field.GetValue(this));
            }
            clone.enabled = enabled;
            return clone;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame = int.MinValue;
        float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop(IEnumerator routine)
        {
            done |= stack.Contains(routine);
        }

        bool Ready()
        {
            if (PlayerLoop.frame <= waitFrame)
            {
                return false;
            }
            switch (wait)
            {
                case WaitForSeconds _:
                    return Time.Reached(waitUntil);
                case Coroutine other:
                    return other.done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    // WaitForEndOfFrame and null both land here, so either resumes in the
                    // coroutine pass of a later frame; Unity resumes after WaitForEndOfFrame at
                    // the end of the same frame.
                    return true;
            }
        }

        internal void Step()
        {
            if (owner.destroyed || !owner.go.ActiveInHierarchy)
            {
                done = true;
            }
            if (done || !Ready())
            {
                return;
            }
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = top.Current;
                waitFrame = PlayerLoop.frame;
                waitUntil = Time.time + (wait as WaitForSeconds)?.seconds ?? 0;
                return;
            }
            done = true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation
    {
        public virtual bool isDone => true;
    }

    /// <summary>The stand-in's host entry, not Unity API: the scene and one frame of the player loop.</summary>
    public static partial class PlayerLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int frame;

        /// <summary>Every object of the scene, depth first; inactive ones only when asked.</summary>
        internal static IEnumerable<GameObject> All(bool inactiveToo)
        {
            Stack<Transform> todo = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
            while (todo.Count > 0)
            {
                Transform t = todo.Pop();
                if (inactiveToo || t.go.ActiveInHierarchy)
                {
                    yield return t.go;
                    for (int i = t.children.Count - 1; i >= 0; i--)
                    {
                        todo.Push(t.children[i]);
                    }
                }
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return All(false).ToList();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>One frame: input, Start, UI events, Update, coroutines, OnGUI, then the pending destroys.</summary>
        public static void RunFrame()
        {
            frame++;
            Input.BeginFrame();
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started && b.enabledState))
            {
                b.started = true;
                if (b.Send("Start") is IEnumerator routine)
                {
                    b.StartCoroutine(routine);
                }
            }
            DeliverPointerEvents();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
            {
                if (b.enabledState && !b.destroyed)
                {
                    b.Send("Update");
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            GUI.drawn.Clear();
            // OnGUI reaches every started script, disabled ones too, and only once a frame; Unity
            // calls it only on enabled scripts, once per GUI event.
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
            {
                b.Send("OnGUI");
            }
            List<Object> destroy = pendingDestroy.ToList();
            pendingDestroy.Clear();
            destroy.ForEach(o => o.DestroyNow());
            Input.EndFrame();
        }

        /// <summary>Empties the scene, for a new start in the same process.</summary>
        internal static void Reset()
        {
            roots.ToList().ForEach(g => g.DestroyNow());
            coroutines.Clear();
            pendingDestroy.Clear();
            AndroidJavaObject.calls.Clear();
            Input.touches.Clear();
            Input.location.fix = null;
            Input.deviceOrientation = DeviceOrientation.Portrait;
        }
    }
}
