namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static class AsyncHelper
    {
        private static readonly TaskFactory TaskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        /// <summary>
        /// Starting the delegate on the default scheduler means its continuations do not need the
        /// caller's synchronisation context, which avoids the deadlock that blocking on that
        /// context can cause. Exceptions are rethrown unwrapped.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // Runs the specified asynchronous delegate on the default scheduler and waits for its return value.
            return TaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            // Runs the specified asynchronous delegate on the default scheduler and waits for it to complete.
            TaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }
   }
}
