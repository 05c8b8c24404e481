using System.Collections.Generic;

namespace Obrotro.SmartChecks.Core
{
    // enum provider is added in PS 5.0.
    // Use flags to allow multiple usage for this product name such as product upgrade.
    [System.Flags]
    public enum MachineRoles
    {
        /// <summary>
        /// Zero, so a flags test against NONE is always true; test against a single role value
        /// instead.
        /// </summary>
        NONE,
        /// <summary>
        /// Each role is its own bit, so a value such as DDC | VDA (3) can describe a machine with
        /// both products.
        /// </summary>
        DDC = 1,        // Delivery Controller
        VDA = 2,        // Virtual Desktop Agent
        LS = 4,         // License Server
        SF = 8,         // StoreFront
        PVS = 16,       // PVS
    }

    public class ProductNameMachineRoleConvertor
    {
        //User might pass different name for same machine role.
        //In that case, we will need maintain multiple product names for tat machine role
        private static readonly Dictionary<string, MachineRoles> mProductNameToMachineRoles = new Dictionary<string, MachineRoles>() {
            { "deliverycontroller", MachineRoles.DDC },
            { "vda", MachineRoles.VDA},
            { "storefront", MachineRoles.SF},
            { "licenseserver", MachineRoles.LS},
            { "pvs", MachineRoles.PVS},
            { "default", MachineRoles.DDC}
        };

        private static readonly Dictionary<MachineRoles, string> mMachineRolesToProductName = new Dictionary<MachineRoles, string>() 
        {
            { MachineRoles.DDC, "Delivery Controller" },
            { MachineRoles.VDA, "VDA"},
            { MachineRoles.SF, "StoreFront"},
            { MachineRoles.LS, "LicenseServer"},
            { MachineRoles.PVS, "PVS"},
            { MachineRoles.NONE, ""},
        };

        /// <summary>
        /// Convert to product name to MachineRole
        /// </summary>
        /// <param name="productName"></param>
        /// Will return DeliveryController if not exists or null
        /// <returns></returns>
        public static MachineRoles GetMachineRole(string productName)
        {
            // Null or empty input is sent through the "default" entry and so maps to DDC.
            if (string.IsNullOrEmpty(productName))
            {
                productName = "default";
            }

            // Keys are stored in lower case, so matching ignores case. ToLower uses the current
            // culture, which can differ from the lower-case keys on some cultures.
            productName = productName.ToLower();
            if (mProductNameToMachineRoles.ContainsKey(productName))
            {
                return mProductNameToMachineRoles[productName];
            }

            // Unknown names fall back to DDC instead of throwing, so a typo is silently read as a
            // Delivery Controller.
            return mProductNameToMachineRoles["default"];
        }

        public static string GetProductName(MachineRoles machineRole)
        {
            // Only single roles and NONE have entries; a combined value such as DDC | VDA has none
            // and falls through to the DDC name.
            if (mMachineRolesToProductName.ContainsKey(machineRole))
            {
                return mMachineRolesToProductName[machineRole];
            }

            // Return Delivery Controller by default.
            return mMachineRolesToProductName[MachineRoles.DDC];
        }
    }
}
