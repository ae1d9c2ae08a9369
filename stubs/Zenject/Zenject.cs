// Stand-in for Zenject (outside library): field injection, a container with instance bindings,
// the project context built from the installer asset Resources/ProjectContext, and scene contexts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Zenject
{
    /// <summary>
    /// This stub accepts the attribute only on fields and properties; Zenject's own InjectAttribute
    /// can also mark constructors, methods and parameters, which this container never injects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectOptionalAttribute : Attribute
    {
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class DiContainer
    {
        private readonly DiContainer Parent;
        private readonly Dictionary<Type, object> Bindings = new Dictionary<Type, object>();

        public DiContainer(DiContainer parent = null)
        {
            Parent = parent;
            Bindings[typeof(DiContainer)] = this;
        }

        /// <summary>
        /// No binding exists until FromInstance is called on the returned binder; in Zenject a Bind
        /// with no From method defaults to creating the contract type itself.
        /// </summary>
        public ConcreteBinder<TContract> Bind<TContract>() => new ConcreteBinder<TContract>(this, false);

        /// <summary>Replaces any binding of the contract, here or inherited.</summary>
        public ConcreteBinder<TContract> Rebind<TContract>() => new ConcreteBinder<TContract>(this, true);

        public void BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);

        /// <summary>Binds one instance under every contract type given.</summary>
        public ConcreteBinder<object> Bind(params Type[] contractTypes) => new ConcreteBinder<object>(this, false, contractTypes);

        public TContract Resolve<TContract>() => (TContract)(TryResolve(typeof(TContract)) ?? throw new ZenjectException($"Unable to resolve '{typeof(TContract)}'"));

        public object TryResolve(Type contract) => Bindings.TryGetValue(contract, out object instance) ? instance : Parent?.TryResolve(contract);

        /// <summary>Fills every [Inject] and [InjectOptional] field and property, base classes included.</summary>
        public void Inject(object target)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MemberInfo member in t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags).Where(p => p.CanWrite)))
                {
                    bool optional = member.IsDefined(typeof(InjectOptionalAttribute), true);
                    if (!optional && !member.IsDefined(typeof(InjectAttribute), true))
                    {
                        continue;
                    }

                    Type type = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                    object value = TryResolve(type);
                    if (value == null)
                    {
                        if (!optional)
                        {
                            throw new ZenjectException($"Unable to resolve '{type}' while injecting into '{target.GetType()}'");
                        }

                        continue;
                    }

                    if (member is FieldInfo field)
                    {
                        field.SetValue(target, value);
                    }
                    else
                    {
                        ((PropertyInfo)member).SetValue(target, value);
                    }
                }
            }
        }

        internal void InjectBoundInstances()
        {
            foreach (object instance in Bindings.Values.Distinct().Where(i => i != this).ToList())
            {
                Inject(instance);
            }
        }

        internal void SetBinding(Type contract, object instance, bool rebind)
        {
            // A second binding of a contract throws here unless it is a rebind; Zenject accepts
            // several bindings of one contract and only fails when a single Resolve then matches
            // more than one.
            if (!rebind && Bindings.ContainsKey(contract))
            {
                throw new ZenjectException($"'{contract}' is already bound");
            }

            Bindings[contract] = instance;
        }
    }

    public class ConcreteBinder<TContract>
    {
        private readonly DiContainer Container;
        private readonly bool Rebind;
        private readonly Type[] Contracts;

        internal ConcreteBinder(DiContainer container, bool rebind, params Type[] contracts)
        {
            Container = container;
            Rebind = rebind;
            Contracts = contracts.Length > 0 ? contracts : new[] { typeof(TContract) };
        }

        public ConcreteBinder<TContract> FromInstance(TContract instance)
        {
            foreach (Type contract in Contracts)
            {
                Container.SetBinding(contract, instance, Rebind);
            }

            return this;
        }
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    /// <summary>Built once, when the first scene context wakes, from the installer asset Resources/ProjectContext.</summary>
    public class ProjectContext : MonoBehaviour
    {
        private static ProjectContext instance;

        static ProjectContext() => Engine.ResetHooks += () => instance = null;

        public DiContainer Container { get; private set; }

        public static ProjectContext Instance
        {
            get
            {
                if (instance)
                {
                    return instance;
                }

                var go = new GameObject("ProjectContext");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<ProjectContext>();
                instance.Container = new DiContainer();
                // Zenject builds the project context from a prefab named ProjectContext in
                // Resources and runs the installers on it; this stub loads a
                // ScriptableObjectInstaller asset of that name instead.
                var installer = Resources.Load<ScriptableObjectInstaller>("ProjectContext");
                if (installer)
                {
                    installer.Install(instance.Container);
                }

                instance.Container.InjectBoundInstances();
                return instance;
            }
        }
    }

    /// <summary>Wakes before every other object of its scene, runs its installers and injects the whole scene.</summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        [SerializeField] public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        private void Awake()
        {
            Container = new DiContainer(ProjectContext.Instance.Container);
            foreach (MonoInstaller installer in Installers)
            {
                installer.Install(Container);
            }

            Container.InjectBoundInstances();
            foreach (MonoBehaviour behaviour in gameObject.scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)))
            {
                Container.Inject(behaviour);
            }
        }
    }
}

namespace ModestTree.Util
{
    public static class UnityUtil
    {
        public static IEnumerable<Scene> AllLoadedScenes => Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).ToList();
    }
}
