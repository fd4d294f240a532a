/*
 * Puzzle contract: NPCs start, stop and resume solving, PuzzleSolved fires when it is done, and
 * Remove hands back the RoomObject that RoomManager then destroys. PuzzleTierTime pairs a tier
 * with an integer solve time.
 */
using System;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.Room;
using UnityEngine;

namespace Vellenia.GMTK23.Puzzles
{
    public interface IPuzzle
    {
        event EventHandler PuzzleSolved;
        bool IsSolved { get; set; }
        PuzzleTier Tier { get; }

        RoomObject Remove();
        void ResetProgress();
        void StartSolving(INpcCharacter character);
        void StopSolving();
        void ResumeSolving();
    }

    [Serializable]
    public struct PuzzleTierTime
    {
        public PuzzleTier Tier;
        public int TimeToSolve;
    }

    public enum PuzzleTier
    {
        Tier1,
        Tier2,
        Tier3,
        Tier4,
        Tier5,
        Tier6,
        Tier7,
        Tier8,
        Tier9
    }
}
