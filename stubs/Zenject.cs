// Small working replacement for Zenject: [Inject] fields, a container with instance bindings and a
// parent, prefab instantiation with injection, installers, and the scene and project contexts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class InjectAttribute : Attribute { }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, object> _bindings = new Dictionary<Type, object>();
        private readonly DiContainer _parent;

        public DiContainer(DiContainer parent = null) => _parent = parent;

        public BindBinder<T> Bind<T>() => new BindBinder<T>(this);

        internal void Add(Type type, object instance)
        {
            if (_bindings.ContainsKey(type))
                throw new ZenjectException($"{type.Name} is bound twice");
            _bindings[type] = instance;
        }

        public object Resolve(Type type)
        {
            if (type == typeof(DiContainer))
                return this;
            if (_bindings.TryGetValue(type, out object instance))
                return instance;
            return _parent != null ? _parent.Resolve(type) : throw new ZenjectException($"Unable to resolve {type.Name}");
        }

        /// <summary>Fills the [Inject] fields of any access, through base classes.</summary>
        public void Inject(object target)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(InjectAttribute)))
                        field.SetValue(target, Resolve(field.FieldType));
                }
            }
        }

        internal void InjectTree(GameObject root)
        {
            foreach (MonoBehaviour behaviour in EngineHost.Behaviours(root).OfType<MonoBehaviour>())
                Inject(behaviour);
        }

        /// <summary>Copies the prefab, injects every behaviour of the copy, then wakes it.</summary>
        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform)
        {
            GameObject copy = EngineHost.Copy(prefab, parentTransform, out _);
            InjectTree(copy);
            EngineHost.Wake(copy);
            return copy;
        }
    }

    public class BindBinder<T>
    {
        private readonly DiContainer _container;

        internal BindBinder(DiContainer container) => _container = container;

        public ScopeBinder FromInstance(T instance)
        {
            _container.Add(typeof(T), instance);
            return new ScopeBinder();
        }
    }

    public class ScopeBinder
    {
        public void AsSingle() { }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }

        public abstract void InstallBindings();
    }

    /// <summary>Made once by the host and kept across loads; its container is every scene's parent.</summary>
    public class ProjectContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public static ProjectContext Instance { get; private set; }
        public DiContainer Container { get; private set; }

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Container = new DiContainer();
            Installers.ForEach(i => i.Install(Container));
            Container.InjectTree(gameObject);
        }
    }

    /// <summary>
    /// Put first in a scene: runs its installers into a scene container, then injects every
    /// behaviour of the scene, inactive ones too, before any other Awake.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        private void Awake()
        {
            Container = new DiContainer(ProjectContext.Instance?.Container);
            Installers.ForEach(i => i.Install(Container));
            foreach (GameObject root in EngineHost.roots.Where(r => !r.kept).ToArray())
                Container.InjectTree(root);
        }
    }
}
