/*
 * Holds the player's coins, which act as energy, and the item components found among its children.
 * Every write to Coins raises CoinsChanged. In Awake a handler is attached that plays the
 * EnergyReceived sound on every change, spending included. Coins grow from a self-repeating timer,
 * started in Awake, and from each PuzzleSolved message. TryUseItem spends an item's price only
 * when the balance covers it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Puzzle;
using Vellenia.GMTK23.UserInterface;
using Vellenia.PauseSystem;
using Vellenia.Timers;
using UnityEngine;

namespace Vellenia.GMTK23.Inventory
{
    public class InventoryManager : PauseBehavior
    {
        [SerializeField] private int _coins;
        [SerializeField] private int _coinsRechargeTime;
        [SerializeField] private int _coinsRechargeAmount;
        [SerializeField] private int _coinsRechargeAmountPerPuzzle;

        private Mediator _mediator;
        private AudioManager _audioManager;

        public event EventHandler<int> CoinsChanged;

        public List<IItem> Items { get; private set; }

        public int Coins
        {
            get => _coins;
            set
            {
                _coins = value;
                CoinsChanged?.Invoke(this, _coins);
            }
        }

        public List<TooltipData> TooltipItems = new();

        protected override void Awake()
        {
            base.Awake();
            // The item list is fixed at Awake; items added as children later are not picked up.
            Items = GetComponentsInChildren<IItem>().ToList();
            
            _mediator = GameContext.GetService<Mediator>();
            _audioManager = GameContext.GetService<AudioManager>();
            // The services are fetched first, and the timer's callback runs later, so the sound
            // handler added below is already attached when the first recharge lands.
            RechargeCoins();
            
            CoinsChanged += (sender, v) =>
            {
                _audioManager.PlayFX(AudioManager.FXSounds.EnergyReceived);
            };
        }

        private void OnEnable()
        {
            // OnEnable runs after Awake, so _mediator is already set when this subscribes.
            _mediator.Subscribe<PuzzleSolved>(OnPuzzleSolved);
        }

        private void OnDisable()
        {
            _mediator.Unsubscribe<PuzzleSolved>(OnPuzzleSolved);
        }

        public void SetEnergy(int energy)
        {
            // This goes through the Coins property so listeners and the sound are notified, unlike
            // writing _coins directly.
            Coins = energy;
        }

        private void OnPuzzleSolved(PuzzleSolved obj)
        {
            _audioManager.PlayFX(AudioManager.FXSounds.PuzzleSolved);
            Coins += _coinsRechargeAmountPerPuzzle;
        }

        private void RechargeCoins()
        {
            // Each tick adds the recharge amount and schedules the next tick, so the recharge
            // repeats for as long as the timers keep running.
            InvokeAfter.Create(_coinsRechargeTime, () =>
            {
                Coins += _coinsRechargeAmount;
                RechargeCoins();
            });
        }

        public bool TryUseItem(IItem item)
        {
            if (!CanUse(item))
            {
                return false;
            }

            Coins -= item.Price;
            return true;
        }

        /// <summary>
        /// Equality passes: with 5 coins, an item priced 5 can be used and leaves 0.
        /// </summary>
        public bool CanUse(IItem item) => Coins >= item.Price;
    }
}
