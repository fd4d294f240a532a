/*
 * A pausable puzzle that counts up while an NPC works on it and reports when it is done. Awake
 * takes the tier's base time from the config. StartSolving scales that time by the NPC's
 * solve-time coefficient, shows the progress canvas and starts the timer. Update adds frame time
 * to the bar until the limit is reached, and HasBeenSolved then marks the puzzle solved, hides the
 * canvas and raises PuzzleSolved. StopSolving and ResumeSolving pause and continue without
 * resetting progress, and they do nothing once the puzzle is solved.
 */
using System;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.Room;
using Vellenia.GMTK23.UserInterface;
using Vellenia.PauseSystem;
using UnityEngine;

namespace Vellenia.GMTK23.Puzzles
{
    public class TimerPuzzle : PauseBehavior, IPuzzle
    {
        [SerializeField]
        private float _timeToSolve = 10f;

        private float _defaultTimeToSolve;
        
        [SerializeField]
        private GameObject _canvas;

        [SerializeField]
        private ProgressBar _progressBar;
        
        [SerializeField]
        private PuzzleTier _tier;

        [SerializeField]
        private PuzzleTierConfig _config;

        /// <summary>
        /// Seconds accumulated from Time.deltaTime. The value survives Stop and Resume and is
        /// cleared only by ResetProgress.
        /// </summary>
        private float _timerProgress;

        private bool _timerIsActive;

        public event EventHandler PuzzleSolved;

        public bool IsSolved { get; set; }
        public PuzzleTier Tier => _tier;

        /// <summary>
        /// Only looks up the RoomObject on this GameObject, returning null if there is none.
        /// Nothing is destroyed or changed.
        /// </summary>
        public RoomObject Remove()
        {
            return gameObject.GetComponent<RoomObject>();
        }
        
        public void ResetProgress()
        {
            _timerProgress = 0;
        }
        
        /// <summary>
        /// Scales the current limit, not the config value: limit * (1 + coefficient). With 20 s and
        /// Logic 8 (-0.3), the limit becomes 14 s; a second call compounds to 9.8 s. The bar's
        /// maximum is rounded to whole seconds, so 9.8 becomes 10.
        /// </summary>
        public void ApplyCoefficient(float coefficient)
        {
            _defaultTimeToSolve = _timeToSolve;
            _timeToSolve = _timeToSolve + (_timeToSolve * coefficient);
            _progressBar.RewriteMaxValue(Mathf.RoundToInt(_timeToSolve), true);
        }

        protected override void Awake()
        {
            base.Awake();
            // The serialized default is always replaced by the tier's configured time.
            _timeToSolve = _config.GetTimeToSolve(_tier);
            _progressBar.RewriteMaxValue(Mathf.RoundToInt(_timeToSolve), true);
        }

        private void Update()
        {
            // Nothing accumulates before StartSolving or ResumeSolving, or after the puzzle is
            // solved.
            if (!_timerIsActive || IsSolved)
            {
                return;
            }

            _timerProgress += Time.deltaTime;
            _progressBar.Value = _timerProgress;

            // Solving happens on the first frame where progress reaches the limit, so progress can
            // overshoot the limit by up to one frame's deltaTime.
            if (_timerProgress < _timeToSolve)
            {
                return;
            }
            
            HasBeenSolved();
        }

        private void OnEnable()
        {
            // The canvas is hidden on every enable. Only StartSolving and ResumeSolving show it.
            _canvas.SetActive(false);
        }
        
        public void StartSolving(INpcCharacter character)
        {
            if (IsSolved)
            {
                return;
            }
            // Each StartSolving call scales the limit again on top of the current value.
            // ResumeSolving continues without rescaling.
            ApplyCoefficient(character.Attributes.GetSolveTimeCoefficient());
            
            _canvas.SetActive(true);
            _timerIsActive = true;
        }

        public void ResumeSolving()
        {
            if (IsSolved)
            {
                return;
            }
            _canvas.SetActive(true);
            _timerIsActive = true;
        }

        public void StopSolving()
        {
            if (IsSolved)
            {
                return;
            }
            _canvas.SetActive(false);
            _timerIsActive = false;
        }

        /// <summary>
        /// DoorPuzzle overrides this and calls base first, so the timer still stops and
        /// PuzzleSolved still fires.
        /// </summary>
        protected virtual void HasBeenSolved()
        {
            _timerIsActive = false;
            IsSolved = true;
            _canvas.SetActive(false);
            PuzzleSolved?.Invoke(this, EventArgs.Empty);
        }
    }
}
