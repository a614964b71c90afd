// The host's side of the engine stand-in (not Unity's API): the world of objects, life-cycle
// messages, the frame loop, copying prefabs, scene loading and a full reset between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float time)> s_destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        internal static int frame;
        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;

        /// <summary>The build list: scene name to the method that builds it.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string ActiveScene { get; internal set; }
        public static bool QuitRequested { get; internal set; }
        public const float FrameTime = 0.02f;

        /// <summary>Clears everything, builds the kept project objects, then loads the first scene.</summary>
        public static void Start(Action buildProject, string firstScene)
        {
            Reset();
            Build(buildProject);
            pendingScene = firstScene;
            LoadPendingScene();
        }

        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
                DestroyNow(root);
            roots.Clear();
            coroutines.Clear();
            s_destroys.Clear();
            pendingScene = null;
            frame = 0;
            ActiveScene = null;
            QuitRequested = false;
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            Input.Clear();
            Physics2D.Reset();
        }

        public static void RunSeconds(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime) && !QuitRequested; i++)
                Frame();
        }

        public static void Frame()
        {
            frame++;
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.started || !b.isActiveAndEnabled || b.destroyed)
                    continue;
                b.started = true;
                Send(b, "Start");
            }
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            if (Time.deltaTime > 0)
            {
                // There is one FixedUpdate and one physics step per frame, each of the same
                // 0.02-second length. Unity runs FixedUpdate zero or more times per frame,
                // depending on how much time has passed.
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready)
                    c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            Broadcast("LateUpdate");
            Input.EndFrame();
            foreach (var due in s_destroys.Where(d => d.time <= Time.time).ToArray())
            {
                s_destroys.Remove(due);
                DestroyNow(due.target);
            }
            if (pendingScene != null)
                LoadPendingScene();
        }

        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);
        public static void SetMouseButton(int button, bool held) => Input.buttons[button] = held;
        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;

        /// <summary>Takes a built tree out of the scene: it is never woken, updated, collided or found.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (GameObject g in Tree(go))
                g.isPrefab = true;
            roots.Remove(go);
            return go;
        }

        internal static void Build(Action builder)
        {
            int first = roots.Count;
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (GameObject root in roots.Skip(first).ToArray())
                Wake(root);
        }

        private static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!Scenes.TryGetValue(name, out Action builder))
                throw new ArgumentException($"Scene '{name}' is not in the build list");
            foreach (GameObject root in roots.Where(r => !r.kept).ToArray())
                DestroyNow(root);
            ActiveScene = name;
            Build(builder);
            if (pendingOperation != null)
                pendingOperation.isDone = true;
            pendingOperation = null;
        }

        // ---- the world ----

        internal static IEnumerable<GameObject> AllObjects() => roots.ToArray().SelectMany(Tree);

        internal static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

        internal static List<Behaviour> Behaviours(GameObject go) =>
            Tree(go).SelectMany(g => g.components.OfType<Behaviour>()).ToList();

        private static List<Behaviour> LiveBehaviours() => roots.ToArray().SelectMany(Behaviours).ToList();

        private static void Broadcast(string message)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                    Send(b, message);
            }
        }

        /// <summary>Awake once when first active, then OnEnable if enabled; for the whole tree.</summary>
        internal static void Wake(GameObject go)
        {
            if (building || go.isPrefab)
                return;
            foreach (Behaviour b in Behaviours(go))
                Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy && !b.destroyed)
            {
                b.onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        /// <summary>OnDisable; deactivating the object also stops its coroutines.</summary>
        internal static void Disable(Behaviour b, bool objectDeactivated)
        {
            if (objectDeactivated)
                StopCoroutines(c => c.owner == b);
            if (!b.onEnableCalled)
                return;
            b.onEnableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which))
                c.done = true;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            return s_methods[(type, name)] = found;
        }

        internal static void Send(Behaviour b, string message, object argument = null)
        {
            MethodInfo method = FindMethod(b.GetType(), message);
            if (method == null)
                return;
            try
            {
                method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                // The script's own exception, not the reflection wrapper.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
            {
                if (b.awoken && !b.destroyed && go.activeInHierarchy)
                    Send(b, message, argument);
            }
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!(obj is null) && !obj.destroyed)
                s_destroys.Add((obj, Time.time + delay));
        }

        private static void DestroyNow(Object target)
        {
            if (target.destroyed)
                return;
            GameObject go = target as GameObject;
            if (go == null)
            {
                var component = (Component)target;
                if (component is Behaviour b)
                    Finish(b);
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            foreach (Behaviour b in Behaviours(go))
                Finish(b);
            foreach (GameObject g in Tree(go).ToArray())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            go.transform.SetParent(null);
            roots.Remove(go);
        }

        private static void Finish(Behaviour b)
        {
            Disable(b, true);
            if (b.awoken)
                Send(b, "OnDestroy");
        }

        // ---- copying (Instantiate) ----

        /// <summary>
        /// Copies the tree of `original` under `parent` with every component's fields; references into
        /// the copied tree point to the copies, UnityEvents start empty. Nothing is woken here.
        /// </summary>
        internal static GameObject Copy(Object original, Transform parent, out Object result)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, parent, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);
            }
            result = map[original];
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            if (!source.activeSelf)
                copy.SetActive(false);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localAngle = source.transform.localAngle;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.go = copy;
                copy.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children.ToArray())
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute)))
                        yield return f;
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Every field not marked NonSerialized is copied, including private fields without
            // SerializeField. Unity's Instantiate copies only serialized fields and leaves the
            // others as the new object's constructor sets them.
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Clone(f.GetValue(from), map));
        }

        private static object Clone(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case Events.UnityEventBase e:
                    // Every listener is dropped here. Unity's Instantiate keeps the persistent
                    // listeners set in the inspector and drops only those added with AddListener.
                    return Activator.CreateInstance(e.GetType());
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Clone(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(Clone(item, map));
                    return newList;
                // Dictionary entries are carried over, with keys and values shared with the
                // original. Unity does not serialize dictionaries, so its copies do not carry
                // them.
                case IDictionary dictionary:
                    var newDictionary = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry entry in dictionary)
                        newDictionary.Add(entry.Key, entry.Value);
                    return newDictionary;
            }
            Type type = value.GetType();
            // Instances of classes without [Serializable] are shared with the original here. Unity
            // does not serialize such fields, so its copy does not get the original's instance.
            if (!type.IsClass || type == typeof(string) || !type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type))
                return value;
            object made = RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, made, map);
            return made;
        }

        /// <summary>
        /// Gives a new component's null serialized fields the instances the engine's loader would:
        /// UnityEvents, [Serializable] classes, arrays and lists.
        /// </summary>
        internal static void FillSerializedFields(object target, int depth)
        {
            if (depth > 7)
                return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    continue;
                Type type = f.FieldType;
                object made = null;
                if (type.IsArray)
                    made = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                    || typeof(Events.UnityEventBase).IsAssignableFrom(type))
                    made = Activator.CreateInstance(type);
                else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type != typeof(string) && !typeof(Object).IsAssignableFrom(type))
                {
                    made = RuntimeHelpers.GetUninitializedObject(type);
                    FillSerializedFields(made, depth + 1);
                }
                if (made != null)
                    f.SetValue(target, made);
            }
        }
    }
}
