/*
 * Exit of a room that lets NPCs leave only after the room's puzzles are gone. An NPC touching the
 * trigger escapes at once if RoomManager lists no puzzles. Otherwise it is kept in a waiting list
 * until a LevelCleared message arrives through the Mediator, which switches the light on and makes
 * every waiting NPC escape.
 */
using System.Collections.Generic;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.NPCs;
using UnityEngine;

namespace Vellenia.GMTK23.Room
{
    public class ExitDoor: MonoBehaviour
    {
        [SerializeField] private Sprite _lightOn;
        [SerializeField] private Sprite _lightOff;
        [SerializeField] private SpriteRenderer _spriteRenderer;
    
        /// <summary>
        /// NPCs that reached the door while puzzles remained; they are released together on
        /// LevelCleared.
        /// </summary>
        private readonly List<INpcCharacter> _awaiting = new ();
        private RoomManager _roomManager;
        private Mediator _mediator;

        private void Awake()
        {
            _roomManager = GetComponentInParent<RoomManager>();
            // Resolved in Awake because OnEnable, which runs after it, subscribes through the
            // mediator.
            _mediator = GameContext.GetService<Mediator>();
        }
        
        private void OnEnable()
        {
            // Each enable resets the light to off and subscribes; OnDisable removes the
            // subscription, so a disabled door ignores LevelCleared.
            _spriteRenderer.sprite = _lightOff;
            _mediator.Subscribe<LevelCleared>(OnLevelCleared);
        }

        private void OnDisable()
        {
            _mediator.Unsubscribe<LevelCleared>(OnLevelCleared);
        }

        private void OnLevelCleared(LevelCleared obj)
        {
            _spriteRenderer.sprite = _lightOn;
            foreach (var npc in _awaiting)
            {
                npc.EscapeRoom();
            }
        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if(!other.CompareTag("NPC"))
                return;

            // The collider may sit on a child object, so the character is looked up on that object
            // or its parents.
            var character = other.gameObject.GetComponentInParent<INpcCharacter>();

            if (character == null)
                return;

            if (_roomManager.Puzzles.Count > 0)
            {
                _awaiting.Add(character);
                return;
            }

            character.EscapeRoom();
        }
    }
}
