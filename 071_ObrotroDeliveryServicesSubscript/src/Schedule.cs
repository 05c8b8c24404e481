using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    public class Schedule
    {
        public TimeSpan Start { get; set; }
        public int IntervalRepeatMinutes { get; set; }
        public bool IntervalRepeat { get; set; }
        public string Name { get; set; }

        public TimeSpan GetTimeUntilNextRun(TimeSpan currentTimeOfDay)
        {
            // Not a performant implmentation: since this is only meant for a scheduled task scenario where
            // there may be a max of 48 runs to compare the current time against, it will be no problem.
            // For cases where there would be hundreds of runs, we'd have to come up with a perfromance efficient algorithm,
            // but that isn't needed.

            foreach (TimeSpan runTime in GetRunTimes())
            {
                // Strictly later only: a run equal to the current time is treated as already
                // passed.
                if (runTime > currentTimeOfDay)
                {
                    return (runTime - currentTimeOfDay);
                }
            }

            // No run remains later today, so the next run is Start tomorrow: Start 06:00 at 23:30
            // gives 6h30m.
            TimeSpan timeUntilNextRun = this.Start + TimeExtensions.Hours(24) - currentTimeOfDay;

            // TotalMinutes is truncated, so anything under a full minute counts as zero here.
            if ((int)timeUntilNextRun.TotalMinutes == 0)
            {
                // If the next run is less than a minute away, we need to check again, for any more 
                // runs that are queued up to start at the same time.
                TimeSpan soonFollowing = GetRunTimes().Skip(1).Take(1).FirstOrDefault();

                if (soonFollowing != TimeSpan.Zero)
                {
                    timeUntilNextRun = soonFollowing + TimeExtensions.Hours(24) - currentTimeOfDay;
                }
                else
                {
                    // With only one run per day and that run under a minute away, the wait is a
                    // full day.
                    timeUntilNextRun = TimeExtensions.Hours(24);
                }
            }
 
            return timeUntilNextRun;
        }

        /// <summary>
        /// Run times are yielded in ascending order from Start, which the caller's first-match
        /// search depends on.
        /// </summary>
        private IEnumerable<TimeSpan> GetRunTimes()
        {
            yield return this.Start;

            if (this.IntervalRepeat)
            {
                TimeSpan endOfDay = TimeExtensions.Hours(24);
                TimeSpan intervalPeriod = TimeSpan.FromMinutes(this.IntervalRepeatMinutes);
                TimeSpan nextRunTime = this.Start + intervalPeriod;
                // Runs may land exactly on 24:00. Start 22:00 every 60 minutes yields 22:00, 23:00
                // and 24:00.
                while (nextRunTime <= endOfDay)
                {
                    yield return nextRunTime;

                    nextRunTime += intervalPeriod;
                }
            }
        }
    }
}
