/*
 * Reads product identity from MSI package files and from products installed on the machine, using
 * the Windows Installer library. GetMsiInfo queries a package's Property table, while the other
 * two methods look up installed products that share an upgrade code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Windows.Installer.Interfaces;
using Microsoft.Deployment.WindowsInstaller;

namespace Obrotro.DeliveryServices.Windows.Installer
{
    public class WindowsInstallerImpl : IWindowsInstaller
    {
        public InstallerInfo GetMsiInfo(string msiPath)
        {
            if (String.IsNullOrEmpty(msiPath))
            {
                throw new ArgumentOutOfRangeException("msiPath");
            }

            var info = new InstallerInfo();
            // The package is opened read-only and disposed after the three property reads.
            using (var db = new Database(msiPath, DatabaseOpenMode.ReadOnly))
            {
                info.ProductCode = (string)db.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = 'ProductCode'");
                info.UpgradeCode = (string)db.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = 'UpgradeCode'");
                // Version parsing throws when ProductVersion is absent or malformed; a value such
                // as "2.1.0" yields major 2, minor 1, build 0.
                info.Version = new Version((string)db.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = 'ProductVersion'"));
            }

            return info;
        }

        public bool IsInstalled(string upgradeCode)
        {
            if (String.IsNullOrEmpty(upgradeCode))
            {
                throw new ArgumentOutOfRangeException("upgradeCode");
            }

            var productInstallations = ProductInstallation.GetRelatedProducts(upgradeCode);
            // True when at least one installed product carries this upgrade code.
            return productInstallations.Any();
        }

        public IEnumerable<InstallerInfo> GetInstalledInfo(string upgradeCode)
        {
            if (String.IsNullOrEmpty(upgradeCode))
            {
                throw new ArgumentOutOfRangeException("upgradeCode");
            }

            var productInstallations = ProductInstallation.GetRelatedProducts(upgradeCode);
            // ToList runs the lookup immediately, giving callers a fixed snapshot; each result
            // takes its upgrade code from the argument.
            return productInstallations.Select(p => new InstallerInfo
            {
                ProductCode = p.ProductCode,
                UpgradeCode = upgradeCode,
                Version = p.ProductVersion
            }).ToList();
        }
    }
}
