using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using VM;
using Zenject;

namespace Tests
{
    public class TestItem : ScriptableObject
    {
        public string Label;
    }

    public class TestState : VMSerializableScriptableObject
    {
        public int Number;
        public List<string> Names;
        public TestItem Item;
        public TestState Other;
        public VMSaveLoadSettings Asset;
        [Inject] public VMSaveLoadSettings Injected;
    }

    public class TestOtherState : TestState
    {
    }

    public interface ITestService
    {
    }

    public class TestService : TestState, ITestService
    {
    }

    public class TestOwner : VMSerializableScriptableObject
    {
        public VMGenericFactory Factory => GenericFactory;
    }

    public class TestRoots : ISerializableRootsProvider
    {
        public readonly Dictionary<Type, VMSerializableScriptableObject> Roots = new Dictionary<Type, VMSerializableScriptableObject>();
        public int LoadingErrors;

        public VMSerializableScriptableObject[] GetRoots() => Roots.Values.ToArray();
        public VMSerializableScriptableObject GetRoot(Type type) => Roots.Get(type);
        public void HandleLoadingError() => LoadingErrors++;
    }

    /// <summary>A fresh engine, data folder and container with what the VM commands need, as an installer binds it.</summary>
    public class VMTestWorld
    {
        public readonly DiContainer Container = new DiContainer();
        public readonly TestRoots Roots = new TestRoots();
        public readonly VMSaveLoadSettings Settings;
        public readonly VMSerializationManager Manager;
        public readonly TestOwner Owner;

        public VMTestWorld()
        {
            Game.Reset();
            Settings = Resources.Load<VMSaveLoadSettings>("VMSaveLoadSettings");
            Manager = ScriptableObject.CreateInstance<VMSerializationManager>();
            Container.BindInstance(Settings);
            Container.BindInstance(Manager);
            Container.BindInstance(new GameObject("Serialization").AddComponent<VMSerializationController>());
            Container.Bind<ISerializableRootsProvider>().FromInstance(Roots);
            Container.Inject(Manager);
            Owner = ScriptableObject.CreateInstance<TestOwner>();
            Container.Inject(Owner);
        }

        public T AddRoot<T>() where T : VMSerializableScriptableObject
        {
            var root = Owner.Factory.Create<T>(Owner);
            Roots.Roots[typeof(T)] = root;
            return root;
        }

        public void RunFrames(Func<bool> done)
        {
            for (int i = 0; i < 20 && !done(); i++)
            {
                Engine.Frame();
            }
        }
    }
}
