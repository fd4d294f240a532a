/*
 * Timer puzzle that, when finished, runs the base solved steps (stopping the timer and raising
 * PuzzleSolved) and then sets its linked PuzzleDoor's Opened flag.
 */
using Vellenia.GMTK23.Puzzles;
using Vellenia.GMTK23.Room;
using UnityEngine;

namespace Vellenia.GMTK23.Puzzles
{
    public class DoorPuzzle : TimerPuzzle
    {
        [SerializeField]
        private PuzzleDoor _puzzleDoor;

        protected override void HasBeenSolved()
        {
            base.HasBeenSolved();
            _puzzleDoor.Opened = true;
        }
    }
}
