using System;
using UnityEngine;
using Zenject;

namespace VM
{
    /// <summary>
    /// A tree object that can create, inject and bind further objects through the container that
    /// injected it.
    /// </summary>
    public class VMSerializableScriptableObject : VMScriptableObject
    {
        [Inject] private DiContainer Container;

        private VMGenericFactory _GenericFactory;
        private bool InternalDestroy;

        /// <summary>
        /// Built on first use over the injecting container, so the owner must have been injected.
        /// </summary>
        protected VMGenericFactory GenericFactory => _GenericFactory ??= new VMGenericFactory(
            Container ?? throw new InvalidOperationException(GetType().Name + " was not injected, so it has no factory"));

        /// <summary>
        /// Marks the coming destroy as intended by code (not a scene or play-mode teardown).
        /// </summary>
        public void SetInternalDestroy()
        {
            InternalDestroy = true;
        }

        /// <summary>
        /// Creates ScriptableObjects injected through the container and binds them there.
        /// </summary>
        public class VMGenericFactory
        {
            private readonly DiContainer Container;

            internal VMGenericFactory(DiContainer container)
            {
                Container = container;
            }

            /// <summary>
            /// A new injected instance named after its type, parented when a parent is given.
            /// </summary>
            public T Create<T>(VMScriptableObject parent = null) where T : VMSerializableScriptableObject
            {
                var instance = (T)CreateInstance(typeof(T));

                if (parent)
                {
                    instance.SetParent(parent);
                }

                return instance;
            }

            /// <summary>
            /// Creates, names and (re)binds the instance as TBindTo, so later injections get it.
            /// </summary>
            public TObj CreateAndBind<TObj, TBindTo>(VMScriptableObject parent, string name) where TObj : VMSerializableScriptableObject
            {
                TObj instance = Create<TObj>(parent);
                instance.name = name;
                Container.Rebind<TBindTo>().FromInstance((TBindTo)(object)instance);
                return instance;
            }

            public T CreateAndBind<T>() where T : VMSerializableScriptableObject
            {
                T instance = Create<T>();
                Rebind(instance);
                return instance;
            }

            /// <summary>
            /// Replaces the binding of T with this instance.
            /// </summary>
            public void Rebind<T>(T instance)
            {
                Container.Rebind<T>().FromInstance(instance);
            }

            internal ScriptableObject CreateInstance(Type type)
            {
                ScriptableObject instance = ScriptableObject.CreateInstance(type);
                instance.name = type.Name;
                Container.Inject(instance);
                return instance;
            }
        }
    }
}
