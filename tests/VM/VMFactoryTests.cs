/*
 * Checks that VMGenericFactory, reached through TestOwner's Factory, rebinds the Zenject container
 * so that resolving returns the latest instance.
 */
using UnityEngine;
using VM;
using Xunit;
using Zenject;

namespace Tests
{
    public class TestState : VMSerializableScriptableObject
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

    public class VMFactoryTests
    {
        [Fact]
        public void FactoryRebindsTheLatestInstance()
        {
            Game.Reset();
            var container = new DiContainer();
            var owner = ScriptableObject.CreateInstance<TestOwner>();
            container.Inject(owner);
            owner.Factory.CreateAndBind<TestService, ITestService>(owner, "Service");
            var next = owner.Factory.CreateAndBind<TestService, ITestService>(owner, "Service");
            // Binding the same service twice leaves the container resolving the second instance.
            Assert.Same(next, container.Resolve<ITestService>());

            owner.Factory.CreateAndBind<TestState>();
            var second = owner.Factory.Create<TestState>();
            // Rebind swaps an instance made by Create in over the one bound just before.
            owner.Factory.Rebind(second);
            Assert.Same(second, container.Resolve<TestState>());
        }
    }
}
