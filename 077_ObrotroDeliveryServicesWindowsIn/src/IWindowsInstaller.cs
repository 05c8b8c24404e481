using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Windows.Installer.Interfaces
{
    /// <summary>
    /// Obtains installer information for MSI packages and installed products
    /// </summary>
    public interface IWindowsInstaller
    {
        /// <summary>
        /// For a specified MSI, retrieve the information in a InstallerInfo object.
        /// </summary>
        /// <param name="msiPath">The path to the MSI to retrieve the info for.</param>
        InstallerInfo GetMsiInfo(string msiPath);

        /// <summary>
        /// Indicates if a product with the specified upgrade code is installed.
        /// </summary>
        bool IsInstalled(string upgradeCode);

        /// <summary>
        /// Returns the list of installed products with the specified upgrade code.
        /// </summary>
        IEnumerable<InstallerInfo> GetInstalledInfo(string upgradeCode);

    }
}
