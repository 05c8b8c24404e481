using System;
using Microsoft.Win32.TaskScheduler;
using Action = System.Action;

namespace HealthCheck.Utils.Schedule
{
    /// <summary>
    /// When a scheduled health check runs. The weekday values are single bits, Sunday = 1 up to
    /// Saturday = 64, the same bits as the Task Scheduler's days of the week.
    /// </summary>
    [Flags]
    public enum HealthCheckSchedueType
    {
        IsDisabled = 0,
        IsSunday = 1,
        IsMonday = 2,
        IsTuesday = 4,
        IsWednesday = 8,
        IsThursday = 16,
        IsFriday = 32,
        IsSaturday = 64,
        IsDaily = 128
    }

    /// <summary>
    /// A Windows Task Scheduler task that runs the health check tool with CommandName at Hour
    /// o'clock, optionally again every RepeatAfter hours that day. A disabled schedule keeps the
    /// task, switched off. Failures are not thrown: they are left in ErrorCode (the HRESULT) and
    /// ErrorMessage.
    /// </summary>
    public class HealthCheckScheduleTask
    {
        public HealthCheckSchedueType SchedueType { get; set; }
        public int Hour { get; set; }
        public bool IsRepeatAfterEnabled { get; set; }
        public int RepeatAfter { get; set; }
        public string ExePath { get; set; }
        public string CommandName { get; set; }
        public string TaskName { get; set; }
        public string Description { get; set; }
        public int ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; } = string.Empty;

        /// <summary>
        /// Creates or replaces the task, run as userName with password. saveSchedule runs only
        /// once the task is registered.
        /// </summary>
        public void CreateInTaskScheduler(string userName, string password, Action saveSchedule = null)
        {
            run(ts =>
            {
                TaskDefinition definition = ts.NewTask();
                definition.RegistrationInfo.Description = Description;
                definition.Settings.Enabled = SchedueType != HealthCheckSchedueType.IsDisabled;

                Trigger trigger = SchedueType == HealthCheckSchedueType.IsDaily || SchedueType == HealthCheckSchedueType.IsDisabled
                    ? (Trigger)new DailyTrigger()
                    : new WeeklyTrigger((DaysOfTheWeek)(short)SchedueType);
                trigger.StartBoundary = DateTime.Today.AddHours(Hour);
                if (IsRepeatAfterEnabled)
                {
                    trigger.Repetition.Interval = TimeSpan.FromHours(RepeatAfter);
                    trigger.Repetition.Duration = TimeSpan.FromDays(1);
                }
                definition.Triggers.Add(trigger);
                definition.Actions.Add(new ExecAction(ExePath, "-" + CommandName, System.IO.Path.GetDirectoryName(ExePath)));

                ts.RootFolder.RegisterTaskDefinition(TaskName, definition, TaskCreation.CreateOrUpdate, userName, password, TaskLogonType.Password);
                saveSchedule?.Invoke();
            });
        }

        public void DeleteInTaskScheduler()
        {
            run(ts => ts.RootFolder.DeleteTask(TaskName, false));
        }

        private void run(Action<TaskService> work)
        {
            ErrorCode = 0;
            ErrorMessage = string.Empty;
            try
            {
                using (var ts = new TaskService())
                {
                    work(ts);
                }
            }
            catch (Exception ex)
            {
                ErrorCode = ex.HResult;
                ErrorMessage = ex.Message;
            }
        }
    }
}
