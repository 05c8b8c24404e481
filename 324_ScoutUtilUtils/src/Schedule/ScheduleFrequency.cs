/*
 * Schedule choices numbered from 0: Weekly, Daily, then Off.
 */
namespace ScoutUtil.Utils.Schedule
{
    public enum ScheduleFrequency
    {
        Weekly,
        Daily,
        Off
    }
}
