/*
 * Rejects a PowerShell parameter during binding unless HostUtilities.IsValidSubnetIPAddress
 * accepts it as an IPv4 subnet address; a non-string argument is passed to the check as null.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFrontConfiguration;
using HostUtilities = Obrotro.StoreFrontConfiguration.HostUtilities;

namespace Obrotro.StoreFront.ConfigurationManager.Attributes
{
    /// <summary>
    /// Class to check validity of a IPV4 subnet address
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ValidateIPV4SubnetAddressAttribute : ValidateArgumentsAttribute
    {
        protected override void Validate(Object arguments, EngineIntrinsics engineIntrinsics)
        {
            var address = arguments as string;

            try
            {
                // check valid subnet
                if (!HostUtilities.IsValidSubnetIPAddress(address))
                {
                    throw new ParameterBindingException("Invalid IPV4 Subnet Address");
                }
            }
            catch (Exception ex)
            {
                // The invalid-address error raised above and any exception from the check both end
                // here and are rethrown as ParameterBindingException with the same message.
                throw new ParameterBindingException(ex.Message);
            }
        }
    }
}
