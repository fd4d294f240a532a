// Stand-in for UnityEngine.EventSystems and UnityEngine.UI (Unity UI package): selection, pointer events,
// graphics, buttons, toggles and the content size fitter. Layout and drawing are not done.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// current always holds one instance here, whereas in Unity it is null until an EventSystem
        /// is enabled in the scene.
        /// </summary>
        public static EventSystem current { get; } = new();

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color selectedColor;

        public static ColorBlock defaultColorBlock => new()
        {
            normalColor = Color.white,
            selectedColor = new Color(0.96f, 0.96f, 0.96f),
        };
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new();

        /// <summary>A click reaches the listeners only while the button is active and interactable.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (Running && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// isOn is a plain field here, so setting it notifies nothing; in Unity it is a property
        /// whose setter fires onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            PreferredSize,
        }

        public FitMode horizontalFit;
        public FitMode verticalFit;
    }
}
