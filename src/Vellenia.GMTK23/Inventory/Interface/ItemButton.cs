/*
 * Drives one inventory slot. It shows an item's icon and re-raises the Unity button click as a
 * Click event that carries the item. It swaps its image colour between an inspector-set active
 * colour and the colour it started with. Pointer enter and exit send a ToggleTooltip message
 * through the mediator so a separate tooltip listener can show or hide data for this button.
 */
using System;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.Timers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Vellenia.GMTK23.Inventory.Interface
{
    public class ItemButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button _button;
        [SerializeField] private MPUIKIT.MPImage _mpImage;
        [SerializeField] private Image _iconObject;

        private float _enterTime;
        
        private bool _isPointerOver;
        private bool _displayedTooltip;

        Mediator _mediator;
        [SerializeField] private Color _activeColor;
        private Color _defaultColor;

        public event EventHandler<IItem> Click;

        private IItem _item;

        public IItem Item
        {
            get => _item;
            set
            {
                // Setting an item also pushes its icon to the image, so assigning null throws
                // here.
                _item = value;
                Icon = _item.Icon;
            }
        }

        private Sprite Icon
        {
            set => _iconObject.sprite = value;
        }

        public bool Interactable
        {
            set => _button.interactable = value;
        }


        private void Awake()
        {
            // This is read before any MarkAsActive call, so UnmarkAsActive restores the colour set
            // in the scene.
            _defaultColor = _mpImage.color;
            _mediator = GameContext.GetService<Mediator>();
        }

        private void OnEnable()
        {
            // This is paired with the removal in OnDisable, so re-enabling the object never
            // registers the handler twice.
            _button.onClick.AddListener(OnButtonClick);
        }
        
        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            Click?.Invoke(this, Item);
        }

        public void MarkAsActive()
        {
            _mpImage.color = _activeColor;
        }
        
        public void UnmarkAsActive()
        {
            _mpImage.color = _defaultColor;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Passes this button itself so the listener can tell which slot the pointer is over;
            // the exit handler sends the same message with Visible false.
            _mediator.Notify(new ToggleTooltip
            {
                Button = this,
                Visible = true
            });
            _displayedTooltip = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _mediator.Notify(new ToggleTooltip
            {
                Button = this,
                Visible = false
            });
            _displayedTooltip = false;
        }
    }
}
