/*
 * Updates the call-home schedule and related flags in the registry, then recomputes and stores the
 * next upload time. Each nullable parameter is written only when supplied, so omitted ones keep
 * their stored values. The next upload is computed from the values read back after those writes,
 * using the same defaults as Get-ObrotroCallHomeSchedule. AppendHeaders, when given, is parsed as
 * a JSON object and stored.
 */
using System;
using System.Security.Principal;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using Microsoft.CSharp;
using Telemetry;
using Telemetry.Communication;
using Telemetry.Resource;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TelemetryModule.Commands
{
    [Cmdlet(VerbsCommon.Set, "ObrotroCallHomeSchedule")]
    public class SetObrotroCallHomeSchedule : PSCmdlet
    {
        [Parameter]
        public TimeSpan? TimeOfDay { get; set; }
        
        [Parameter]
        public DayOfWeek? DayOfWeek { get; set; }
        
        [Parameter]
        public UploadFrequency? UploadFrequency { get; set; }

        [Parameter(ValueFromPipelineByPropertyName=true)]
        public string AppendHeaders { get; set; }

        [Parameter]
        public bool? Streaming { get; set; }
        [Parameter]
        public bool? ParallelCollection { get; set; }
        [Parameter]
        public bool? SiteAggregation { get; set; }

        private void setFrequencyValue()
        {
            if (null != TimeOfDay)
            {
                // Stored as whole minutes after midnight with the fraction dropped, so 09:30:45
                // becomes 570.
                RegistryHelpers.Set<int>(TimeOfDayValue, (int)TimeOfDay.Value.TotalMinutes);
            }
            if (null != DayOfWeek)
            {
                // Stored as the enum's integer value, with Sunday being 0.
                RegistryHelpers.Set<int>(DayOfWeekValue, (int)DayOfWeek);
            }
            if (null != UploadFrequency)
            {
                // This integer value is also the number of days added below when the computed time
                // has already passed.
                RegistryHelpers.Set<int>(UploadFrequencyValue, (int)UploadFrequency);
            }
        }
        protected override void ProcessRecord()
        {
            if (!String.IsNullOrEmpty(AppendHeaders))
            {
                try
                {
                    // Deserializing into a dictionary only checks that the text parses as a JSON
                    // object; the result is discarded.
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    serializer.Deserialize<Dictionary<string, object>>(AppendHeaders);
                }
                catch (Exception)
                {
                    WriteError(new ErrorRecord(
                        new ArgumentException("The AppendHeaders is not in a valid format"),
                        "BadAppendHeaders", // FQID
                        ErrorCategory.InvalidArgument,
                        AppendHeaders));
                }
                RegistryHelpers.Set<string>(AppendHeadersValue, AppendHeaders);
            }
            // The writes must come before the reads below so the next upload reflects the new
            // values.
            setFrequencyValue();

            // The defaults are Sunday, 180 minutes and Weekly, matching what
            // Get-ObrotroCallHomeSchedule reports.
            DayOfWeek dayOfWeek = RegistryHelpers.Get<DayOfWeek>(DayOfWeekValue, System.DayOfWeek.Sunday);
            int timeOfDay = RegistryHelpers.Get<int>(TimeOfDayValue, (int)TimeSpan.FromHours(3).TotalMinutes);
            UploadFrequency uploadFrequency = RegistryHelpers.Get<UploadFrequency>(UploadFrequencyValue, TelemetryModule.Commands.UploadFrequency.Weekly);
            
            // compute next upload
            var nextUpload = DateTime.Today + TimeSpan.FromMinutes(timeOfDay);
            // For Weekly, the date moves forward from today to the first day on the stored
            // weekday, keeping the time of day. Example: on a Wednesday with Sunday and 180
            // minutes, the result is the coming Sunday at 03:00. Other frequencies start from
            // today.
            if (uploadFrequency == TelemetryModule.Commands.UploadFrequency.Weekly)
            {
                while (nextUpload.DayOfWeek != dayOfWeek)
                {
                    nextUpload = nextUpload.AddDays(1);
                }
            }

            // If the candidate time has already passed, (int)uploadFrequency days are added. For
            // Weekly this happens only when today is the stored weekday and its time has gone by.
            if (nextUpload < DateTime.Now)
            {
                nextUpload = nextUpload.AddDays((int)uploadFrequency);
            }

            // Written in a fixed 15-character local-time form, yyyyMMdd-HHmmss, that does not
            // depend on the current culture.
            RegistryHelpers.SetString(NextUploadValue, nextUpload.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture));

            // The flag writes come after NextUpload and have no effect on it.
            setScheduleValues();

            base.ProcessRecord();
        }

        private void setScheduleValues()
        {
            if (null != Streaming)
            {
                // Each flag is stored as 1 or 0 and only when supplied.
                RegistryHelpers.Set<int>(StreamingValue, (bool)Streaming ? 1 : 0);
            }
            if (null != ParallelCollection)
            {
                RegistryHelpers.Set<int>(ParallelCollectionValue, (bool)ParallelCollection ? 1 : 0);
            }
            if (null != SiteAggregation)
            {
                RegistryHelpers.Set<int>(SiteAggregationValue, (bool)SiteAggregation ? 1 : 0);
            }
        }
        //Name of Registries
        const string TimeOfDayValue = @"HKLM:Software\Obrotro\Telemetry[CallHomeTimeOfDay]";
        const string DayOfWeekValue = @"HKLM:Software\Obrotro\Telemetry[CallHomeDayOfWeek]";
        const string UploadFrequencyValue = @"HKLM:Software\Obrotro\Telemetry[CallHomeUploadFrequency]";
        /// <summary>
        /// NextUpload lives under the Schedule subkey, unlike the other values.
        /// </summary>
        const string NextUploadValue = @"HKLM:Software\Obrotro\Telemetry\Schedule[NextUpload]";

        const string AppendHeadersValue = @"HKLM:Software\Obrotro\Telemetry[AppendHeaders]";

        const string StreamingValue = @"HKLM:Software\Obrotro\Telemetry[EnableStreaming]";
        const string SiteAggregationValue = @"HKLM:Software\Obrotro\Telemetry[EnableSiteAggregation]";
        const string ParallelCollectionValue = @"HKLM:Software\Obrotro\Telemetry[EnableParallelCollection]";
    }
}
