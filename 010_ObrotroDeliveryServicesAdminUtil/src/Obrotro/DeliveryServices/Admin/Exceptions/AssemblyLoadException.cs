/*
 * Exception for a failed assembly load in the admin tool. It derives from the shared admin base so
 * callers can catch either type, and it can optionally carry the name of the snap-in involved.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Admin.Exceptions
{
    [Serializable]
    public class AssemblyLoadException : DeliveryServicesAdminException
    {
        public AssemblyLoadException()
        {
        }

        public AssemblyLoadException(string message)
            : base(message)
        {
        }

        public AssemblyLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Only this constructor sets SnapIn; every other constructor leaves it null, so callers
        /// reading it must allow for that.
        /// </summary>
        public AssemblyLoadException(string message, Exception innerException, string snapIn)
            : base(message, innerException)
        {
            SnapIn = snapIn;
        }

        public AssemblyLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string SnapIn { get; private set; }
    }
}
