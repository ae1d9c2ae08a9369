/*
 * Stores one model and notifies bound views when it is replaced.
 */
namespace VM.MVVM
{
    /// <summary>
    /// A view model over one model object.
    /// </summary>
    public abstract class MVVMGenericDefaultViewModel<T> : MVVMViewModel where T : class
    {
        public T Model { get; protected set; }

        public virtual void Set(T model)
        {
            Model = model;
            InvokeEventModelViewChanged();
        }

        protected override bool IsModelNotNull()
        {
            // A destroyed Unity object counts as no model through Unity's bool conversion, not
            // plain reference null.
            return Model is UnityEngine.Object unityModel ? unityModel : Model != null;
        }
    }
}
