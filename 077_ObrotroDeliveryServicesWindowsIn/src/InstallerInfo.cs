/*
 * Carries the product code, upgrade code and version for an MSI or installed product.
 */
using System;

namespace Obrotro.DeliveryServices.Windows.Installer.Interfaces
{
    public class InstallerInfo
    {
        public string ProductCode { get; set; }
        public string UpgradeCode { get; set; }
        public Version Version { get; set; }
    }
}
