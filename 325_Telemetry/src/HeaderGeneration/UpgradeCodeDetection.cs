using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Telemetry.HeaderGeneration
{
    /// <summary>
    /// Base class for header providers that detect presence and variant of a role on some machine within the site
    /// </summary>
    public abstract class UpgradeCodeDetection : IHeaderProvider
    {
        /// <summary>
        /// How the appliance components identify themselves
        /// </summary>
        protected abstract Guid[] UpgradeCodes { get; }

        /// <summary>
        /// Determines whether MSI is installed on the machine providing this particular provider by checking the MSI services for 
        /// the provided upgrade codes.
        /// </summary>
        /// <returns>True if the role is present; otherwise false</returns>
        public virtual bool GetIsRolePresent()
        {
            // 39 characters fits a braced GUID (38) plus the terminator, which is the size the
            // product code buffer needs.
            var caption = new StringBuilder(39); // Fixed buffer
            foreach (var code in UpgradeCodes)
            {
                // Only index 0 is checked: a return of 0 means at least one product with that
                // upgrade code is installed.
                if (MsiEnumRelatedProducts(code.ToString("B"), 0, 0, caption) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        [DllImport("c:\\windows\\system32\\msi.dll",
             CharSet = CharSet.Unicode, PreserveSig = true)]
        internal static extern UInt32 MsiEnumRelatedProducts(
             string LpUpgradeCode,
             UInt32 dwReserved,
             UInt32 iProductIndex,
             StringBuilder LpProductBuf
        );

        public abstract void PopulateHeader(Header header, PackageContext context);
    }
}
