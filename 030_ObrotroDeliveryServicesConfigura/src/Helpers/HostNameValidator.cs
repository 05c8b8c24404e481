using System;
using System.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Accepts a DNS host name or an IP address; a missing or malformed value is rejected.
    /// </summary>
    public class HostNameValidator : ConfigurationValidatorBase
    {
        public override bool CanValidate(Type type)
        {
            return type == typeof(string);
        }

        public override void Validate(object value)
        {
            var hostName = value as string;
            if (!HostnameUtilities.IsValidHostName(hostName))
            {
                throw new ConfigurationErrorsException(string.Format("'{0}' is not a valid host name.", hostName));
            }
        }
    }
}
