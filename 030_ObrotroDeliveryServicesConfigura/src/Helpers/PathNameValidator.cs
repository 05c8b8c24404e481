/*
 * Rejects string configuration values that PathUtilities.IsPathNameValid does not accept; it
 * traces an error and throws ConfigurationErrorsException naming the value.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using Obrotro.DeliveryServices.Configuration.Properties;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class PathNameValidator : ConfigurationValidatorBase
    {
        public override bool CanValidate(Type type)
        {
            return type == typeof(string);
        }

        [DebuggerNonUserCode]
        public override void Validate(object value)
        {
            // A value that is not a string becomes null here and is checked as null.
            var pathName = value as string;
            if (!PathUtilities.IsPathNameValid(pathName))
            {
                Trace.TraceError("{0} is not a valid path", pathName);
                throw new ConfigurationErrorsException(string.Format(Resources.IllegalConfigurationPathFormat, pathName));
            }
        }
    }
}
