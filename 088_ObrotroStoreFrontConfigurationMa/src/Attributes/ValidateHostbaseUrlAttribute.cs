/*
 * Validates a PowerShell parameter as a hostbase URL during binding. The argument is read as a
 * string, and null is let through only when the constructor flag allows it. Anything else goes to
 * HostUtilities.ValidateHostBaseUrl, whose exceptions are rethrown as ParameterBindingException
 * with the same message.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFrontConfiguration;
using HostUtilities = Obrotro.StoreFrontConfiguration.HostUtilities;

namespace Obrotro.StoreFront.ConfigurationManager.Attributes
{
    /// <summary>
    /// Class to validate a hostbase attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ValidateHostbaseUrlAttribute : ValidateArgumentsAttribute
    {
        private bool allowNullHostbaseUrl;
        public ValidateHostbaseUrlAttribute(bool allowNullHostbaseUrl = false)
        {
            this.allowNullHostbaseUrl = allowNullHostbaseUrl;
        }

        protected override void Validate(Object arguments, EngineIntrinsics engineIntrinsics)
        {
            // A non-string argument becomes null here, so it is treated like a missing value.
            var hostbaseUrl = arguments as string;

            try
            {
                try
                {
                    // check if allow null is set then used default hostbaseurl
                    if (allowNullHostbaseUrl == true && hostbaseUrl == null)
                    {
                        return;
                    }

                    HostUtilities.ValidateHostBaseUrl(hostbaseUrl);
                }
                catch (Exception ex)
                {
                    // Only the message is kept, so PowerShell reports the failure as a binding
                    // error.
                    throw new ParameterBindingException(ex.Message);
                }
            }
            catch (Exception e)
            {
                throw new ParameterBindingException(e.Message);
            }
        }
    }
}
