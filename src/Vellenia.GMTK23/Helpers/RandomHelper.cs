/*
 * Supplies random rolls from one shared System.Random, which is created on first use or replaced
 * by Regenerate and is seeded from a new GUID's hash. Chances are percentages carried as integers
 * in hundredths of a percent: Convert(12.34f) gives 1234, and HasChance succeeds when a roll from
 * 1 to 10000 is at most that value.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Vellenia.GMTK23.Helpers
{
    public static class RandomHelper
    {
        private const int MaxChance = 10000; // 100.00%
        private const int Factor = 100; // 2 decimals

        [CanBeNull] private static System.Random _randomInstance;
        private static System.Random Random => _randomInstance ??= new System.Random(Guid.NewGuid().GetHashCode());

        public static void Regenerate()
        {
            _randomInstance = new System.Random(Guid.NewGuid().GetHashCode());
        }

        public static int NextValue(float maxValue)
        {
            // The upper bound is raised by one because Random.Next excludes its maximum, so
            // NextValue(0.5f) returns 0 to 50 inclusive.
            return Random.Next(0, Convert(maxValue) + 1);
        }

        public static int NextValue(int minInclusive, int maxInclusive)
        {
            return Random.Next(minInclusive, maxInclusive + 1);
        }

        public static int NextChance()
        {
            return Random.Next(1, MaxChance + 1);
        }

        public static bool HasChance(int value)
        {
            return NextChance() <= value;
        }

        public static bool HasChance(float value)
        {
            return HasChance(Convert(value));
        }

        public static int Convert(float value)
        {
            return Mathf.FloorToInt(value * Factor);
        }

        public static int TargetAmountDrop(int amount, float chance)
        {
            // Chances up to 100 leave the amount unchanged. For a chance of 250, the loop rolls
            // 150, which always succeeds because 15000 exceeds any roll, then 50, a 50% roll, and
            // stops at -50.
            if (chance > 100)
            {
                for (var i = chance - 100f; i >= 0; i -= 100f)
                    if (HasChance(i))
                    {
                        amount++;
                    }
            }

            return amount;
        }
    }
}
