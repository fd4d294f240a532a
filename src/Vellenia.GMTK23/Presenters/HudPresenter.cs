/*
 * Drives the in-game HUD. It builds one button per inventory item, keeps the coin and timer labels
 * current, shows an item tooltip that follows the mouse, and turns an item click into that item's
 * effect. InventoryManager, NpcManager and RoomManager are assigned from outside, and the
 * NpcManager and RoomManager setters also pass the value to the PlacingGraphic. The PlacingGraphic
 * raises the NPC or grid-position picks handled here. A click is checked with CanUse and then
 * dispatched by item interface: some items apply at once, others arm the PlacingGraphic and wait
 * for a pick before spending through TryUseItem.
 */
using Vellenia.GameCore.DI;
using Vellenia.GameCore.DI.Attributes;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.Inventory;
using Vellenia.GMTK23.Inventory.Actions;
using Vellenia.GMTK23.Inventory.Constraints;
using Vellenia.GMTK23.Inventory.Interface;
using Vellenia.GMTK23.Inventory.Items.Obstacles;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.UserInterface;
using Vellenia.UI.MVP.Presenters;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;

namespace Vellenia.GMTK23.Presenters
{
    public class HudPresenter : Presenter
    {
        /// <summary>
        /// Holds one ItemButton per inventory item created by RenderButtons. CheckButtonsUsage
        /// walks this list to enable or disable each button.
        /// </summary>
        private readonly List<ItemButton> _buttons = new();

        [SerializeField]
        private GameObject _itemButtonPrefab;

        [SerializeField]
        private Transform _itemButtonsParent;

        [SerializeField]
        private PlacingGraphic _placingGraphic;

        [SerializeField]
        private TextMeshProUGUI _timeText;
        
        [SerializeField]
        private TextMeshProUGUI _coins;

        [SerializeField] 
        private Tooltip _toolTip;
        
        /// <summary>
        /// Set by ToggleTooltip. While it is true, Update keeps the tooltip 150 pixels above the
        /// cursor.
        /// </summary>
        private bool _isToolTipDisplayed;

        private InventoryManager _inventoryManager;
        private NpcManager _npcManager;
        private RoomManager _roomManager;
        private AudioManager _audioManager;
        
        [Inject] 
        private Mediator _mediator;

        public InventoryManager InventoryManager
        {
            get => _inventoryManager;
            // Each assignment subscribes to CoinsChanged again and instantiates a further full set
            // of buttons, because nothing here removes the earlier ones.
            set
            {
                _inventoryManager = value;
                _inventoryManager.CoinsChanged += InventoryManagerOnCoinsChanged;
                // Called directly so the coin label is filled before any CoinsChanged event.
                // RenderButtons follows and refreshes the button states itself.
                InventoryManagerOnCoinsChanged(this, _inventoryManager.Coins);
                RenderButtons();
            }
        }

        public void SetTime(float time)
        {
            // Formats seconds as minutes:seconds, so 125.7 shows "02:05". The mm format is only
            // the minutes component, so 3725 seconds also shows "02:05".
            _timeText.text = System.TimeSpan.FromSeconds(time).ToString(@"mm\:ss");
        }

        public NpcManager NpcManager
        {
            get => _npcManager;
            set
            {
                _npcManager = value;
                _placingGraphic.NpcManager = value;
            }
        }

        public RoomManager RoomManager
        {
            get => _roomManager;
            set
            {
                _roomManager = value;
                _placingGraphic.RoomManager = value;
            }
        }

        #region LifeCycle

        private void Update()
        {
            if (_isToolTipDisplayed)
            {
                var mousePos = Input.mousePosition;
                _toolTip.transform.position = new Vector2(mousePos.x, mousePos.y + 150);
            }
        }

        /// <summary>
        /// Placement mode starts off. AudioManager is fetched here and is needed later by the
        /// single-placement handler. OnDisable removes the mediator subscription added here.
        /// </summary>
        private void OnEnable()
        {
            _placingGraphic.Active = false;
            _audioManager = GameContext.GetService<AudioManager>();
            _mediator.Subscribe<ToggleTooltip>(ToggleTooltip);
        }

        private void OnDisable()
        {
            _mediator.Unsubscribe<ToggleTooltip>(ToggleTooltip);
        }

        #endregion

        /// <summary>
        /// When the tooltip is shown, it is placed at the cursor immediately, because Update only
        /// moves it on later frames. It is filled with the TooltipItems entry whose Item matches
        /// the button's item; FirstOrDefault passes null to Populate when no entry matches.
        /// </summary>
        public void ToggleTooltip(ToggleTooltip message)
        {
            var button = message.Button;
            _toolTip.gameObject.SetActive(message.Visible);
            _isToolTipDisplayed = message.Visible;

            if (message.Visible)
            {
                var mousePos = Input.mousePosition;
                _toolTip.transform.position = new Vector2(mousePos.x, mousePos.y + 150);
                var data = InventoryManager.TooltipItems.FirstOrDefault(x => x.Item == button.Item);
                _toolTip.Populate(data);
            }
        }

        /// <summary>
        /// Does nothing until an InventoryManager is set. Buttons are parented under
        /// _itemButtonsParent and then checked for usability.
        /// </summary>
        private void RenderButtons()
        {
            if (InventoryManager == null)
            {
                return;
            }

            foreach (var item in InventoryManager.Items)
            {
                var button = Instantiate(_itemButtonPrefab, _itemButtonsParent).GetComponent<ItemButton>();
                button.Item = item;
                button.Click += ButtonOnClick;
                _buttons.Add(button);
            }

            CheckButtonsUsage();
        }

        /// <summary>
        /// The first matching branch wins, in this order: ITargetAll, ISingleTarget,
        /// IPlaceMultiplePrefab, IPlacePrefab. An item that implements several of these takes only
        /// the first.
        /// </summary>
        private void ButtonOnClick(object sender, IItem e)
        {
            if (sender is not ItemButton button)
            {
                return;
            }

            if (!_inventoryManager.CanUse(e))
            {
                return;
            }
            
            if (e is ITargetAll allItem)
            {
                // The item is spent before Apply, so a failed TryUseItem leaves every character
                // untouched.
                if (!_inventoryManager.TryUseItem(e))
                {
                    return;
                }
                allItem.Apply(NpcManager.Characters);
            }
            else if(e is ISingleTarget)
            {
                // Single-target items are not spent yet. The local handler runs on the next NPC
                // pick and detaches itself first, so later picks do not run it again.
                _placingGraphic.Active = true;
                _placingGraphic.TargetSelected += NpcSelected;
                button.MarkAsActive();

                void NpcSelected(object placingGraphic, INpcCharacter character)
                {
                    _placingGraphic.Active = false;
                    _placingGraphic.TargetSelected -= NpcSelected;

                    // An INpcRequire item whose constraint rejects the chosen NPC is cancelled and
                    // not spent.
                    if (e is INpcRequire npcCondition)
                    {
                        if (!npcCondition.CheckConstraint(character))
                        {
                            button.UnmarkAsActive();
                            return;
                        }
                    }
                    
                    if (!_inventoryManager.TryUseItem(e))
                    {
                        button.UnmarkAsActive();
                        return;
                    }
                    button.UnmarkAsActive();
                    
                    // Obtains the typed reference. This handler is only attached for ISingleTarget
                    // items, so Apply runs after every successful spend.
                    if (e is ISingleTarget targetNpc)
                    {
                        targetNpc.Apply(character);
                    }
                }
                
            }else if (e is IPlaceMultiplePrefab multiObjectPlace)
            {
                if (!_inventoryManager.CanUse(e))
                {
                    return;
                }
                
                // Placement stays armed across clicks. Each click while Charges is above zero uses
                // one charge and spawns the prefab. The first click after the charges run out
                // spends the item through TryUseItem and ends placement. With Charges 3, clicks 1
                // to 3 spawn three objects and click 4 spends the item without spawning.
                _placingGraphic.Active = true;
                _placingGraphic.PositionSelected += GridObjectSelectedMulti;
                button.MarkAsActive();

                void GridObjectSelectedMulti(object placingGraphic, Vector2 position)
                {

                    if (multiObjectPlace.Charges <= 0)
                    {
                        _inventoryManager.TryUseItem(e);
                        _placingGraphic.Active = false;
                        _placingGraphic.PositionSelected -= GridObjectSelectedMulti;
                        button.UnmarkAsActive();
                        return;
                    }

                    multiObjectPlace.Charges--;
                    _roomManager.SpawnObject(multiObjectPlace.Prefab, position);
                    multiObjectPlace.PrefabPlaced();
                }
                
            }
            else if (e is IPlacePrefab singlePrefabPlace)
            {
                _placingGraphic.Active = true;
                _placingGraphic.PositionSelected += GridObjectSelected;
                button.MarkAsActive();

                // Placement ends and the handler detaches before spending. A failed TryUseItem
                // therefore still exits placement, without spawning anything.
                void GridObjectSelected(object placingGraphic, Vector2 position)
                {
                    _placingGraphic.Active = false;
                    _placingGraphic.PositionSelected -= GridObjectSelected;
                    
                    if (!_inventoryManager.TryUseItem(e))
                    {
                        button.UnmarkAsActive();
                        return;
                    }

                    button.UnmarkAsActive();
                    
                    // Barricades get their own placement sound. All other single-placement items
                    // play ItemPlaced.
                    if (e is Barricade)
                    {
                        _audioManager.PlayFX(AudioManager.FXSounds.BarricadePlaced);
                    }
                    else
                    {
                        _audioManager.PlayFX(AudioManager.FXSounds.ItemPlaced);
                    }
                    _roomManager.SpawnObject(singlePrefabPlace.Prefab, position);
                    singlePrefabPlace.PrefabPlaced();
                }
                
            }
            
        }
        

        /// <summary>
        /// Updates the coin label and re-runs CanUse for every button after each coin change.
        /// </summary>
        private void InventoryManagerOnCoinsChanged(object sender, int e)
        {
            _coins.text = e.ToString();
            CheckButtonsUsage();
        }

        private void CheckButtonsUsage()
        {
            foreach (var button in _buttons)
            {
                // Each button's Interactable flag mirrors CanUse for its own item.
                button.Interactable = _inventoryManager.CanUse(button.Item);
            }
        }
    }
}
