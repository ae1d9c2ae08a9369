// Stand-in for Unity's UI event system (not rebuilt): selection, pointer clicks and submit.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    /// <summary>The scene's event system: the first active one is current; it keeps the selected object.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => Engine.AllObjects.OfType<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected)
            {
                return;
            }

            GameObject previous = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (previous)
            {
                foreach (IDeselectHandler handler in previous.GetComponents<IDeselectHandler>())
                {
                    handler.OnDeselect(new BaseEventData(this));
                }
            }
        }
    }
}
