using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Business Logic Specifically around IIS with the Powershell DLLs
    /// </summary>
    public interface IiisBL
    {
        /// <summary>
        /// Get a List of the Current Web Sites
        /// </summary>
        /// <returns>A List of IIS Sites</returns>
        IList<IISSite> GetWebSites();

        /// <summary>
        /// Check whether the SiteAdmin Service may be installed at the given IIS Site
        /// </summary>
        /// <param name="siteDetails">The IIS Site to check</param>
        /// <returns>True if the Service is Valid for installing at this Site</returns>
        bool GetCanInstallServiceToSite(IISSiteDetails siteDetails);
    }
}
