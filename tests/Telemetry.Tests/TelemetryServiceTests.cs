using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Telemetry.Tests.TelemetryLib;
using TelemetryService.Implementation.UploadScheduler;
using Xunit;

namespace Telemetry.Tests.Service
{
    /// <summary>
    /// The service's scheduled call-home upload: when the next upload falls, as kept in the
    /// Schedule key. One class, so the tests that share that key run one after another.
    /// </summary>
    public class ScheduledUploadTests
    {
        const string TelemetryKey = @"Software\Obrotro\Telemetry";
        const string ScheduleKey = @"Software\Obrotro\Telemetry\Schedule";

        static DateTime NextUpload()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(ScheduleKey))
            {
                return DateTime.ParseExact((string)key.GetValue("NextUpload"), "yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
            }
        }

        static void SetNextUpload(string text)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(ScheduleKey))
            {
                key.SetValue("NextUpload", text);
            }
        }

        /// <summary>The upload falls on the given day, within two hours after the slot.</summary>
        static void AssertFallsOn(DateTime day, TimeSpan slot)
        {
            var next = NextUpload();
            Assert.Equal(day, next.Date);
            Assert.InRange(next.TimeOfDay, slot, slot + TimeSpan.FromMinutes(119));
        }

        static bool WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 50 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void ServiceStartedFromMainSchedulesTheNextUpload()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var configuration = dir.Parent.Name;
            while (!Directory.Exists(Path.Combine(dir.FullName, "286_TelemetryService"))) dir = dir.Parent;
            var exe = Path.Combine(dir.FullName, "286_TelemetryService", "bin", configuration, "net48", "TelemetryService.exe");
            var eventLog = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tsvc-" + Guid.NewGuid().ToString("N"))).FullName;
            using (var key = Registry.LocalMachine.CreateSubKey(ScheduleKey)) key.DeleteValue("NextUpload", false);
            try
            {
                using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeUploadFrequency", 1, RegistryValueKind.DWord))
                using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeTimeOfDay", 0, RegistryValueKind.DWord))
                {
                    // The scheduled trigger first waits 10 seconds, so the service runs for 25 (time to spare on a loaded machine).
                    var start = new ProcessStartInfo("mono", "\"" + exe + "\" -interactive25000") { UseShellExecute = false };
                    start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + eventLog;
                    using (var service = Process.Start(start))
                    {
                        Assert.True(service.WaitForExit(60000));
                    }
                    // Daily at midnight: today's slot has passed, so tomorrow.
                    AssertFallsOn(DateTime.Today.AddDays(1), TimeSpan.Zero);
                }
                Assert.Contains(Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories),
                    f => File.ReadAllText(f).Contains("Service Started"));
            }
            finally
            {
                Directory.Delete(eventLog, true);
            }
        }

        [Fact]
        public void NextUploadTakesTheNextDailyOrWeeklySlot()
        {
            var today = DateTime.Today;
            using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeTimeOfDay", 0, RegistryValueKind.DWord))
            {
                using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeUploadFrequency", 1, RegistryValueKind.DWord))
                {
                    Assert.True(UploadManager.SetNextUploadTime());
                    AssertFallsOn(today.AddDays(1), TimeSpan.Zero);
                    Assert.False(UploadManager.IsTimeToUpload);
                }
                using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeUploadFrequency", 7, RegistryValueKind.DWord))
                {
                    // Today is the upload day but its slot has passed: a week later.
                    using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeDayOfWeek", (int)today.DayOfWeek, RegistryValueKind.DWord))
                    {
                        Assert.True(UploadManager.SetNextUploadTime());
                        AssertFallsOn(today.AddDays(7), TimeSpan.Zero);
                    }
                    using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeDayOfWeek", (int)today.AddDays(2).DayOfWeek, RegistryValueKind.DWord))
                    {
                        Assert.True(UploadManager.SetNextUploadTime());
                        AssertFallsOn(today.AddDays(2), TimeSpan.Zero);
                    }
                }
            }
        }

        [Fact]
        public void EditedNextUploadIsFollowedAndACompletedUploadReschedules()
        {
            using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeUploadFrequency", 1, RegistryValueKind.DWord))
            using (new RegistryValue(Registry.LocalMachine, TelemetryKey, "CallHomeTimeOfDay", 0, RegistryValueKind.DWord))
            {
                Assert.True(UploadManager.SetNextUploadTime());
                Assert.False(UploadManager.IsTimeToUpload);

                // Another process moves the upload into the past: the service's monitor picks it up.
                SetNextUpload(DateTime.Now.AddHours(-1).ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture));
                Assert.True(WaitFor(() => UploadManager.IsTimeToUpload));

                Assert.True(UploadManager.UploadCompleted());
                using (var key = Registry.LocalMachine.OpenSubKey(ScheduleKey))
                {
                    var last = DateTime.ParseExact((string)key.GetValue("LastUpload"), "yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
                    Assert.InRange(last, DateTime.Now.AddMinutes(-1), DateTime.Now);
                }
                Assert.True(WaitFor(() => !UploadManager.IsTimeToUpload));
                AssertFallsOn(DateTime.Today.AddDays(1), TimeSpan.Zero);

                // A value that is no time counts as due.
                SetNextUpload("soon");
                Assert.True(WaitFor(() => UploadManager.IsTimeToUpload));
            }
        }
    }
}
