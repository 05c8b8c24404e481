/*
 * Exception raised when a plugin assembly fails to load; it extends DeliveryServicesAdminException
 * and keeps the underlying error as its inner exception.
 */
using System;
using Obrotro.DeliveryServices.Admin.Exceptions;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Exceptions
{
    public class PluginLoadException : DeliveryServicesAdminException
    {
        public PluginLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
