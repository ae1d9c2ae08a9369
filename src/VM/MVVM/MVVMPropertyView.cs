/*
 * Binds one view-model property to a UI component by reflection. OnEnable subscribes Refresh to
 * the view model's change event, Refresh finds the property and reads it, and Show picks the
 * target by the property's declared type. Lists go through ShowList, which reuses a pool of
 * element view models kept in Elements. Other values, and each list item, reach their view model
 * through SetModel's reflective Set call. An exception raised while reading or showing is logged
 * as a warning and not rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VM.MVVM
{
    /// <summary>
    /// Shows one [MVVMBiding] property of ViewModel, read when enabled and at each change event:
    /// a string in this object's TMP text, a Sprite in its Image, a bool in its Toggle or as Target's
    /// active flag, a list as one ElementPrefab per item under Container, any other object by
    /// Child.Set(value). A list element is named after ElementPrefab and the item's ElementIdPath
    /// (members joined by '.'), when given.
    /// </summary>
    public class MVVMPropertyView : MonoBehaviour
    {
        public MVVMViewModel ViewModel;
        public string PropertyName;
        public GameObject Target;
        public MVVMViewModel ElementPrefab;
        public Transform Container;
        public MVVMViewModel Child;
        public string ElementIdPath;

        /// <summary>
        /// The element view models made by ShowList, kept in item order across refreshes so they
        /// can be reused.
        /// </summary>
        private readonly List<MVVMViewModel> Elements = new List<MVVMViewModel>();
        private PropertyInfo Property;

        private void OnEnable()
        {
            // With no view model assigned nothing is subscribed, which is why OnDisable checks it
            // too.
            if (!ViewModel)
            {
                return;
            }

            ViewModel.EventModelViewChanged += Refresh;
            // Catches up on a model set while this view was disabled; without a model, the first
            // change event does the first read.
            if (ViewModel.HasModel)
            {
                Refresh();
            }
        }

        private void OnDisable()
        {
            if (ViewModel)
            {
                ViewModel.EventModelViewChanged -= Refresh;
            }
        }

        private void Refresh()
        {
            // A found property is cached; the empty-string fallback keeps GetProperty from
            // throwing on an unset name, and a failed lookup is retried on each refresh.
            Property ??= ViewModel.GetType().GetProperty(PropertyName ?? "", BindingFlags.Instance | BindingFlags.Public);
            // A public property without [MVVMBiding] is refused the same way as a missing one.
            if (Property == null || !Property.IsDefined(typeof(MVVMBidingAttribute), true))
            {
                Debug.LogWarning($"MVVMPropertyView {name}: {ViewModel.GetType().Name} has no [MVVMBiding] property [{PropertyName}]");
                return;
            }

            try
            {
                Show(Property.GetValue(ViewModel));
            }
            catch (Exception e)
            {
                // Reflection wraps getter exceptions in a TargetInvocationException, so the inner
                // message is the one that explains the failure.
                Debug.LogWarning($"MVVMPropertyView {name}: {ViewModel.GetType().Name}.{PropertyName}: {(e.InnerException ?? e).Message}");
            }
        }

        private void Show(object value)
        {
            Type type = Property.PropertyType;
            if (type == typeof(string))
            {
                // A null string clears the text instead of leaving the old one.
                GetComponent<TMP_Text>().text = (string)value ?? "";
            }
            else if (type == typeof(Sprite))
            {
                GetComponent<Image>().sprite = (Sprite)value;
            }
            else if (type == typeof(bool))
            {
                Toggle toggle = GetComponent<Toggle>();
                if (toggle)
                {
                    // The model, not the user, changed the value, so the toggle's onValueChanged
                    // listeners are not fired.
                    toggle.SetIsOnWithoutNotify((bool)value);
                }
                else
                {
                    Target.SetActive((bool)value);
                }
            }
            else if (typeof(IList).IsAssignableFrom(type))
            {
                // A null list is shown as empty, which destroys every element.
                ShowList((IList)value ?? Array.Empty<object>());
            }
            else
            {
                SetModel(Child, value);
            }
        }

        /// <summary>
        /// Reuses the elements made before, makes the missing ones, destroys the extra ones.
        /// </summary>
        private void ShowList(IList items)
        {
            // Drops elements destroyed elsewhere so that indices match live objects.
            Elements.RemoveAll(element => !element);
            for (int i = 0; i < items.Count; i++)
            {
                // Slots fill in order, so i equals Elements.Count only past the last kept element;
                // for example, 3 kept and 5 items create new elements at i = 3 and 4.
                if (i == Elements.Count)
                {
                    MVVMViewModel element = Instantiate(ElementPrefab);
                    // With false the element keeps the prefab's local layout; without a Container
                    // it goes under this object.
                    element.transform.SetParent(Container ? Container : transform, false);
                    Elements.Add(element);
                }

                SetModel(Elements[i], items[i]);
                if (!string.IsNullOrEmpty(ElementIdPath))
                {
                    // Each step reads a property, else a field, of the previous value; for
                    // example, path Data.Id names the element Prefab_ plus item.Data.Id.
                    Elements[i].name = ElementPrefab.name + "_" + ElementIdPath.Split('.').Aggregate(items[i], (item, member) =>
                        item.GetType().GetProperty(member)?.GetValue(item) ?? item.GetType().GetField(member)?.GetValue(item));
                }

                // An element opts in to the last-item flag with a public writable bool property of
                // this name, as IPCCollectionElement declares.
                PropertyInfo isLast = Elements[i].GetType().GetProperty("IsLastCollectionElement");
                if (isLast != null && isLast.PropertyType == typeof(bool) && isLast.CanWrite)
                {
                    isLast.SetValue(Elements[i], i == items.Count - 1);
                }
            }

            foreach (MVVMViewModel extra in Elements.Skip(items.Count))
            {
                Destroy(extra.gameObject);
            }

            // For example, 5 elements and 3 items destroy and remove elements 3 and 4.
            Elements.RemoveRange(items.Count, Elements.Count - items.Count);
        }

        /// <summary>
        /// Calls the view model's public Set(model) whose parameter takes the value.
        /// </summary>
        private static void SetModel(MVVMViewModel viewModel, object model)
        {
            // Picks a public Set whose one parameter accepts the value, so Set(T) matches an
            // instance of T or a subclass; a null value matches any reference-typed parameter.
            MethodInfo set = viewModel.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m =>
            {
                ParameterInfo[] parameters = m.GetParameters();
                return m.Name == "Set" && parameters.Length == 1 &&
                       (model == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(model));
            });
            if (set == null)
            {
                // Both callers run inside Refresh's try, so this ends up as a logged warning.
                throw new MissingMethodException(viewModel.GetType().Name, "Set(" + model?.GetType().Name + ")");
            }

            set.Invoke(viewModel, new[] { model });
        }
    }
}
