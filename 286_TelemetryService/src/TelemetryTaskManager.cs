/*
 * Starts and stops the service's work on behalf of its start and stop callbacks. StartTasks moves
 * startup onto a thread-pool task, which creates and starts the collect handler and, when CEIP
 * applies, the CEIP scheduler, checking for cancellation between steps. StopTasks cancels startup
 * still in progress, stops whatever was created and ends the process if that takes longer than the
 * timeout. Both paths share the static fields.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelemetryService
{
    public static class TelemetryTaskManager
    {
        private static TelemetryTaskCollectHandler collectHandler = null;
        private static TelemetryTaskCeipScheduler ceipScheduler = null;

        private static Task rootTask = null;
        /// <summary>
        /// Created once and never replaced; after a cancel, a later StartTasks gets an already
        /// cancelled token, and Task.Run then does not run the startup.
        /// </summary>
        private static CancellationTokenSource rootTaskCancelTokenSource = new CancellationTokenSource();

        public static void StartTasks()
        {
            rootTask = Task.Run(() => startTasks(), rootTaskCancelTokenSource.Token);
        }

        private static void startTasks()
        {
            CancellationToken token = rootTaskCancelTokenSource.Token;

            // Each check lets a stop that arrives during startup skip the remaining steps; a step
            // that is already running is not interrupted.
            if (token.IsCancellationRequested)
            {
                return;
            }
            collectHandler = new TelemetryTaskCollectHandler();

            if (token.IsCancellationRequested)
            {
                return;
            }
            collectHandler.Start();

            if (token.IsCancellationRequested)
            {
                return;
            }

            if (TelemetryTaskCeipScheduler.IsCeipApplicable)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                ceipScheduler = new TelemetryTaskCeipScheduler();

                if (token.IsCancellationRequested)
                {
                    return;
                }
                ceipScheduler.StartCeipSchedule();
            }
        }

        public static void StopTasks()
        {
            var stopTask = Task.Run(() => stopTasks());

            // Waits up to 15 seconds; on timeout the process exits with code 0 while the stop work
            // may still be running.
            if (!stopTask.Wait(STOP_TASK_TIMEOUT_MILLISECONDS))
            {
                string reasonMessage = string.Format("Exit after reaching the timeout {0} milliseconds.", STOP_TASK_TIMEOUT_MILLISECONDS);
                Console.WriteLine(reasonMessage);
                System.Diagnostics.Trace.TraceError(reasonMessage);
                System.Environment.Exit(0);
            }
        }

        private static void stopTasks()
        {
            // Cancels only while startup is still running; components that were already created
            // are stopped below either way.
            if (rootTask != null && rootTask.Status == TaskStatus.Running)
            {
                rootTaskCancelTokenSource.Cancel();
            }

            if (collectHandler != null)
            {
                collectHandler.Stop();
            }

            if (ceipScheduler != null)
            {
                ceipScheduler.StopCeipSchedule();
            }
        }

        private const int STOP_TASK_TIMEOUT_MILLISECONDS = 15000;
    }
}
