/*
 * Exception carrying an IIS version number in Version; the three public constructors differ only
 * in whether a message and an inner cause are also passed to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions
{
    [Serializable]
    public class RequiredIISVersionNotFoundException : Exception
    {
        protected RequiredIISVersionNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public int Version { get; set; }

        /// <summary>
        /// No message is given, so Exception supplies its default text.
        /// </summary>
        public RequiredIISVersionNotFoundException(int version)
        {
            Version = version;
        }

        public RequiredIISVersionNotFoundException(int version, string message)
            : base(message)
        {
            Version = version;
        }

        public RequiredIISVersionNotFoundException(int version, string message, Exception innerException)
            : base(message, innerException)
        {
            Version = version;
        }
    }
}
