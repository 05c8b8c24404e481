/*
 * Picks random integers through the shared generator and yields a sequence's items in random order
 * by drawing and removing one remaining item per step.
 */
using System;
using System.Collections.Generic;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace Utilities
{
    public static class RandomUtilities
    {
        public static int GetRandom(int max)
        {
            if (max <= 0) { throw new ArgumentException("max"); }

            // Security code review: This is a legitimate use of random number generation
            return RandomNumberGenerator.Next(0, max);
        }

        public static IEnumerable<T> GetInRandomOrder<T>(IEnumerable<T> values)
        {
            List<T> valuesToProcess = new List<T>(values);
            // The loop stops before remaining reaches 0, which GetRandom would reject; three items
            // draw with max 3, 2, then 1.
            for (int remaining = valuesToProcess.Count; remaining > 0; remaining--)
            {
                int index = GetRandom(remaining);
                T element = valuesToProcess[index];
                valuesToProcess.RemoveAt(index);
                yield return element;
            }
        }
    }
}
