/*
 * Unity component that drives every registered timer. Each frame, Update advances running timers
 * by the frame's delta time, and LateUpdate drops timers that are both completed and marked
 * Finished.
 */
using System.Collections.Generic;
using System.Linq;
using Vellenia.PauseSystem;
using UnityEngine;

namespace Vellenia.Timers
{
    public class TimerManager : PauseBehavior
    {
        private readonly List<ITimer> _timers = new List<ITimer>();

        /// <summary>
        /// Registers a newly created <see cref="ITimer"/> into tracking systems
        /// </summary>
        /// <param name="timer"></param>
        public void RegisterTimer(ITimer timer)
        {
            timer.Disposed += TimerOnDisposed;
            _timers.Add(timer);
        }

        private void Update()
        {
            // ToList takes a snapshot, so a timer disposed during its callback, which
            // TimerOnDisposed removes from the list, doesn't break the loop.
            foreach (var timer in _timers.Where(t => t.State == TimerState.Running).ToList())
            {
                timer.Update(Time.deltaTime);
            }
        }

        private void LateUpdate()
        {
            foreach (var timer in _timers.Where(t => t.IsCompleted && t.State == TimerState.Finished).ToList())
            {
                _timers.Remove(timer);
            }
        }

        private void TimerOnDisposed(object sender, ITimer e)
        {
            _timers.Remove(e);
        }
    }
}
