/*
 * Starts one System.Threading.Timer per valid, enabled periodic task. Each tick runs the task on
 * the thread pool through a wrapper that traces exceptions instead of letting them escape. Timers
 * start in the constructor, and holding them in a field keeps them reachable for as long as the
 * runner is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.PeriodicTasks
{
    public class PeriodicTaskRunner
    {
        private readonly List<Timer> timers;

        public PeriodicTaskRunner(IEnumerable<IPeriodicTask> tasks)
        {
            this.timers = tasks
                .Where(this.IsValidAndEnabled)
                .Select(this.CreateTimer)
                .ToList();
        }

        private Timer CreateTimer(IPeriodicTask periodicTask)
        {
            var safeTaskRunner = new SafeTaskRunner(periodicTask);

            // Each tick queues a new Task.Run without waiting for the previous run, so a task
            // slower than its period can overlap with itself.
            TimerCallback callback = taskRunner => Task.Run(() =>
                {
                    var task = (SafeTaskRunner)taskRunner;
                    task.PerformTask();
                });

            // With RunBeforeFirstWait the first run starts right away; otherwise the first run
            // comes one period after construction.
            TimeSpan interval = periodicTask.RunBeforeFirstWait ?
                0.Seconds() : periodicTask.Period;

            var timer = new Timer(callback, safeTaskRunner, interval, periodicTask.Period);
            return timer;
        }

        private bool IsValidAndEnabled(IPeriodicTask task)
        {
            // Null tasks, disabled tasks, and zero or negative periods are skipped. A 500 ms
            // period passes, because 0.5 seconds is above zero.
            return (task != null) && task.Enabled && (task.Period.TotalSeconds > 0);
        }

        private class SafeTaskRunner
        {
            private static readonly Tracer tracer = TraceHelper.Tracer;
            private readonly IPeriodicTask task;

            public SafeTaskRunner(IPeriodicTask task)
            {
                this.task = task;
            }

            public void PerformTask()
            {
                try
                {
                    this.task.PerformTask();
                }
                catch (Exception ex)
                {
                    tracer.WriteWarning("Failed to run periodic periodicTask: {0}", ex);
                }
            }
        }
    }
}
