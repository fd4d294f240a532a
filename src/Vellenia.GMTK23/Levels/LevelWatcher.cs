/*
 * Runs a level as a chain of child rooms, queued in hierarchy order. NextRoom makes the next room
 * current, resets the countdown, and initialises the room after it ahead of time. It also listens
 * on the current room's door. Each NPC that passes the door is moved to the next room's spawner
 * and deactivated. When every NPC has passed, the level advances, moves the camera, and raises
 * RoomChanged once the camera arrives. When the countdown runs out while TimeRunning is set, the
 * room is disabled and LevelFinished is posted with Won true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.Puzzles;
using Vellenia.GMTK23.Room;
using Vellenia.PauseSystem;
using Vellenia.UI.MVP;
using UnityEngine;

namespace Vellenia.GMTK23.Levels
{
    public class LevelWatcher : PauseBehavior
    {
        [SerializeField] private int _startingEnergy;
        [SerializeField] private float _baseTime;
        [SerializeField] private int _difficulty;

        public event EventHandler<RoomManager> RoomChanged;

        private Queue<RoomManager> _rooms;
        private RoomManager _currentRoom;
        private RoomManager _nextRoom;

        private MvpManager _mvpManager;
        private Mediator _mediator;

        private int _npcsInNextRoom;
        private float _time;

        public Camera Camera { get; set; }

        public NpcManager NpcManager { get; set; }

        public RoomManager RoomManager => _currentRoom;
        public int StartingEnergy => _startingEnergy;
        public bool TimeRunning { get; set; }

        public int Difficulty => _difficulty;

        protected override void Awake()
        {
            base.Awake();
            _rooms = new Queue<RoomManager>(GetComponentsInChildren<RoomManager>());
            _mvpManager = GameContext.GetService<MvpManager>();
            _mediator = GameContext.GetService<Mediator>();
            NextRoom();
        }

        private void OnEnable()
        {
            // Awake has already run NextRoom, so the HUD starts with _baseTime.
            _mvpManager.With<Presenters.HudPresenter>(presenter => presenter.SetTime(_time));
        }

        private void Update()
        {
            if (!TimeRunning)
            {
                return;
            }

            _time = _time - Time.deltaTime;
            // The HUD is updated only while the time is non-negative, so it never shows a negative
            // value.
            if (_time >= 0)
                _mvpManager.With<Presenters.HudPresenter>(presenter => presenter.SetTime(_time));
            if (_time <= 0)
            {
                // From this point _time is held at 0. If TimeRunning is still set on later frames,
                // the time drops below 0 again and this block runs once more.
                _currentRoom.RoomEnabled = false;
                _time = 0;
                _mediator.Notify(new LevelFinished { Won = true });
            }
        }

        private void NextRoom()
        {
            _npcsInNextRoom = 0;

            // The first call takes the current room from the queue and initialises it. Later calls
            // reuse the room that was initialised ahead of time, so no room is initialised twice.
            if (_nextRoom == null)
            {
                _currentRoom = _rooms.Dequeue();
                _currentRoom.InitRoom();
            }
            else
            {
                _currentRoom = _nextRoom;
                _nextRoom = null;
            }

            _currentRoom.RoomEnabled = true;
            _time = _baseTime;

            // Only a room that has a successor hooks its door, and only when the door object is a
            // RoomDoor; the last room never advances.
            if (_rooms.TryDequeue(out var room))
            {
                _nextRoom = room;
                _nextRoom.InitRoom();

                var door = _currentRoom.Door;
                if (door.Type == RoomObjectType.RoomDoor)
                {
                    door.GetComponent<RoomDoor>().NpcEntered += OnNpcEntered;
                }
            }
            else
            {
                _nextRoom = null;
            }
        }

        private void OnNpcEntered(object sender, INpcCharacter e)
        {
            _npcsInNextRoom++;
            // NPCs are parked in the next room but stay inactive until the room change finishes.
            e.Position = _nextRoom.Spawner.transform.position;
            e.RoomManager = _nextRoom;
            e.IsActive = false;
            e.ResetPath();

            // The level advances only once the number of entries equals the total NPC count. With
            // 3 characters, the third entry triggers NextRoom. NpcManager must be set by then.
            if (_npcsInNextRoom != NpcManager.Characters.Count)
            {
                return;
            }

            // The handler is removed before NextRoom runs, because NextRoom replaces _currentRoom
            // with the room whose door is hooked next.
            _currentRoom.Door.GetComponent<RoomDoor>().NpcEntered -= OnNpcEntered;
            NextRoom();

            _currentRoom.CameraPoint.MoveCamera(Camera);
            // The handler is added after MoveCamera is called and removes itself when it fires, so
            // RoomChanged is raised once per room change.
            _currentRoom.CameraPoint.CameraPointReached += CameraPointOnCameraPointReached;
        }

        private void CameraPointOnCameraPointReached(object sender, EventArgs e)
        {
            _currentRoom.CameraPoint.CameraPointReached -= CameraPointOnCameraPointReached;
            RoomChanged?.Invoke(this, _currentRoom);
        }
    }
}
