/*
 * Runs the periodic CEIP collection and upload on a thread-pool timer and keeps it in step with
 * registry settings. StartCeipSchedule arms the timer when CEIP is enabled and starts a monitor on
 * the Enabled and CollectionInterval values, whose changes re-arm or pause the same timer. Each
 * tick asks the coordinator for a scheduled CEIP collection and stores the returned VdaCeipUpto
 * value. The first delay comes from the last collection time or the installation age, and the
 * interval adds random jitter. StopCeipSchedule stops the monitor and disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

using Obrotro.Cis.Utils.Registry;

using Telemetry;
using Telemetry.HeaderGeneration;

namespace TelemetryService
{
    public class TelemetryTaskCeipScheduler
    {
        /// <summary>
        /// One coordinator is reused by every tick; _lockObj keeps two ticks from running it at
        /// once.
        /// </summary>
        private readonly TelemetryCoordinator _coordinator = new TelemetryCoordinator();
        private readonly object _lockObj = new object();

        public static bool IsCeipApplicable
        {
            get
            {
                // Evaluated on every read, building new collectors each time; true when either one
                // reports its role as present.
                return ((UpgradeCodeDetection)new RalveVanVdaCollector()).GetIsRolePresent() || new RalveVanStoreFrontCollector().GetIsRolePresent();
            }
        }

        private Timer ceipTimer;
        private RegistryValueMonitor valueMonitor;

        public void StartCeipSchedule()
        {
            // The timer is armed before the monitor exists, so if the monitor fails,
            // StopCeipSchedule still has a timer to dispose.
            resetCeipTimer(Telemetry.CeipConfiguration.IsCeipEnabled);

            valueMonitor = new RegistryValueMonitor("HKEY_LOCAL_MACHINE",
                                                    @"Software\\Obrotro\\Telemetry\\CEIP",
                                                    new List<string>() { "Enabled", "CollectionInterval" },
                                                    RegistryValueChanged);
            try
            {
                // On failure the whole schedule is torn down, timer included, and the error is
                // logged rather than thrown.
                valueMonitor.Start();
            }
            catch (Exception ex)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Moniter registry failed for CEIP, reason = {0}, now stop...", ex.Message);
                ServiceTracing.WriteEventLog(message, System.Diagnostics.EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                Telemetry.CeipConfiguration.DebugWrite(message);

                StopCeipSchedule();
            }
        }

        private void resetCeipTimer(bool enabled)
        {
            if (enabled)
            {
                var dueTime = getDueTime();

                var rnd = new Random();
                // Seconds between ticks: the base interval plus 0 to CollectionIntervalRandom
                // minus one, and Random.Next returns 0 when that range is 0. Example: a base of
                // 86400 and a random range of 3600 give 86400 to 89999 seconds.
                var interval = Telemetry.CeipConfiguration.CollectionInterval +
                                                            rnd.Next(Telemetry.CeipConfiguration.CollectionIntervalRandom);

                Telemetry.CeipConfiguration.DebugWrite(string.Format(CultureInfo.InvariantCulture,
                    "Telemetry will perform a collection&upload in {0} secs, then every {1} secs regularlly", dueTime, interval));

                // The timer takes milliseconds as an int, so both values must stay below 2,147,483
                // seconds (about 24.8 days) for the products to fit.
                interval = interval * 1000;
                dueTime = dueTime * 1000;
                // The first enable creates the timer; later calls reuse it, so re-enabling after a
                // pause keeps a single timer.
                if (ceipTimer == null)
                {
                    ceipTimer = new Timer(CeipTimerTick, null, dueTime, interval);
                }
                else
                {
                    ceipTimer.Change(dueTime, interval);
                }
            }
            else
            {
                if (ceipTimer != null)
                {
                    // Pauses the timer without disposing it, so a later enable can call Change on
                    // the same timer; StopCeipSchedule disposes it.
                    ceipTimer.Change(Timeout.Infinite, 0);
                }
            }

            Telemetry.CeipConfiguration.DebugWrite(enabled ? Telemetry.Resource.Strings.CeipEnabled : Telemetry.Resource.Strings.CeipDisabled);
        }

        private int getDueTime()
        {
            var rnd = new Random();
            // Fallback delay in seconds: 900 when the random range is at most 900, otherwise a
            // random value from 900 up to but not including the range, e.g. 3600 gives 900 to
            // 3599.
            var maxRnd = Telemetry.CeipConfiguration.CollectionIntervalRandom <= 900 ? 900 : rnd.Next(900, Telemetry.CeipConfiguration.CollectionIntervalRandom);

            DateTime lastUploadTime = Telemetry.CeipConfiguration.LastCollectionTime;
            var graceful = Telemetry.CeipConfiguration.GracefulPeriod;

            // MinValue means no collection is recorded; the configured grace period is then used
            // unless the installation is a whole number of weeks old.
            if (lastUploadTime == DateTime.MinValue)
            {
                Telemetry.CeipConfiguration.DebugWrite("there is no previous upload, try perform 1st upload");
                //to avoid that all registered VDs perform collection at the same time, distribute it on week.
                if (Telemetry.CeipConfiguration.InstallationTime != DateTime.MinValue)
                {
                    int days = (int)(DateTime.UtcNow - Telemetry.CeipConfiguration.InstallationTime).TotalDays;
                    // Example: installed 14 days ago gives days = 14, so the delay becomes maxRnd;
                    // 10 days keeps the grace period, and day 0 is excluded.
                    if (days > 0 && days % 7 == 0)
                    {
                        graceful = maxRnd;
                    }
                }
            }
            else
            {
                Telemetry.CeipConfiguration.DebugWrite("There is last collection time logged in registry, use it to calculate the due time...");
                // Seconds from now until the last collection plus interval plus jitter, with the
                // stored time treated as UTC. Example: last collection 2 days ago (172800 s),
                // interval 86400, jitter 0 gives 86400 - 172800 = -86400, so maxRnd is used.
                graceful = (int)(lastUploadTime.AddSeconds(Telemetry.CeipConfiguration.CollectionInterval + rnd.Next(Telemetry.CeipConfiguration.CollectionIntervalRandom))
                                 - DateTime.UtcNow).TotalSeconds;
                //if it's too late (service is stopped) till now, start it soon
                if (graceful < 0)
                {
                    graceful = maxRnd;
                }
            }
            return graceful;
        }

        public void StopCeipSchedule()
        {
            if (valueMonitor != null)
            {
                try
                {
                    // A monitor failure is logged and not thrown, and the timer is still shut down
                    // below.
                    valueMonitor.Stop();
                }
                catch (Exception ex)
                {
                    ServiceTracing.WriteEventLog(string.Format(CultureInfo.InvariantCulture, "Stopping schedule failed for CEIP, reason = {0}.", ex.Message), System.Diagnostics.EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                    Telemetry.CeipConfiguration.DebugWrite(string.Format(CultureInfo.InvariantCulture, "Stopping schedule failed for CEIP, reason = {0}.", ex.Message));
                }
            }
            if (ceipTimer != null)
            {
                // The timer is paused, disposed and then cleared, so a later resetCeipTimer
                // creates a fresh one.
                ceipTimer.Change(Timeout.Infinite, 0);
                ceipTimer.Dispose();
                ceipTimer = null;
            }
        }

        private void CeipTimerTick(object state)
        {
            // Re-checked on every tick, since the setting may be turned off before the monitor
            // pauses the timer.
            if (!Telemetry.CeipConfiguration.IsCeipEnabled)
            {
                return;
            }

            // TryEnter does not block: a tick that arrives while a previous collection still runs
            // is skipped, not queued.
            if (Monitor.TryEnter(_lockObj))
            {
                try
                {
                    TriggerEventArgs arg = new TriggerEventArgs
                    {
                        CollectType = Telemetry.CollectTypeEnum.Ceip,
                        Streaming = Telemetry.CeipConfiguration.IsStreamingEnabled,
                        ParallelCollection = Telemetry.CeipConfiguration.IsParallelCollection,
                        Reason = Telemetry.UploadReasonEnum.Scheduled
                    };
                    var packageSummary = _coordinator.DoWork(arg);
                    // A null summary leaves the stored upto time unchanged.
                    if (packageSummary != null)
                    {
                        Telemetry.CeipUserConfiguration.LastVdaCEIPUptoTime = packageSummary.VdaCeipUpto;
                    }
                }
                finally
                {
                    Monitor.Exit(_lockObj);
                }
            }
            else
            {
                Telemetry.CeipConfiguration.DebugWrite("Previous timer task is running, just ignore this due...");
            }
        }

        void RegistryValueChanged(object sender, RegistryValueChangedEventArgs e)
        {
            // Other value names are ignored. Enabled re-arms or pauses the timer, and
            // CollectionInterval re-arms it only while CEIP is enabled. Each re-arm recomputes the
            // due time from the last collection.
            switch (e.RegistryValueChangeData.ValueName)
            {
                case "Enabled":
                    resetCeipTimer(Telemetry.CeipConfiguration.IsCeipEnabled);
                    break;
                case "CollectionInterval":
                    if (Telemetry.CeipConfiguration.IsCeipEnabled)
                    {
                        resetCeipTimer(true);
                    }
                    break;
            }
        }
    }
}
