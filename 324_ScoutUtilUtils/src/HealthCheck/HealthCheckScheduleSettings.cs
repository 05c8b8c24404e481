/*
 * Settings bag for the scheduled health check; new instances default to event-log output on and a
 * reserved report count of 500.
 */
namespace ScoutUtil.Utils.HealthCheck
{
    public class HealthCheckScheduleSettings
    {
        public int FrequencyIndex { get; set; }
        public int DayIndex { get; set; }
        public int HourIndex { get; set; }
        public bool RepeatAfterChecked { get; set; }
        public int RepeatAfter { get; set; }
        public bool IsTriggerEnabled { get; set; }
        public bool IsOutputEventLogChecked { get; set; } = true;
        public int ReservedReportCount { get; set; } = 500;
    }
}
