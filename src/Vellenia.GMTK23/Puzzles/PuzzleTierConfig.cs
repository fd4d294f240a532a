/*
 * Asset that maps each PuzzleTier to a solve time in seconds. TimerPuzzle reads it in Awake.
 */
using System.Linq;
using UnityEngine;

namespace Vellenia.GMTK23.Puzzles
{
    [CreateAssetMenu(fileName = "Puzzle Tier Config", menuName = "Custom/Puzzle Tier Config")]
    public class PuzzleTierConfig : ScriptableObject
    {
        public PuzzleTierTime[] TierTimes;

        public int GetTimeToSolve(PuzzleTier tier)
        {
            // First throws InvalidOperationException if no entry has this tier. If several entries
            // share a tier, the earliest one is used.
            return TierTimes.First(x => x.Tier == tier).TimeToSolve;
        }
    }
}
