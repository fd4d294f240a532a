/*
 * Drives one NPC each frame while IsActive is set. It walks a queue of grid cells, converting each
 * cell to a world position offset by the RoomManager's transform. A barricade or puzzle door on
 * the next cell stops it there until the barricade is destroyed or the door opens. On reaching the
 * last cell it starts solving the target's puzzle, if the target has one. Speed is the base speed
 * scaled by the attributes. Zero speed idles the NPC and pauses its puzzle, and ResetMovementSpeed
 * restores speed and resumes solving.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.Inventory.Items.Obstacles.Instances;
using Vellenia.GMTK23.NPCs.Interface;
using Vellenia.GMTK23.Puzzles;
using Vellenia.GMTK23.Room;
using Vellenia.GMTK23.UserInterface;
using Vellenia.PauseSystem;
using UnityEngine;
using UnityEngine.Serialization;
using DI = Vellenia.GameCore.DI;

namespace Vellenia.GMTK23.NPCs
{
    public class NpcCharacter : PauseBehavior, INpcCharacter
    {
        [SerializeField]
        private float _movementSpeed = 1f;
        [FormerlySerializedAs("Attributes")] [SerializeField]
        private NpcAttributes _attributes;
        [SerializeField]
        private ProgressBar _progressBar;
        /// <summary>
        /// Stun state and the seconds left, shown on _progressBar. Only ResetMovementSpeed clears
        /// the flag.
        /// </summary>
        private bool _isStun;
        private float _stunDuration;

        /// <summary>
        /// Grid cells still to visit. Assigning Path replaces the whole queue but leaves the step
        /// in progress untouched.
        /// </summary>
        private Queue<(int, int)> _pathQueue = new Queue<(int, int)>();
        /// <summary>
        /// Vector3.zero means no step is in progress, so the next movement update dequeues a new
        /// cell.
        /// </summary>
        private Vector3 _targetPosition = Vector3.zero;
        [SerializeField]
        private NpcStatsView _npcStatsView;
        [SerializeField]
        private StatsViewTrigger _statsViewTrigger;

        [SerializeField]
        private Transform _rendererTransform;
        [SerializeField]
        private Animator _animator;
		/// <summary>
		/// Trigger hashes are computed once and shared by all instances.
		/// </summary>
		private static readonly int Idle = Animator.StringToHash("Idle");
		private static readonly int Walk = Animator.StringToHash("Walk");
		private static readonly int Punch = Animator.StringToHash("Punch");
		private static readonly int Tinkering = Animator.StringToHash("Tinkering");
		private RoomObject _target;
        
        public event EventHandler Escaped;

        private BarricadeInstance _barricade;
        private PuzzleDoor _puzzleDoor;
        private float _currentMovementSpeed;
        public bool IsEscaping { get; set; }
        public bool IsActive { get; set; }
        public bool HasTarget { get; private set; }

        /// <summary>
        /// False during the final step once the queue is empty, so NpcManager does not reroute an
        /// NPC that is arriving.
        /// </summary>
        public bool IsWalking => HasTarget && _pathQueue.Count > 0;
        public bool IsSolvingPuzzle { get; private set; }
        public bool IsSlowedDown { get; set; }
        public bool IsGlued { get; set; }

        public (int,int)[] Path { set => _pathQueue = new Queue<(int,int)>(value); }
        public float CurrentMovementSpeed
        {
            get => _currentMovementSpeed;
            set
            {
                _currentMovementSpeed = value;
                // An exact zero, for example from a full slow, triggers the idle animation and
                // pauses the current puzzle.
                if (_currentMovementSpeed == 0)
                {
                    _animator.SetTrigger(Idle);
                    _puzzle?.StopSolving();
                }
            }
        }

        public Vector3 Position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Vector2Int GridPosition { get; set; }

        public RoomObject Target
        {
            get => _target;
            set
            {
                _target = value;
                HasTarget = _target != null;
            }
        }
        public Transform Transform => transform;

        public RoomManager RoomManager { get; set; }

        private IPuzzle _puzzle;
        [CanBeNull]
        private AudioManager _audioManager;
        private float _lastSolvingSfxPlay;

        protected override void Awake()
        {
            base.Awake();
            _audioManager = DI.GameContext.GetService<AudioManager>();

            // Sets the initial speed without the walking sound or animation.
            ResetMovementSpeed(false);

            _npcStatsView.Visible = false;
            _statsViewTrigger.ToggleStatsView += (_, visible) => _npcStatsView.Visible = visible;
            _progressBar.gameObject.SetActive(false);
        }

        private void Start()
        {
            // Done in Start rather than Awake because Instantiate runs Awake before NpcManager
            // renames the object, and Start runs later, so the label gets the prefab name.
            _npcStatsView.Attributes = _attributes;
            _npcStatsView.Name = name;
        }

        private void Update()
        {
            // Inactive NPCs neither move, solve, fight nor count down a stun.
            if (!IsActive) return;

            ProcessCharacterMovement();
            ProcessPuzzleSolving();
            ProcessBarricadeFighting();
            ProcessStatusBar();
            ProcessPuzzleDoor();
        }
        /// <summary>
        /// Rotates only the renderer about Z so it faces the target. Atan2(y, x) gives degrees from
        /// +X, so a target straight above gives 90.
        /// </summary>
        private void LookAtZAxis(Vector3 target)
        {
            Vector3 direction = target - transform.position;
            direction.Normalize();
	        var angle = Mathf.Atan2(direction.y, direction.x)*Mathf.Rad2Deg;
            _rendererTransform.rotation = Quaternion.Euler(0,0,angle);
        }
        private bool stunBefore = false;
        private void ProcessCharacterMovement()
        {
            // While a barricade or door is stored, movement is frozen.
            if(_barricade != null || _puzzleDoor != null) return;
            Vector3 moveTo;
            if (_targetPosition == Vector3.zero)
            {
                // With no cells left, the NPC idles and stops its walking loop, which is keyed by
                // the object name.
                if (_pathQueue.Count == 0)
                {
                    _animator.SetTrigger(Idle);
                    _audioManager.StopRepeatingFX(AudioManager.FXSounds.Walking1, gameObject.name);
                    return;
                }
                
                var next = _pathQueue.Dequeue();

                var gridPosition = new Vector2Int(next.Item1, next.Item2);
                _targetPosition = Layout.ConvertToWorld(gridPosition);
                // Layout positions are room-local, so the room's world offset is added.
                _targetPosition += RoomManager.transform.position;
                
                // _targetPosition stays set, so once the barricade is gone the NPC continues
                // toward this same cell without dequeuing another.
                if (RoomManager.CheckForBarricade(gridPosition, out BarricadeInstance barricade))
                {
                    LookAtZAxis(_targetPosition);
                    _barricade = barricade;
                    return;
                }
                
                if (RoomManager.CheckForPuzzleDoor(gridPosition, out PuzzleDoor puzzleDoor))
                {
                    LookAtZAxis(_targetPosition);
                    _puzzleDoor = puzzleDoor;
                    return;
                }
            }
            
            // MoveTowards never overshoots, so the exact comparison below is eventually met. At
            // speed 2 and deltaTime 0.02 the NPC moves 0.04 units per frame.
            moveTo = Vector3.MoveTowards(transform.position, _targetPosition, CurrentMovementSpeed * Time.deltaTime);
            _animator.SetTrigger(Walk);
            // Walking sound is suppressed while stunned.
            if(!_isStun) _audioManager.PlayRepeatingFX(AudioManager.FXSounds.Walking1, gameObject.name);
            LookAtZAxis(_targetPosition);
            transform.position = moveTo;
            GridPosition = Layout.ConvertToGrid(moveTo - RoomManager.transform.position);

            if (transform.position != _targetPosition) return;
            _targetPosition = Vector3.zero;

            // The target is checked for a puzzle only after arriving at the last cell.
            if (_pathQueue.Count != 0) return;

            _puzzle = _target.GetComponent<IPuzzle>();
            if(_puzzle == null) return;

            _puzzle.StartSolving(this);
            _audioManager.PlayRepeatingFX(AudioManager.FXSounds.PuzzleSolving, gameObject.name);
            IsSolvingPuzzle = true;

            // Timer puzzles get their duration scaled by this NPC's solve-time coefficient.
            AffectPuzzleStats(_puzzle);
        }

        private void ProcessPuzzleSolving()
        {
            if (!IsSolvingPuzzle) return;

            // Keeps tinkering each frame until the puzzle reports itself solved.
            if (!_puzzle.IsSolved)
            {
                _animator.SetTrigger(Tinkering);
                return;
            }
            _audioManager.StopRepeatingFX(AudioManager.FXSounds.PuzzleSolving, gameObject.name);

            IsSolvingPuzzle = false;
            _puzzle = null;
            // Clearing Target sets HasTarget false, so NpcManager assigns a new target on a later
            // frame.
            Target = null;
            _animator.SetTrigger(Idle);
        }

        private void ProcessBarricadeFighting()
        {
            if (_barricade == null) return;

            // Damage is per second, scaled by frame time. At 10 DPS, a 0.1 s frame removes 1 hit
            // point.
            _barricade.HitPoints -= _attributes.GetStrengthDps() * Time.deltaTime;
            _animator.SetTrigger(Punch);
            if (_barricade.HitPoints > 0) return;
            
            if (_barricade != null)
            {
                Destroy(_barricade.gameObject);
                _audioManager.StopRepeatingFX(AudioManager.FXSounds.BarricadeDamage, "Player");
                _audioManager.PlayFX(AudioManager.FXSounds.BarricadeDestroyed);
            }
                
            // Clearing the field lets movement resume on the next frame.
            _barricade = null;
        }

        private void ProcessPuzzleDoor()
        {
            if(_puzzleDoor == null) return;
            // The NPC waits at the door until it reports Opened.
            if(!_puzzleDoor.Opened)return;
            _puzzleDoor = null;
        }
        
        private void AffectPuzzleStats(IPuzzle puzzle)
        {
            if(puzzle is not TimerPuzzle timerPuzzle) return;
            timerPuzzle.ApplyCoefficient(_attributes.GetSolveTimeCoefficient());
        }

        public NpcAttributes Attributes => _attributes;

        public void ResetMovementSpeed(bool applySfxAnim = true)
        {
            // Speed is base × (1 + coefficient), so base 1 and coefficient 0.5 give 1.5. Going
            // through the property means a zero result still idles the NPC.
            CurrentMovementSpeed = _movementSpeed + _movementSpeed * _attributes.GetWalkSpeedCoefficient();
            IsSlowedDown = false;
            if (_isStun)
            {
                _isStun = false;
            }

            // Resumes a puzzle paused by a zero speed.
            _puzzle?.ResumeSolving();
            if(!applySfxAnim) return;
            
            _audioManager.PlayRepeatingFX(AudioManager.FXSounds.Walking1, gameObject.name);
            _animator.SetTrigger(Walk);
        }

        public void EscapeRoom()
        {
            // Only raises the event. NpcManager removes and destroys the NPC in response.
            Escaped?.Invoke(this, EventArgs.Empty);
        }

        public void Remove()
        {
            Destroy(gameObject);
        }

        public void ResetPath()
        {
            // Writes the field directly, so HasTarget is cleared on the next line rather than by
            // the Target setter.
            _target = null;
            HasTarget = false;
            _targetPosition = Vector3.zero;
            _pathQueue.Clear();
        }

        public void OnStun(float duration)
        {
	        _audioManager.PlayFX(AudioManager.FXSounds.FrozenStun);
            _audioManager.StopRepeatingFX(AudioManager.FXSounds.Walking1, gameObject.name);
            _isStun = true;
            // The bar's maximum receives the duration cast to int, while its value counts down
            // from the float duration.
            _progressBar.RewriteMaxValue((int) duration);
            _stunDuration = duration;
            _progressBar.gameObject.SetActive(true);
            _animator.SetTrigger(Idle);
		}
        
        private void ProcessStatusBar()
        {
            // While stunned the bar shows the remaining seconds. Otherwise it is hidden every
            // frame.
            if (_isStun)
            {
                _stunDuration -= Time.deltaTime;
                _progressBar.Value = _stunDuration;
            }
            else
            {
                _progressBar.gameObject.SetActive(false);
            }
        }
    }
}
