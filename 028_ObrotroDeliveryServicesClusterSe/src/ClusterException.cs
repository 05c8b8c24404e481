/*
 * Declares an exception whose two constructors hand a message, and optionally an inner cause,
 * straight to Exception.
 */
namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    using System;

    public class ClusterException : Exception
    {
        public ClusterException(String message)
            : base(message)
        {
        }

        public ClusterException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
