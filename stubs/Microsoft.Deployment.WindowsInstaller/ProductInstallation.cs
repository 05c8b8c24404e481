// Stand-in for Microsoft.Deployment.WindowsInstaller's ProductInstallation (Windows Installer is not
// here). An installed product is a key under HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall
// named by its product code, with the string values UpgradeCode and DisplayVersion (Mono keeps
// HKLM in files); nothing here installs packages, so whoever installs one writes that key.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>A product installed on this machine.</summary>
    public class ProductInstallation
    {
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private ProductInstallation(string productCode, Version productVersion)
        {
            ProductCode = productCode;
            ProductVersion = productVersion;
        }

        public string ProductCode { get; private set; }

        /// <summary>Null when the product has no readable version.</summary>
        public Version ProductVersion { get; private set; }

        /// <summary>The installed products that share the upgrade code (compared without case).</summary>
        public static IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode)
        {
            var products = new List<ProductInstallation>();
            using (var uninstall = Registry.LocalMachine.OpenSubKey(UninstallKeyPath, false))
            {
                if (uninstall == null)
                {
                    return products;
                }

                foreach (var productCode in uninstall.GetSubKeyNames())
                {
                    using (var product = uninstall.OpenSubKey(productCode, false))
                    {
                        if (product != null && string.Equals(product.GetValue("UpgradeCode") as string, upgradeCode, StringComparison.OrdinalIgnoreCase))
                        {
                            Version version;
                            Version.TryParse(product.GetValue("DisplayVersion") as string, out version);
                            // Product codes are GUIDs; Mono gives key names lower-cased.
                            products.Add(new ProductInstallation(productCode.ToUpperInvariant(), version));
                        }
                    }
                }
            }

            return products;
        }
    }
}
