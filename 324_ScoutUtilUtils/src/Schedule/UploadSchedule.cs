namespace ScoutUtil.Utils.Schedule
{
    /// <summary>
    /// The call-home upload schedule of one machine: how often, on which day of the week
    /// (0 = Sunday, used for Weekly only) and at what time of day.
    /// </summary>
    public class UploadSchedule
    {
        public ScheduleFrequency frequency;
        public int day;
        public int hour;
        public int minute;
    }
}
