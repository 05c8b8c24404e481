using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Helpers
{
    /// <summary>
    /// Contains helper methods to manage threading.
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// Work runs on the default thread-pool scheduler, so a caller's synchronization context is
        /// not captured and blocking on the result cannot deadlock on it.
        /// </summary>
        private static readonly TaskFactory TaskFactory = new TaskFactory(CancellationToken.None,
                                                                   TaskCreationOptions.None,
                                                                   TaskContinuationOptions.None,
                                                                   TaskScheduler.Default);

        /// <summary>
        /// Executes the async method.
        /// </summary>
        /// <typeparam name="TResult">Result of method.</typeparam>
        /// <param name="func"><see cref="Func{TResult}"/> to run.</param>
        /// <returns>Result from the execution of the async method.</returns>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // Unwrap waits for the inner task, and GetResult rethrows its original exception
            // rather than an AggregateException.
            return TaskFactory.StartNew(func)
                              .Unwrap()
                              .GetAwaiter()
                              .GetResult();
        }

        /// <summary>
        /// Executes the async method. This is suitable for fire and forget async method.
        /// </summary>
        /// <param name="func">Func to run.</param>
        public static void RunSync(Func<Task> func)
        {
            // Despite the summary, this blocks until the task finishes and rethrows any failure.
            TaskFactory.StartNew(func)
                       .Unwrap()
                       .GetAwaiter()
                       .GetResult();
        }
    }
}
