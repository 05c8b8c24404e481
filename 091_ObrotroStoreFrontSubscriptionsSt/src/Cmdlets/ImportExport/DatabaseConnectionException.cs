/*
 * Exception type that only carries a message and the causing exception, adding nothing else to
 * Exception.
 */
using System;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    /// <summary>
    /// DatabaseConnectionException
    /// </summary>
    public class DatabaseConnectionException : Exception
    {
        /// <summary>
        /// The cause stays reachable through InnerException.
        /// </summary>
        public DatabaseConnectionException(string errorMsg, Exception innerException)
            : base(errorMsg, innerException)
        {
        }
    }
}
