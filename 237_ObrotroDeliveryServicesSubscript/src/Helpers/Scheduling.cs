/*
 * Works out how long to wait before the next scheduled run. It takes the shortest wait across all
 * schedules and adds a fixed offset in seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    public static class Scheduling
    {
        public static TimeSpan CalculateTimeUntilNextRun(List<Schedule> schedules, bool firstTaskRun, int secondsOffset)       
        {
            
            var timeUntilNextRun = TimeSpan.Zero;

            // With a null or empty list the wait stays zero, so the result is just the offset.
            if (!CollectionUtils.IsNullOrEmpty(schedules))
            {
                DateTime now = SystemTime.Now;
                now = now.ToLocalTime();
                var currentTime = now.TimeOfDay;

                // Every schedule is asked for its wait from the current local time of day, and the
                // smallest wait is kept.
                timeUntilNextRun = schedules.Min(sch => sch.GetTimeUntilNextRun(currentTime));
            }
         
            
            return timeUntilNextRun.Add(TimeSpan.FromSeconds(secondsOffset));
        }
    }
}
