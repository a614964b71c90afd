// Plain stand-in for the Unity engine's object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour): the rules the game's scripts rely on, not the engine. EngineHost runs it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        [NonSerialized] internal readonly int id = ++s_nextId;
        [NonSerialized] internal bool destroyed;
        private string _name;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => id;
        public override string ToString() => name;

        /// <summary>Destroys at the end of the frame once `t` seconds of scaled time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => EngineHost.ScheduleDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).Root.kept = true;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject copy = EngineHost.Copy(original, parent, out Object result);
            EngineHost.Wake(copy);
            return (T)result;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (go is T g)
                    found.Add(g);
                foreach (Component c in go.components)
                    if (c is T t)
                        found.Add(t);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isPrefab, kept;
        private bool _activeSelf = true;

        public int layer;
        public Transform transform { get; }

        /// <summary>
        /// The default name here is GameObject, unlike Unity, where new GameObject() is named New
        /// Game Object.
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { go = this };
            components.Add(transform);
            EngineHost.roots.Add(this);
        }

        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !isPrefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            if (value)
            {
                _activeSelf = true;
                EngineHost.Wake(this);
            }
            else
            {
                var behaviours = EngineHost.Behaviours(this);
                _activeSelf = false;
                foreach (Behaviour b in behaviours)
                    EngineHost.Disable(b, true);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Adds only the one type in this stub, unlike Unity, which also adds the components
            // that a RequireComponent attribute on the type names.
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            EngineHost.FillSerializedFields(c, 0);
            components.Add(c);
            if (!EngineHost.building && c is Behaviour b)
                EngineHost.Enable(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
    }

    /// <summary>
    /// Position, rotation about z and scale, local to the parent; world values follow the parents.
    /// </summary>
    public sealed class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public float localAngle;

        public Transform parent => parentTransform;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform value)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                EngineHost.roots.Remove(gameObject);
            // Keeps localPosition, localAngle and localScale, so the world position changes under
            // a new parent in this stub, unlike Unity, whose SetParent(Transform) keeps the world
            // position.
            parentTransform = value;
            if (value != null)
                value.children.Add(this);
            else
                EngineHost.roots.Add(gameObject);
        }

        private float Angle => localAngle + (parent == null ? 0 : parent.Angle);

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, Angle);
            set => localAngle = value.eulerAngles.z - (parent == null ? 0 : parent.Angle);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.Euler(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scaled = Vector3.Scale(lossyScale, point);
            return position + rotation * scaled;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Euler(0, 0, -Angle) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        private static float Divide(float value, float by) => by == 0 ? 0 : value / by;
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool awoken, started, onEnableCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (!awoken)
                    return;
                if (value)
                    EngineHost.Enable(this);
                else
                    EngineHost.Disable(this, false);
            }
        }

        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield at once; fails on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            EngineHost.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>Throws on null, as the engine does.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            routine.done = true;
        }

        public void StopAllCoroutines() => EngineHost.StopCoroutines(c => c.owner == this);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var method = EngineHost.FindMethod(GetType(), methodName);
            // Runs as a coroutine in this stub, so StopAllCoroutines ends it, unlike Unity, where
            // StopAllCoroutines leaves invokes running.
            StartCoroutine(Repeat(() => method.Invoke(this, null), time, repeatRate));
        }

        private static IEnumerator Repeat(Action action, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                action();
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    /// <summary>
    /// A running routine: nested IEnumerators run to their end first; it waits on null (next frame),
    /// WaitForSeconds (scaled time), WaitUntil and another Coroutine.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _frame;
        private float _time;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready => EngineHost.frame > _frame && _wait switch
        {
            WaitForSeconds w => Time.time >= _time + w.seconds,
            WaitUntil u => u.predicate(),
            Coroutine c => c.done,
            _ => true,
        };

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                if (!top.MoveNext())
                {
                    _stack.Pop();
                    done = _stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = top.Current;
                _frame = EngineHost.frame;
                _time = Time.time;
                return;
            }
        }
    }
}
