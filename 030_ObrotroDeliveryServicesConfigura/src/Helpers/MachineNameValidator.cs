using System;
using System.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Accepts a machine (computer) name: one DNS label of letters, digits and hyphens, without
    /// a domain part; a missing or malformed value is rejected.
    /// </summary>
    public class MachineNameValidator : ConfigurationValidatorBase
    {
        public override bool CanValidate(Type type)
        {
            return type == typeof(string);
        }

        public override void Validate(object value)
        {
            var machineName = value as string;
            if (machineName == null || machineName.Contains(".") || !DomainNameValidator.IsValidDomainName(machineName))
            {
                throw new ConfigurationErrorsException(string.Format("'{0}' is not a valid machine name.", machineName));
            }
        }
    }
}
