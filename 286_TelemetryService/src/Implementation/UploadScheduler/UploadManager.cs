/*
 * Keeps the time of the next scheduled upload in memory and mirrors it in a local-machine registry
 * key, so callers can poll IsTimeToUpload. SetNextUploadTime works out the next time from the
 * configured frequency, weekday and time of day, adds up to two hours of random delay, writes the
 * result to the registry and, after its first success, starts a registry monitor. When the
 * monitored NextUpload value changes, UpdateNextUpload reads it back into the shared nextUpload
 * field, so writes made elsewhere also take effect. UploadCompleted records the finish time and
 * then reschedules.
 */
using Microsoft.Win32;
using System;
using System.Globalization;

using Obrotro.Cis.Utils.Registry;

namespace TelemetryService.Implementation.UploadScheduler
{
    public static class UploadManager
    {
        /// <summary>
        /// Set up to call UpdateNextUpload for the NextUpload value, so the static nextUpload
        /// follows edits made outside this class; SetNextUploadTime starts it, not this
        /// initializer.
        /// </summary>
        private static RegistryValueMonitor valueMonitor = new RegistryValueMonitor("HKEY_LOCAL_MACHINE", @"Software\\Obrotro\\Telemetry\\Schedule", new System.Collections.Generic.List<string>() { "NextUpload" }, UpdateNextUpload);
        /// <summary>
        /// Set once the monitor has started and cleared by CloseUploadMonitor, so Start and Stop
        /// are each called once per cycle.
        /// </summary>
        private static volatile bool isMonitorStarted = false;

        private const string ScheduleRegistryKeyName = @"Software\Obrotro\Telemetry\Schedule";
        private const string LastUploadValueName = "LastUpload";
        private const string NextUploadValueName = "NextUpload";
        /// <summary>
        /// The writer and UpdateNextUpload both use this format with the invariant culture, so a
        /// written value parses back to the same local time, to the second.
        /// </summary>
        private const string TimeFormatString = "yyyyMMdd-HHmmss";

        /// <summary>
        /// Shared by SetNextUploadTime and the registry callback; until either runs it is
        /// DateTime.MinValue, so IsTimeToUpload starts out true.
        /// </summary>
        private static DateTime nextUpload;

        public static bool IsTimeToUpload
        {
            get
            {
                return nextUpload < DateTime.Now;
            }
        }

        public static bool UploadCompleted()
        {
            using (var key = EnsureKey())
            {
                // The completion stamp is written before rescheduling, so it stays even if the
                // later monitor start fails.
                key.SetValue(LastUploadValueName, DateTime.Now.ToString(TimeFormatString, CultureInfo.InvariantCulture));
            }

            return SetNextUploadTime();
        }

        public static bool SetNextUploadTime()
        {
            var frequency = Telemetry.Configuration.Current.ScheduledUploadFrequency;
            var dayOfExpectedUpload = Telemetry.Configuration.Current.ScheduledUploadDayOfWeek;

            using (var key = EnsureKey())
            {
                var now = DateTime.Now;
                nextUpload = now;
                // Only a frequency of 7 aligns the date to a weekday; any other value keeps today
                // as the base day.
                if (7 == frequency)
                {
                    // Advances at most six days; if today is already the expected weekday, the
                    // loop does not run.
                    while (nextUpload.DayOfWeek != dayOfExpectedUpload)
                    {
                        nextUpload = nextUpload.AddDays(1.0);
                    }
                }
                var scheduledTimeOfDay = GetScheduleTimeOfDay();
                // This due time has no random delay; it decides whether the chosen day's slot has
                // already passed.
                var dueDateTime = nextUpload.Date + scheduledTimeOfDay;

                nextUpload = DitherTime(nextUpload, scheduledTimeOfDay);

                // Example: daily (frequency 1), now 10:00, scheduled 03:00: today's 03:00 has
                // passed, so one day is added, giving tomorrow between 03:00 and 04:59. Weekly,
                // when today is the expected weekday and the slot has passed, gives the same
                // weekday next week.
                if (dueDateTime < now)
                {
                    nextUpload = nextUpload.AddDays(frequency);
                }

                key.SetValue(NextUploadValueName, nextUpload.ToString(TimeFormatString, CultureInfo.InvariantCulture));
            }

            if (!isMonitorStarted) 
            {
                try
                {
                    // A failure is logged and reported as false with the flag still unset, so the
                    // next call tries again; the new time is already in the registry by then.
                    valueMonitor.Start();
                }
                catch (Exception ex)
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "Moniter registry failed for Callhome, reason = {0}, now stop...", ex.Message);
                    ServiceTracing.WriteEventLog(message, System.Diagnostics.EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                    Telemetry.CeipConfiguration.DebugWrite(message);

                    return false;
                }
                isMonitorStarted = true;
            }
            return true;
        }

        private static TimeSpan GetScheduleTimeOfDay()
        {
            try
            {
                // Any exception while reading the configured time falls back to three hours after
                // midnight.
                return Telemetry.Configuration.Current.ScheduledUploadTime;
            }
            catch (Exception)
            {
                ServiceTracing.WriteEventLog(@"Is this 3 hours hardcoded elsewhere too?", System.Diagnostics.EventLogEntryType.Error,
                    ServiceTracing.MessageIds.Exception);
                return TimeSpan.FromHours(3.0);
            }
        }

        private static DateTime DitherTime(DateTime nextUpload, TimeSpan scheduledTimeOfDay)
        {
            var rand = new Random();
            // Select a random time within the interval, ignoring seconds.
            var randomOffset = scheduledTimeOfDay.Add(TimeSpan.FromMinutes(rand.Next(120)));
            // Replace the scheduled time with the randomized time.
            return nextUpload.Date + randomOffset;
        }

        private static bool TryOpenKey(bool writable, out RegistryKey key)
        {
            // Returns false, with key null, when the schedule key is absent; on true the caller
            // disposes the key.
            key = Registry.LocalMachine.OpenSubKey(ScheduleRegistryKeyName, writable);
            return key != null;
        }

        private static RegistryKey EnsureKey()
        {
            // Opens the key writable and creates it when missing; callers dispose the returned
            // key.
            var key = Registry.LocalMachine.OpenSubKey(ScheduleRegistryKeyName, true);
            if (key == null)
            {
                key = Registry.LocalMachine.CreateSubKey(ScheduleRegistryKeyName);
            }
            return key;
        }

        public static void UpdateNextUpload(object sender, RegistryValueChangedEventArgs e)
        {
            RegistryKey key;
            if (TryOpenKey(false, out key))
            {
                using (key)
                {
                    // A missing or unparsable value makes TryParseExact set nextUpload to
                    // DateTime.MinValue, which makes IsTimeToUpload true; a missing key leaves
                    // nextUpload unchanged.
                    DateTime.TryParseExact(key.GetValue(NextUploadValueName) as string,
                        TimeFormatString, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeLocal, out nextUpload);
                }
            }
        }

         public static void CloseUploadMonitor()
         {
             // Clearing the flag lets a later SetNextUploadTime start the monitor again.
             if (isMonitorStarted)
             {
                 valueMonitor.Stop();
                 isMonitorStarted = false;
             }
         }
    }
}
