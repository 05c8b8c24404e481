/*
 * Lets synchronous code run an async delegate to completion, as DomainContexts.Rebuild does.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityService
{
    /// <summary>
    /// Utility class to synchronously run an asynchronous method without deadlocking
    /// https://github.com/aspnet/AspNetIdentity/blob/master/src/Microsoft.AspNet.Identity.Core/AsyncHelper.cs
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// The default scheduler runs each delegate on the thread pool, so its awaits do not resume
        /// on the blocked caller's synchronization context.
        /// </summary>
        private static readonly TaskFactory TaskFactory =
            new TaskFactory(CancellationToken.None,
                TaskCreationOptions.None,
                TaskContinuationOptions.None,
                TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // StartNew returns a task that wraps the delegate's task, and Unwrap yields that inner
            // task. GetAwaiter().GetResult() then blocks and rethrows the original exception
            // rather than an AggregateException.
            return TaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            TaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }
    }
}
