/*
 * Exception carrying an app pool name in AppPoolName, with its message formatted from the
 * AppPoolAlreadyExistsFormat resource using that name.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Web.IISInterfaces.Properties;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions
{
    [Serializable]
    public class AppPoolAlreadyExistsException : Exception
    {
        /// <summary>
        /// Serialization constructor, passing info and context on to Exception.
        /// </summary>
        protected AppPoolAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public string AppPoolName { get; set; }

        public AppPoolAlreadyExistsException(string appPoolName)
            : base(string.Format(Resources.AppPoolAlreadyExistsFormat, appPoolName))
        {
            AppPoolName = appPoolName;
        }

        /// <summary>
        /// Same as the one-argument form, but also keeps the cause as InnerException.
        /// </summary>
        public AppPoolAlreadyExistsException(string appPoolName, Exception innerException)
            : base(string.Format(Resources.AppPoolAlreadyExistsFormat, appPoolName), innerException)
        {
            AppPoolName = appPoolName;
        }
    }
}
