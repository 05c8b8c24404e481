using System;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class AsyncUtilities
    {
        /// <summary>
        /// Runs an asynchronous call on the thread pool and waits for its result, so that a caller
        /// holding a synchronisation context cannot deadlock; the call's own exception is rethrown.
        /// </summary>
        public static T GetSyncResult<T>(Func<Task<T>> asyncCall)
        {
            if (asyncCall == null)
                throw new ArgumentNullException("asyncCall");
            return Task.Run(asyncCall).GetAwaiter().GetResult();
        }
    }
}
