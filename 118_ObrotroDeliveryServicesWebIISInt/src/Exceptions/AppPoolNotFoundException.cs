/*
 * Exception carrying an app pool name in AppPoolName, with its message formatted from the
 * AppPoolNotFoundFormat resource using that name.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Web.IISInterfaces.Properties;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions
{
    [Serializable]
    public class AppPoolNotFoundException : Exception
    {
        /// <summary>
        /// Serialization constructor, passing info and context on to Exception.
        /// </summary>
        protected AppPoolNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public string AppPoolName { get; set; }

        public AppPoolNotFoundException(string appPoolName)
            : base(string.Format(Resources.AppPoolNotFoundFormat, appPoolName))
        {
            AppPoolName = appPoolName;
        }

        /// <summary>
        /// Same as the one-argument form, but also keeps the cause as InnerException.
        /// </summary>
        public AppPoolNotFoundException(string appPoolName, Exception innerException)
            : base(string.Format(Resources.AppPoolNotFoundFormat, appPoolName), innerException)
        {
            AppPoolName = appPoolName;
        }
    }
}
