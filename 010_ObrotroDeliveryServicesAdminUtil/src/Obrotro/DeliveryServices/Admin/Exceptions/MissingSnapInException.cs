/*
 * Exception for a snap-in that cannot be found, derived from the shared admin base. Its
 * constructors match AssemblyLoadException's one for one, and it can likewise carry the snap-in
 * name for callers to report.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Admin.Exceptions
{
    [Serializable]
    public class MissingSnapInException : DeliveryServicesAdminException
    {
        public MissingSnapInException()
        {
        }

        public MissingSnapInException(string message)
            : base(message)
        {
        }

        public MissingSnapInException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Only this constructor sets SnapIn; the others, including the serialization constructor,
        /// leave it null.
        /// </summary>
        public MissingSnapInException(string message, Exception innerException, string snapIn)
            : base(message, innerException)
        {
            SnapIn = snapIn;
        }

        public MissingSnapInException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string SnapIn { get; private set; }
    }
}
