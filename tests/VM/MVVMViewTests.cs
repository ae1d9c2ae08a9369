using System.Collections.Generic;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using VM.MVVM;
using Xunit;

namespace Tests
{
    public class TestModel
    {
        public string Title;
        public List<TestModel> Items = new List<TestModel>();
    }

    public class TestViewModel : MVVMGenericDefaultViewModel<TestModel>
    {
        [MVVMBiding] public string Title => Model.Title;
        [MVVMBiding] public List<TestModel> Items => Model.Items;
        public bool IsLastCollectionElement { get; set; }
    }

    public class MVVMViewTests
    {
        private static MVVMPropertyView Bind(MVVMViewModel viewModel, string property, Transform parent)
        {
            var view = SceneKit.Add<TextMeshProUGUI>(property, parent).gameObject.AddComponent<MVVMPropertyView>();
            (view.ViewModel, view.PropertyName) = (viewModel, property);
            return view;
        }

        [Fact]
        public void BoundViewsFollowTheirViewModel()
        {
            Game.Reset();
            var root = new GameObject("Views");
            root.SetActive(false);
            var viewModel = SceneKit.Add<TestViewModel>("ViewModel", root.transform);
            MVVMPropertyView title = Bind(viewModel, "Title", root.transform);
            MVVMPropertyView list = Bind(viewModel, "Items", root.transform);
            var element = SceneKit.Add<TestViewModel>("Element");
            Bind(element, "Title", element.transform);
            list.ElementPrefab = Engine.Prefab(element);
            root.SetActive(true);

            var model = new TestModel { Title = "Day 1", Items = { new TestModel { Title = "a" }, new TestModel { Title = "b" } } };
            viewModel.Set(model);
            Assert.Equal("Day 1", title.GetComponent<TMP_Text>().text);
            model.Title = "Day 2";
            Assert.Equal("Day 1", title.GetComponent<TMP_Text>().text);
            viewModel.InvokeEventModelViewChanged();
            Assert.Equal("Day 2", title.GetComponent<TMP_Text>().text);

            TestViewModel[] elements = list.GetComponentsInChildren<TestViewModel>();
            Assert.Equal(new[] { "a", "b" }, elements.Select(e => e.GetComponentInChildren<TMP_Text>().text));
            Assert.Equal(new[] { false, true }, elements.Select(e => e.IsLastCollectionElement));
        }
    }
}
