/*
 * Lists the InstallerSourceType values used as upgrade sources, with display text from the
 * resource strings. The base EnumCollection receives a method that builds the table from each
 * value to its text.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5
{
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Admin.Utils.Enum;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    public class UpgradeSourceOptionsEnumeration : EnumCollection<InstallerSourceType>
    {
        public UpgradeSourceOptionsEnumeration()
            : base(GetResourceLookupTable)
        {
        }

        /// <summary>
        /// Maps OTAUpgrade, RemoteServerUpgrade and LocalComponentUpgrade to their upgrade-source
        /// resource strings. The base constructor receives this method itself, not its result, and
        /// a new dictionary is built each time it runs.
        /// </summary>
        private static Dictionary<InstallerSourceType, string> GetResourceLookupTable()
        {
            var resourceStrings = new Dictionary<InstallerSourceType, string>
                                      {
                                          { InstallerSourceType.OTAUpgrade, Properties.Resources.ConfigureHTML5_UpgradeSourceOption_ObrotroWebsite },
                                          { InstallerSourceType.RemoteServerUpgrade, Properties.Resources.ConfigureHTML5_UpgradeSourceOption_RemoteServer },
                                          { InstallerSourceType.LocalComponentUpgrade, Properties.Resources.ConfigureHTML5_UpgradeSourceOption_LocalFiles },
                                      };

            return resourceStrings;
        }
    }
}
