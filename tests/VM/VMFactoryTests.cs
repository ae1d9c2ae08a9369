using UnityEngine;
using Xunit;

namespace Tests
{
    public class VMFactoryTests
    {
        [Fact]
        public void FactoryParentsInjectsAndRebinds()
        {
            var world = new VMTestWorld();
            var owner = world.Owner;
            var child = owner.Factory.Create<TestState>(owner);
            Assert.Same(owner, child.Parent);
            Assert.Contains(child, owner.Children);
            Assert.Equal(nameof(TestState), child.name);
            Assert.Same(world.Settings, child.Injected);

            child.SetParent(null);
            Assert.Null(child.Parent);
            Assert.DoesNotContain(child, owner.Children);

            var destroyed = owner.Factory.Create<TestState>(owner);
            Object.DestroyImmediate(destroyed);
            Assert.Empty(owner.Children);

            var service = owner.Factory.CreateAndBind<TestService, ITestService>(owner, "Service");
            Assert.Equal("Service", service.name);
            Assert.Same(service, world.Container.Resolve<ITestService>());
            var next = owner.Factory.CreateAndBind<TestService, ITestService>(owner, "Service");
            Assert.Same(next, world.Container.Resolve<ITestService>());

            var first = owner.Factory.CreateAndBind<TestState>();
            Assert.Same(first, world.Container.Resolve<TestState>());
            var second = owner.Factory.Create<TestState>();
            owner.Factory.Rebind(second);
            Assert.Same(second, world.Container.Resolve<TestState>());
        }
    }
}
