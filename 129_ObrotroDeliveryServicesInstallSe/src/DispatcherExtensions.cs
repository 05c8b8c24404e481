/*
 * Runs a delegate on a dispatcher's thread and blocks the caller until it finishes, returning its
 * result, or null when it was aborted or did not complete.
 */
using System;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public static class DispatcherExtensions
    {
        public static object SafeInvoke(this Dispatcher dispatcher,
            Delegate method, params object[] args)
        {
            DispatcherOperation op = dispatcher.BeginInvoke(method, args);

            if (op == null) return null;

            // This essentially waits until the dispatcher thread completes the method.
            if (op.Status == DispatcherOperationStatus.Executing ||
                op.Status == DispatcherOperationStatus.Pending)
            {
                do
                {
                    // Polls in 5 ms steps so that shutdown is noticed; once the dispatcher starts
                    // shutting down, the queued call is aborted and the loop ends.
                    op.Wait(TimeSpan.FromMilliseconds(5));
                    if (dispatcher.HasShutdownStarted)
                    {
                        op.Abort();
                        break;
                    }
                } while ((op.Status == DispatcherOperationStatus.Executing) ||
                        (op.Status == DispatcherOperationStatus.Pending));
            }

            // if the operation was aborted or failed
            return op.Status != DispatcherOperationStatus.Completed ? null : op.Result;
        }
    }
}
