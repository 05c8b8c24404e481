using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CredentialWallet.Cloud
{
    /// <summary>
    /// Helper class to run async methods within a sync process.
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// The factory always uses the thread-pool scheduler, regardless of TaskScheduler.Current
        /// at the call site.
        /// </summary>
        private static readonly TaskFactory TaskFactory = new TaskFactory(CancellationToken.None,
            TaskCreationOptions.None,
            TaskContinuationOptions.None,
            TaskScheduler.Default);

        /// <summary>
        /// Synchronously executes an async task.
        /// </summary>
        /// <typeparam name="TResult">Return type of the task.</typeparam>
        /// <param name="func">A function generating the task to be executed.</param>
        /// <returns>Result from the given task.</returns>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // StartNew on the default scheduler runs the async call on a thread-pool thread with
            // no captured synchronization context, so blocking here does not wait on a context the
            // continuation needs. GetResult rethrows the original exception rather than an
            // AggregateException.
            return TaskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Synchronously executes an async task.
        /// </summary>
        /// <param name="func">A function generating the task to be executed.</param>
        public static void RunSync(Func<Task> func)
        {
            TaskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
