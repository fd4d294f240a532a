/*
 * Turns three serializable integer stats, each defaulting to 5, into gameplay modifiers:
 * walk-speed and solve-time coefficients that are zero at 5, and a damage-per-second value.
 */
using System;
using UnityEngine;

namespace Vellenia.GMTK23.NPCs
{ 
    [Serializable]
    public class NpcAttributes
    {
        private const int BaseDps = 30;

        public int Logic = 5;

        public int Mobility = 5;

        public int Strength = 5;

        public float GetWalkSpeedCoefficient() =>
            (Mobility - 5) * .1f;

        /// <summary>
        /// Higher Logic gives a lower result. Logic 8 gives (5 - 8) * 0.1 = -0.3, which TimerPuzzle
        /// uses to cut the solve time by 30%.
        /// </summary>
        public float GetSolveTimeCoefficient() =>
            (5 - Logic) * .1f;
        
        /// <summary>
        /// Strength 7 gives 30 + 2 * 4 = 38. Strength 0 gives 10.
        /// </summary>
        public float GetStrengthDps() =>
            BaseDps + ((Strength - 5) * 4);
    }
}
