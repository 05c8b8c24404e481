/*
 * Reads the call-home schedule from the registry values that Set-ObrotroCallHomeSchedule writes
 * and returns it as a single ObrotroCallHomeSchedule object. Any value that is not set falls back
 * to a default.
 */
using System;
using System.Security.Principal;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using Microsoft.CSharp;
using Telemetry;
using Telemetry.Communication;
using Telemetry.Resource;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TelemetryModule.Commands
{
    [Cmdlet(VerbsCommon.Get, "ObrotroCallHomeSchedule")]
    public class GetObrotroCallHomeSchedule : PSCmdlet
    {
        /// <summary>
        /// These must match the keys written by Set-ObrotroCallHomeSchedule.
        /// </summary>
        private const string TimeOfDayValue = @"HKLM:Software\Obrotro\Telemetry[CallHomeTimeOfDay]";
        private const string DayOfWeekValue = @"HKLM:Software\Obrotro\Telemetry[CallHomeDayOfWeek]";
        /// <summary>
        /// The frequency is read back as an enum, while Set-ObrotroCallHomeSchedule stores its
        /// integer value.
        /// </summary>
        private const string UploadFrequencyValue = @"HKLM:Software\Obrotro\Telemetry[CallHomeUploadFrequency]";

        protected override void ProcessRecord()
        {
            // The defaults, Sunday, 180 minutes (03:00) and Weekly, match those
            // Set-ObrotroCallHomeSchedule uses when computing the next upload.
            WriteObject(new ObrotroCallHomeSchedule
            {
                DayOfWeek = RegistryHelpers.Get<DayOfWeek>(DayOfWeekValue, DayOfWeek.Sunday),
                StartTime = TimeSpan.FromMinutes(RegistryHelpers.Get<int>(TimeOfDayValue, 180)),
                UploadFrequency = RegistryHelpers.Get<UploadFrequency>(UploadFrequencyValue, TelemetryModule.Commands.UploadFrequency.Weekly)
            });

            base.ProcessRecord();
        }
    }

    /// <summary>
    /// StartTime is built from the stored minutes after midnight: a stored 570 becomes 09:30.
    /// </summary>
    public class ObrotroCallHomeSchedule
    {
        public TimeSpan StartTime { get; set; }

        public DayOfWeek DayOfWeek { get; set; }

        public UploadFrequency UploadFrequency { get; set; }
    }
}
