/*
 * Hands out numbers from one shared counter, incremented atomically and starting at 1, which both
 * entities and references draw from.
 */
using System.Threading;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    internal static class RefGenerator
    {
        private static int mFloorValue;

        internal static int GetNextRef()
        {
            return Interlocked.Increment(ref mFloorValue);
        }
    }
}
