// Stand-in for Microsoft.Deployment.WindowsInstaller's ProductInstallation (Windows Installer is not
// here). An installed product is a key under HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall
// named by its product code, with the string values UpgradeCode, DisplayVersion, DisplayName and
// InstallDate (yyyyMMdd) (Mono keeps HKLM in files); nothing here installs packages, so whoever installs one writes that key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>A product installed on this machine.</summary>
    public class ProductInstallation
    {
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private ProductInstallation(string productCode, RegistryKey product)
        {
            Version version;
            Version.TryParse(product.GetValue("DisplayVersion") as string, out version);
            DateTime installDate;
            DateTime.TryParseExact(product.GetValue("InstallDate") as string, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out installDate);
            // Product codes are GUIDs; Mono gives key names lower-cased.
            ProductCode = productCode.ToUpperInvariant();
            ProductVersion = version;
            ProductName = product.GetValue("DisplayName") as string;
            InstallDate = installDate;
            UpgradeCode = product.GetValue("UpgradeCode") as string;
        }

        public string ProductName { get; private set; }

        /// <summary>DateTime.MinValue when not recorded.</summary>
        public DateTime InstallDate { get; private set; }

        private string UpgradeCode { get; set; }

        /// <summary>Every installed product.</summary>
        public static IEnumerable<ProductInstallation> AllProducts
        {
            get
            {
                var products = new List<ProductInstallation>();
                using (var uninstall = Registry.LocalMachine.OpenSubKey(UninstallKeyPath, false))
                {
                    foreach (var productCode in uninstall == null ? new string[0] : uninstall.GetSubKeyNames())
                    {
                        using (var product = uninstall.OpenSubKey(productCode, false))
                        {
                            if (product != null)
                            {
                                products.Add(new ProductInstallation(productCode, product));
                            }
                        }
                    }
                }

                return products;
            }
        }

        public string ProductCode { get; private set; }

        /// <summary>Null when the product has no readable version.</summary>
        public Version ProductVersion { get; private set; }

        /// <summary>The installed products that share the upgrade code (compared without case).</summary>
        public static IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode)
        {
            return AllProducts.Where(product => string.Equals(product.UpgradeCode, upgradeCode, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
