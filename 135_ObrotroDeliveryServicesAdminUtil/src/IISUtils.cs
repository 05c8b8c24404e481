using System;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Useful Utilities for Dealing with the IIS Service
    /// </summary>
    [Localizable(false)]
    public static class IISUtils
    {
        /// <summary>
        /// Get the Details of an IIS Site Details from the given PowerShell Object
        /// </summary>
        /// <param name="psObject">The Object to extract the values from</param>
        /// <returns>IISSiteDetails created from the given Object</returns>
        public static IISSiteDetails GetIISSiteDetails(PSObject psObject)
        {
            // The property names read here must match those the script emits; SiteId maps to Id,
            // so the script output and this mapping have to change together. GetStringValue and
            // GetLongValue are extension helpers whose handling of a missing property is not shown
            // here.
            return new IISSiteDetails
            {
                FriendlyName = psObject.GetStringValue("FriendlyName"),
                Id = psObject.GetLongValue("SiteId"),
                SiteName = psObject.GetStringValue("SiteName"),
                VirtualPath = psObject.GetStringValue("VirtualPath"),
            };
        }
    }
}
