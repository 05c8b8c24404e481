/*
 * Sets up Set-DSFarmsWithNullOptimalGateway for a site's resources virtual path, with the output
 * ignored.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SetAllFarmsWithNullOptimalGatewayCommand : PowerShellCommandNoResultBase
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public SetAllFarmsWithNullOptimalGatewayCommand(long siteId, string resourcesVirtualPath)
        {
            CommandText = "Set-DSFarmsWithNullOptimalGateway";
            Parameters.Add("SiteId", siteId);
            Parameters.Add("ResourcesVirtualPath", resourcesVirtualPath);
            // AllFarms is always sent as true, and this class has no way to pass a narrower
            // selection.
            Parameters.Add("AllFarms", true);
        }

        #endregion
    }

}
