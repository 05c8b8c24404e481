using System;

namespace Obrotro.DeliveryServices.Framework.Settings
{
    /// <summary>
    /// Helper extensions to facilitate the handling of the clock skew value
    /// </summary>
    public static class ClockSkewDateTimeExtensions
    {
        /// <summary>
        /// Determines whether DateTime is in range allowing for clock skew.
        /// </summary>
        /// <param name="testTime">The test time.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns></returns>
        public static bool IsInRangeAllowingForClockSkew(this DateTime testTime, DateTime start, DateTime end)
        {
            TimeSpan skew = ClockSkew.Allowed;
            DateTime adjustedStart = start - skew;
            DateTime adjustedEnd = end + skew;

            // The start is inclusive and the end exclusive, each widened by the skew. With 5
            // minutes of skew, a 10:00–11:00 window accepts 09:55 up to just before 11:05.
            return (testTime >= adjustedStart) && (testTime < adjustedEnd);
        }
    }
}
