/*
 * Null-safe accessor: runs the function on a non-null object and otherwise returns
 * default(TResult), such as null or 0.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    using System;

    internal static class AccessHelper
    {
        public static TResult GetOrDefault<TSelf, TResult>(
            this TSelf self, Func<TSelf, TResult> accessor)
            where TSelf : class
        {
            return self != null ? accessor(self) : default(TResult);
        }
    }
}
