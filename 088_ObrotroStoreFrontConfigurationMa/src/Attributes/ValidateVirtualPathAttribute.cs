/*
 * Rejects a PowerShell parameter during binding unless the IsWellFormedVirtualPath extension
 * accepts it as a virtual path.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.StoreFront.ConfigurationManager.Attributes
{
    /// <summary>
    /// Class to validate the virtual path by a custom string
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ValidateVirtualPathAttribute : ValidateArgumentsAttribute
    {
        protected override void Validate(Object arguments, EngineIntrinsics engineIntrinsics)
        {
            // A non-string argument becomes null and is passed to the extension method as null.
            var virtualPath = arguments as string;

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new ParameterBindingException("Not a valid virtual path");
            }
        }
    }
}
